using System.Collections.Generic;
using UnityEngine;

public class VectorTools {

    /// <summary>
    /// Finds direction moving towards another position. Normalized
    /// </summary>
    /// <param name="fromPos"></param>
    /// <param name="towardsPos"></param>
    /// <returns></returns>
    public static Vector3 GetDirectionBetweenPoints(Vector3 fromPos, Vector3 towardsPos) {
        Vector3 pointingVector = towardsPos - fromPos;

        //Want to normalize the vector so we can get just direction and not vector location
        //Source: https://docs.unity3d.com/ScriptReference/Vector3-normalized.html
        float vectorLenth = (pointingVector.magnitude);
        if (vectorLenth == 0f) {
            return Vector3.zero;
        }

        return pointingVector / vectorLenth;
    }

    /// <summary>
    /// Returns the plain average of the points, or zero for an empty list.
    /// </summary>
    public static Vector3 GetCenterPosition(List<Vector3> positions) {
        if(positions.Count <= 0) {
            return Vector3.zero;
        }

        Vector3 total = Vector3.zero;
        foreach(Vector3 pos in positions) {
            total += pos;
        }

        return total / positions.Count;
    }

    /// <summary>
    /// Distance without the height factor. 2D distance.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static float FlatDistance(Vector3 a, Vector3 b) {
        // Uses only x and z, so height differences are ignored.
        return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
    }

    /// <summary>
    /// Get a random position within a transform
    /// </summary>
    /// <param name="trans"></param>
    /// <returns></returns>
    public static Vector3 GetRandomPosInTransform(Transform trans) {
        if (trans == null) {
            return Vector3.zero;
        }

        // Scale is taken as the full box size, so each axis is offset by up to half the scale
        // around the position.
        float xSize = (Random.Range(-trans.lossyScale.x, trans.lossyScale.x) / 2) + trans.position.x;
        float ySize = (Random.Range(-trans.lossyScale.y, trans.lossyScale.y) / 2) + trans.position.y;
        float zSize = (Random.Range(-trans.lossyScale.z, trans.lossyScale.z) / 2) + trans.position.z;

        Vector3 rand = new Vector3(xSize, ySize, zSize);

        // The point is picked in an axis-aligned box and then turned by the transform's rotation,
        // so it lands inside the rotated box.
        return RotatePointAroundPivot(rand, trans.position, trans.eulerAngles);
    }

    /// <summary>
    /// Rotate a specific point around a pivot point
    /// </summary>
    /// <param name="point"></param>
    /// <param name="pivot"></param>
    /// <param name="angles"></param>
    /// <returns></returns>
    public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
        Vector3 dir = point - pivot; // get point direction relative to pivot
        // Quaternion.Euler applies z, then x, then y.
        dir = Quaternion.Euler(angles) * dir; // rotate it
        point = dir + pivot; // calculate rotated point
        return point; // return it
    }
}

[System.Serializable]
public class VectorData {
    //Cannot save a Vector3, so we want to break it down to its way of saving
    public float x;
    public float y;
    public float z;

    public static VectorData GetData(Vector3 vector) {
        return new VectorData() {
            x = vector.x,
            y = vector.y,
            z = vector.z
        };
    }

    public static Vector3 GetVector(VectorData data) {
        if (data == null) {
            return Vector3.zero;
        }

        return new Vector3(data.x, data.y, data.z);
    }
}

[System.Serializable]
public class QuaternionData {
    //Cannot save a Quaternion, so we want to break it down to its way of saving
    public float x;
    public float y;
    public float z;
    public float w;

    public static QuaternionData GetData(Quaternion quaternion) {
        return new QuaternionData() {
            x = quaternion.x,
            y = quaternion.y,
            z = quaternion.z,
            w = quaternion.w
        };
    }

    /// <summary>
    /// A missing entry loads as no rotation rather than an all-zero quaternion.
    /// </summary>
    public static Quaternion GetQuaternion(QuaternionData data) {
        if (data == null) {
            return Quaternion.identity;
        }

        return new Quaternion(data.x, data.y, data.z, data.w);
    }
}
