using UnityEngine;

/// <summary>
/// Position on skeleton to start dismemberment
/// </summary>
public class CharacterDismemberJoint : MonoBehaviour {
	
}
