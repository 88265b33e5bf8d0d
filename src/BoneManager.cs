using UnityEngine;

// Splits a local TRS matrix back into position, rotation and scale for PoseTransform.
public static class BoneManager
{
    public static Vector3 DecodePosition(Matrix4x4 m)
    {
        return m.GetColumn(3);
    }

    public static Quaternion DecodeRotation(Matrix4x4 m)
    {
        return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
    }

    public static Vector3 DecodeScale(Matrix4x4 m)
    {
        return new Vector3(((Vector3)m.GetColumn(0)).magnitude, ((Vector3)m.GetColumn(1)).magnitude, ((Vector3)m.GetColumn(2)).magnitude);
    }
}
