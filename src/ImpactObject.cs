/*
 * Base component whose virtual Impact method does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class ImpactObject : MonoBehaviour
{
    public virtual void Impact()
    {
    }
}
