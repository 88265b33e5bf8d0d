/*
 * Holds a name with a local position, rotation and scale, filled from a Transform, from a local
 * matrix split by BoneManager's decoders, or from given values, and writes them back onto a
 * Transform.
 */
using UnityEngine;

[System.Serializable]
public struct PoseTransform
{
    public string name;
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;

    /// <summary>
    /// Copies the Transform's object name and its parent-relative local values, not world-space
    /// ones.
    /// </summary>
    public PoseTransform(Transform trans)
    {
        name = trans.name;
        position = trans.localPosition;
        rotation = trans.localRotation;
        scale = trans.localScale;
    }

    /// <summary>
    /// The name comes from poseName, and the three components are decoded separately from the same
    /// matrix.
    /// </summary>
    public PoseTransform(string poseName, Matrix4x4 localTrans)
    {
        this.name = poseName;
        this.position = BoneManager.DecodePosition(localTrans);
        this.rotation = BoneManager.DecodeRotation(localTrans);
        this.scale = BoneManager.DecodeScale(localTrans);
    }

    public PoseTransform(string poseName, Vector3 localPos, Quaternion localRot, Vector3 localScale)
    {
        this.name = poseName;
        this.position = localPos;
        this.rotation = localRot;
        this.scale = localScale;
    }

    /// <summary>
    /// Only the three local values are written, so trans keeps its own name.
    /// </summary>
    public void SetTransform(ref Transform trans)
    {
        trans.localPosition = position;
        trans.localRotation = rotation;
        trans.localScale = scale;
    }
}
