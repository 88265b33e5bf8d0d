using UnityEngine;
using System.Collections.Generic;
using System;

//  Contains weapon data and extra scripts that makes the character look more unique and special
[System.Serializable]
public class CharacterEquipment
{
    private Character character;
    public List<WeaponCollider> weaponColliders = new List<WeaponCollider>(); //  list of all the weapon colliders in the model

    public AbilityScript ability;


    //  PROJECTILE WEAPON
    [Header ("Projectile Weapon")]
    public Projectile rangedAttackProjectile;               //  prefab of the projectile to shoot at an enemy
    public Transform rangedAttackProjectilePos;             //  position of where the projectile will soot out


    /// <summary>
    /// sets up the weapon colliders of the character
    /// </summary>
    /// <param name="c"></param>
    public void Init(Character c = null)
    {
        // Init may run with no character, so owner and the ability's character can end up null;
        // later calls must allow for that.
        character = c;

        //  sets up the weapon colliders
        foreach (WeaponCollider wc in weaponColliders)
        {
            if (wc != null)
            {
                wc.owner = character;
            }

            if (wc != null && wc.weaponCollider != null)
            {
                // Weapon colliders start off and as triggers, so they only register hits while an
                // attack turns them on, and never push bodies around physically.
                wc.weaponCollider.enabled = false;
                wc.weaponCollider.isTrigger = true;
            }
        }

        //  sets up the ability
        if (ability)
        {
            ability.character = character;
            ability.ResetCastValues();
        }
    }

    ////  Update is called once per frame
    public void Update()
    {
        //  preventative measures for weapons staying out for too long
        if (character != null)
        {
            // Any collider left on after an attack ends is switched off here every frame, so one
            // missed animation event cannot leave a weapon hurting targets.
            if (!character.status.isAttacking)
            {
                DisableAllWeaponColliders();
            }
        }
    }

    public void DisableAllWeaponColliders()
    {
        if (weaponColliders.Count > 0)
        {
            foreach (WeaponCollider wc in weaponColliders)
            {
                if (wc != null)
                {
                    wc.EnableCollider(false);
                }
            }
        }
    }

    /// <summary>
    /// Besides switching the colliders off, this disables each WeaponCollider component itself,
    /// which Update's cleanup never turns back on.
    /// </summary>
    public void DisableAllWeapons()
    {
        DisableAllWeaponColliders();

        if (weaponColliders.Count > 0)
        {
            foreach (WeaponCollider wc in weaponColliders)
            {
                if (wc != null)
                {
                    wc.enabled = false;
                }
            }
        }
    }

    public void Disable()
    {
        DisableAllWeaponColliders();
    }

}
