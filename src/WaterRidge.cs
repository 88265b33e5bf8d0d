/*
 * Rotates the object about its local up axis, 90 degrees per unit of amount.
 */
using UnityEngine;

public class WaterRidge : MonoBehaviour
{
    public MeshRenderer rend;

    public void Rotate(int amount)
    {
        Transform t = this.transform;
        t.Rotate(new Vector3(0, 1, 0), 90 * amount);
    }
}
