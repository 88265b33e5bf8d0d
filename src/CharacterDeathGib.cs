/*
 * Turns a character's prepared gib pieces into loose physics debris on death. Awake calls
 * DisableAllGibs, so each gib starts disabled, kinematic and without a collider. Gib then switches
 * off the Animator and NavMeshAgent on this object and wakes each gib's physics. It reparents the
 * gib and throws it: with a velocity change scaled by the hit's knockback when the hit gives a
 * usable origin, and otherwise with a small random one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CharacterDeathGib : MonoBehaviour
{
    public List<GibModel> gibs = new List<GibModel>();

    void Awake()
    {
        DisableAllGibs();
    }

    public void Gib(HitData hitData = null)
    {
        Animator anim = gameObject.GetComponent<Animator>();
        if (anim)
            anim.enabled = false;

        NavMeshAgent nav = gameObject.GetComponent<NavMeshAgent>();
        if (nav)
            nav.enabled = false;

        foreach (GibModel gib in gibs)
        {
            if (gib == null)
                continue;

            gib.gameObject.layer = 10;
            gib.enabled = true;
            gib.noDuration = true;
            if (gib.rigBody)
            {
                gib.rigBody.isKinematic = false;
                gib.rigBody.useGravity = true;
            }
            if (gib.gibCollider)
                gib.gibCollider.enabled = true;

            Transform newParent = transform;
            if (gib.reparentTransform != null)
                newParent = gib.reparentTransform;

            // The gib moves under its own reparentTransform when one is set, otherwise under this
            // character's transform.
            gib.transform.parent = newParent;

            if (gib.rigBody)
            {
                Vector3 hitOrigin = Vector3.zero;
                // hitPosition is preferred over hitOrigin, and a zero vector counts as unset for
                // both, so a real hit at the world origin falls back to the random throw.
                if (hitData != null)
                {
                    if (hitData.hitPosition != Vector3.zero)
                        hitOrigin = hitData.hitPosition;                 
                    else if (hitData.hitOrigin != Vector3.zero)
                        hitOrigin = hitData.hitOrigin;      
                }

                if (hitData != null && hitOrigin != Vector3.zero && hitData.hitDamage.knockback > 0)
                {
                    // The gib is thrown away from the hit point, with x and z each scaled 0.5 to
                    // 1.5 times. Upward speed is drawn apart from the direction, so it is always
                    // positive. For example, knockback 10 gives a force of 3 to 5; at 4, y falls
                    // between 1 and 4.
                    float ragdollForce = hitData.hitDamage.knockback * Random.Range(0.3f, 0.5f);
                    Vector3 dir = (gib.transform.position - hitOrigin).normalized * ragdollForce;
                    gib.rigBody.AddForce(new Vector3(Random.Range(dir.x * 0.5f, dir.x * 1.5f), Random.Range(ragdollForce * 0.25f, ragdollForce * 1f), Random.Range(dir.z * 0.5f, dir.z * 1.5f)), ForceMode.VelocityChange);
                }
                else
                    gib.rigBody.AddForce(new Vector3(Random.Range(-2.0f, 2.0f), Random.Range(0.5f, 2.0f), Random.Range(-2.0f, 2.0f)), ForceMode.VelocityChange);

                gib.rigBody.angularVelocity = new Vector3(Random.Range(-45f, 45f), Random.Range(-45f, 45f), Random.Range(-45f, 45f));
            }
        }
    }

    /// <summary>
    /// Resets only enabled, kinematic and collider state; parent, layer and gravity are left as
    /// they are.
    /// </summary>
    public void DisableAllGibs()
    {
        foreach (GibModel gib in gibs)
        {
            if (gib == null)
                continue;

            gib.enabled = false;
            if (gib.rigBody)
                gib.rigBody.isKinematic = true;
            if (gib.gibCollider)
                gib.gibCollider.enabled = false;
        }
    }
}
