/*
 * One-shot random placement for a deposit model: an optional yaw turn and an optional position
 * offset. The component then removes itself.
 */
using System;
using UnityEngine;

public class ResourceDepositModel : MonoBehaviour {

    public bool randomPosition;
    public bool randomRotation;
    public bool jumpRotation; // rotate in 90 degree steps

    private void Start() {
        if (randomRotation) {
            if (jumpRotation) {
                // The loop condition draws a new value from 0 to 2 on every check, so the number
                // of 90-degree turns ends up 0, 1 or 2.
                for (int i = 0; i < UnityEngine.Random.Range(0, 3); i++) {
                    transform.Rotate(new Vector3(0, 1.0f, 0), 90.0f);
                }
            }
            else {
                transform.Rotate(new Vector3(0, 1.0f, 0), UnityEngine.Random.Range(0, 360.0f));
            }
        }
        if (randomPosition) {
            // Integer ranges, so each axis moves by a whole amount from -2 to 1.
            transform.position += new Vector3(UnityEngine.Random.Range(-2, 2), 0, UnityEngine.Random.Range(-2, 2));
        }

        Destroy(this);
    }

}
