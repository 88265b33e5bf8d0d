using UnityEngine;

/// <summary>
/// Empty component; it has no fields or behaviour of its own.
/// </summary>
public class GlobalSounds : MonoBehaviour {
}
