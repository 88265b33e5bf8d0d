/*
 * Holds the Fallen Dragon's ranged attacks and their effects: fire breath projectiles, a fireball,
 * a mouth charge effect, sound loops and a ground impact effect on death. Each shoot method spawns
 * its projectile only while the character is attacking and stamps it with the character's team and
 * its hit data owner. The Play methods take an int flag: a positive value starts the effect, and
 * any other value stops it or fades it. Each Update runs the base update first, then EffectLogic,
 * which stops the charge and breath effects and fades the breath loop whenever no attack is
 * running.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterScriptFallenDragon : CharacterScript {

    public Projectile fireBreathProjectilePrefab;
    public Transform fireBreathProjectilePos;
    public LoopingSoundEffect fireBreathSoundLoop;
    public ParticleSystem fireBreathEffect;

    public Projectile fireballProjectilePrefab;
    public Transform fireballProjectilePos;
    
    public ParticleSystem mouthChargeEffect;

    //death effect
    public Transform deathFallEffectPos;


    //  OVERRIDE UPDATE
    public override void Update()
    {
        base.Update();

        EffectLogic();
    }

    
    //  Fire Breath Logic
    private void ShootFireBreathProjectile()
    {
        if (fireBreathProjectilePos == null || fireBreathProjectilePrefab == null || character == null || !character.status.isAttacking)
        {
            return;
        }


        Projectile proj = Instantiate(fireBreathProjectilePrefab, fireBreathProjectilePos.position, fireBreathProjectilePos.rotation);
        proj.team = character.team;
        proj.hitData.character = character;


        //  set projectile target to the character
        Vector3 target = fireBreathProjectilePos.position + fireBreathProjectilePos.forward * 4f;
        // The aim point is 4 units along the spawn point's forward, then dropped to ground height.
        // Example: spawn (0,5,0) with forward (0,-0.6,0.8) gives (0,2.6,3.2), which becomes
        // (0,0,3.2).
        target = new Vector3(target.x, 0f, target.z);
        proj.target = target;
    }

    private void PlayFireBreathEffect(int play)
    {
        if (fireBreathEffect == null)
        {
            return;
        }

        if (play > 0)
        {
            fireBreathEffect.Play();
        }
        else
        {
            fireBreathEffect.Stop();
        }
    }

    private void PlayFireBreathSoundLoop(int play)
    {
        if (fireBreathSoundLoop == null)
        {
            return;
        }

        if (play > 0)
        {
            fireBreathSoundLoop.Play();
        }
        else
        {
            fireBreathSoundLoop.fade = true;
        }
    }



    //  Fireball Logic
    private void ShootFireball()
    {
        if (fireballProjectilePrefab == null || fireballProjectilePos == null || character == null || !character.status.isAttacking)
        {
            return;
        }

        Projectile proj = Instantiate(fireballProjectilePrefab, fireballProjectilePos.position, fireballProjectilePos.rotation);
        proj.team = character.team;
        proj.hitData.character = character;


        // The release sound follows the projectile's transform, so it travels with the fireball.
        MasterAudio.PlaySound3DFollowTransformAndForget("FallenDragonFireballRelease", proj.transform);
    }

    private void PlayMouthChargeEffect(int play)
    {
        if (mouthChargeEffect == null)
        {
            return;
        }

        if (play > 0)
        {
            mouthChargeEffect.Play();
        }
        else
        {
            mouthChargeEffect.Stop();
        }
    }



    //  EFFECT LOGIC
    private void EffectLogic()
    {
        if (!character.status.isAttacking)
        {
            if (mouthChargeEffect && mouthChargeEffect.isPlaying)
            {
                mouthChargeEffect.Stop();
            }

            if (fireBreathEffect && fireBreathEffect.isPlaying)
            {
                fireBreathEffect.Stop();
            }


            // Fade is set on every frame without an attack, not only once.
            if (fireBreathSoundLoop)
            {
                fireBreathSoundLoop.fade = true;
            }
        }
    }


    //  SOUNDS
    private void PlayDragonAttackSound()
    {
        // Each dragon sound is skipped when there is no voice transform to follow or the camera is
        // more than 60 units away.
        if (character.charSound._voicePosition == null || character.distanceFromCamera > 60f)
        {
            return;
        }

        MasterAudio.PlaySound3DFollowTransformAndForget("FallenDragonAttack", character.charSound._voicePosition);
    }

    private void PlayDragonBiteSound()
    {
        if (character.charSound._voicePosition == null || character.distanceFromCamera > 60f)
        {
            return;
        }

        MasterAudio.PlaySound3DFollowTransformAndForget("FallenDragonBite", character.charSound._voicePosition);
    }

    private void PlayDragonMouthChargeSound()
    {
        if (character.charSound._voicePosition == null || character.distanceFromCamera > 60f)
        {
            return;
        }

        MasterAudio.PlaySound3DFollowTransformAndForget("FallenDragonMouthCharge", character.charSound._voicePosition);
    }
    

    //  DEATH EFFECTS
    private void PlayDeathFallEffect()
    {
        if (deathFallEffectPos == null)
        {
            return;
        }

        // The false third argument separates this call from the ground hit calls that use two
        // arguments.
        GlobalEffects.PlayGroundHitEffect(GroundHitEffectType.Large, deathFallEffectPos.position, false);
    }
}
