/*
 * Component holding two references, a skinned mesh renderer and a BlendShapeMorpher, with no logic
 * of its own.
 */
using UnityEngine;

public class ProxyRig : MonoBehaviour {

    public SkinnedMeshRenderer proxyRend;
    public BlendShapeMorpher morpher;

}
