using System;
using UnityEngine;

/// <summary>
/// Static helpers that return launch velocities under Physics.gravity.
/// </summary>
public class ProjectilePhysics {

    // Throw at target
    public static Vector3 CalculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget) {
        // calculate vectors
        Vector3 toTarget = target - origin;
        Vector3 toTargetXZ = toTarget;
        toTargetXZ.y = 0;

        // calculate xz and y
        float y = toTarget.y;
        float xz = toTargetXZ.magnitude;

        // calculate starting speeds for xz & y.
        // physics forumulars deltaX = v0T + 0.5 * aT^2 <=> 0 = v0 + 0.5 * aT <=> v0 = -0.5 * aT <=> v0 = 0.5 * aT
        float t = timeToTarget;
        float v0y = y / t + 0.5f * Mathf.Abs(Physics.gravity.magnitude) * t;
        float v0xz = xz / t;

        // create result vector for calculated starting speeds
        Vector3 result = toTargetXZ.normalized;        // get direction of xz but with magnitude 1
        result *= v0xz;                                // set magniture of xz to v0xz (starting speed in xz plane)
        result.y = v0y;                                // set y to v0y (starting speed of y plane)
        return result;
    }

    /*
        origin = start position of projectile
        target = target position as Vector3
        angle = desired angle of projectile vector in degrees (45 - 90)
    */
    public static Vector3 BallisticVelocityORG(Vector3 origin, Vector3 target, float angle) {
        Vector3 dir = target - origin;  // get target direction
        float h = dir.y;                //  get height difference
        dir.y = 0;                      // retain only the horizontal direction & horizontal distance
        float dist = Mathf.Sqrt(dir.x * dir.x + dir.z * dir.z);
        float a = angle * Mathf.Deg2Rad;    // Convert angle to radians

        // The direction is raised to the elevation angle, so normalising it gives the launch
        // direction.
        dir.y = dist * Mathf.Tan(a);                             // set dir to the elevation angle
        // Folds the height difference into an equivalent level range.
        dist += h / Mathf.Tan(a);                                // distance along the horizontal plane
        // Example: 20 units level at 45° gives √(20 · 9.81 / 1) ≈ 14.0.
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        Vector3 result = vel * dir.normalized;

        // NaN arises when the square root has no real solution. A zero vector is returned in that
        // case.
        if (float.IsNaN(result.x) || float.IsNaN(result.y) || float.IsNaN(result.z)) {
            result = Vector3.zero;
        }

        return result;
    }

    /*
        origin = start position of projectile
        target = target position as Vector3
        angle = desired angle of projectile vector in degrees (30 - 90)
    */
    public static Vector3 BallisticVelocity(Vector3 origin, Vector3 target, float angle) {
        Vector3 dir = target - origin;  // get target direction
        float h = dir.y;                //  get height difference
        dir.y = 0;                      // retain only the horizontal direction & horizontal distance
        float dist = dir.magnitude;
        float a = angle * Mathf.Deg2Rad;    // Convert angle to radians

        dir.y = dist * Mathf.Tan(a);                             // set dir to the elevation angle
        dist += h / Mathf.Tan(a);                                // distance along the horizontal plane
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        Vector3 result = vel * dir.normalized;

        if (float.IsNaN(result.x) || float.IsNaN(result.y) || float.IsNaN(result.z)) {
            result = Vector3.zero;
        }

        return result;
    }

}
