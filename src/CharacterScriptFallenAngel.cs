using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterScriptFallenAngel : CharacterScript {

    public Explosion groundSlamExplosion;  //  explosion this character launches forward when using its ground slam attack

    public ParticleSystem swordPowerEffect;   //  particles that shows the sword is buffed by power
    public ParticleSystem deathEffect;             //  effect when this character dies

    //  DEATH
    public Explosion deathExplosion;
    public LoopingSoundEffect deathSoundLoop;

    //  OVERRIDE UPDATE
    public override void Update()
    {
        //  sword effects when using power move
        SwordEffectLogic();
    }


    //  creates a projectile that hits all enemies before hitting the ground
    public void GroundSlamExplosion()
    {
        if (groundSlamExplosion == null || character == null)
        {
            return;
        }

        // The explosion carries the character's team and uses the character as the source of its
        // hit data, so hits are credited to it.
        Explosion exp = Instantiate(groundSlamExplosion, transform.position, transform.rotation);
        exp.team = character.team;

        exp.hitData.character = character;
    }

    public void EnableSwordEffect(int enable)
    {
        if (swordPowerEffect == null)
        {
            return;
        }

        if (enable > 0)
        {
            swordPowerEffect.Play();
        }
        else
        {
            swordPowerEffect.Stop();
        }
    }

    //  checking if the sword losses power if the animation stops playing
    private void SwordEffectLogic()
    {
        if (swordPowerEffect == null || character == null)
        {
            return;
        }

        // The power effect stops as soon as neither GroundSlam nor PowerCleave is playing, for
        // example when an attack is interrupted.
        if (swordPowerEffect.isPlaying && !character.charAnim.animState.IsName("GroundSlam") && !character.charAnim.animState.IsName("PowerCleave"))
        {
            swordPowerEffect.Stop();
        }
    }


    //  DEATH STUFF
    public void DeathExplosion()
    {
        if (deathEffect != null)
        {
            // Unparenting lets the effect and the looping sound finish fading after the body is
            // gibbed.
            deathEffect.transform.parent = null;
            deathEffect.Stop();
        }
        
        if (deathExplosion != null)
        {
            //  set team of the explosion to the character's team
            if (character)
            {
                deathExplosion.team = character.team;
            }

            //  set up the explosion and get rid of the parent
            deathExplosion.gameObject.SetActive(true);
            // The explosion is unparented after being switched on, so it stays in the world when
            // the character is removed.
            deathExplosion.transform.parent = null;


        }

        if (deathSoundLoop)
        {
            deathSoundLoop.transform.parent = null;
            deathSoundLoop.fade = true;
        }


        // This reads character before the null check below, so the null check does not protect
        // this call.
        MasterAudio.PlaySound3DAtVector3AndForget("FallenAngelDeathExplosion", character.myTransform.position);

        //  character ragdolls and launches up on death
        if (character != null)
        {
            character.charAct.GibCharacter();
        }
    }

    public void DeathEffect()
    {
        if (deathEffect == null)
        {
            return;
        }

        deathEffect.gameObject.SetActive(true);
        deathEffect.Play();
    }


    //  Sounds
    private void PlayAttackChargeSoud()
    {
        // Sounds further than 60 units from the camera are skipped.
        if (character.distanceFromCamera > 60f)
        {
            return;
        }

        MasterAudio.PlaySound3DAtVector3AndForget("FallenAngelAttackCharge", character.myTransform.position);
    }
    private void PlayCleaveSound()
    {
        if (character.distanceFromCamera > 60f)
        {
            return;
        }

        MasterAudio.PlaySound3DAtVector3AndForget("FallenAngelCleave", character.myTransform.position);
    }

    private void PlayDeathLoopSound()
    {
        if (deathSoundLoop == null)
        {
            return;
        }

        deathSoundLoop.Play();
    }

    private void PlayWingSound()
    {
        // The wing sound shares the footstep timer, which limits how often it can play; each play
        // resets the timer.
        if (character.distanceFromCamera > 30f || character.charSound.footstepTimer > 0f)
        {
            return;
        }

        MasterAudio.PlaySound3DFollowTransformAndForget("FallenAngelWing", character.myTransform);
        character.charSound.ResetFootstepTimer();
    }
}
