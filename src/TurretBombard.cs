/*
 * After the base shot, spawns a copy of the shootEffect template at its position and rotation and
 * activates it, leaving the template itself unchanged.
 */
using UnityEngine;

public class TurretBombard : Turret
{

    public Transform shootEffect;

    public override void Update()
    {
        base.Update();
    }

    public override void ShootProjectile()
    {
        base.ShootProjectile();
        if( shootEffect ) {
            Transform newEffect = Object.Instantiate(shootEffect);
            newEffect.position = shootEffect.position;
            newEffect.rotation = shootEffect.rotation;
            newEffect.gameObject.SetActive(true);
        }
    }

}
