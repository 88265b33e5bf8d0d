/*
 * Extends CharacterScript with the Fallen Champion's timed attack releases and effects. Each
 * Update runs the base update, then the dash slash and jump smash release checks, then the sword
 * trail logic. A release check does nothing until its Enable method is called with a positive int.
 * After that it waits for the target to come close enough, fires the animator trigger once and
 * clears its flag. It also clears the flag, and resets the trigger, if the attack ends or the
 * target is lost first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterScriptFallenChampion : CharacterScript {

    public Transform hitGroundPos;

    public ParticleSystem deathParticle;

    public WeaponTrail swordTrail;

    public List<AttackData> dashAttacks = new List<AttackData>();

    private bool dashSlashRelease;

    private bool jumpSmashRelease;

    public LoopingSoundEffect deathSoundLoop; //death sound loop shoot out from the chest of the character

    //  OVERRIDE UPDATE
    public override void Update()
    {
        base.Update();

        DashSlashLogic();
        JumpSmashLogic();

        EffectLogic();
    }

    

    public void GroundHitEffect()
    {
        if (hitGroundPos == null)
        {
            return;
        }

        GlobalEffects.PlayGroundHitEffect(GroundHitEffectType.Large, hitGroundPos.position);
    }

    #region Dash Slash Logic
    /// <summary>
    /// Distance example: with the flag set, a live attack and targetDistance 2.5, the trigger fires
    /// because 2.5 &lt;= 3, and the cleared flag keeps it from firing again on later frames.
    /// </summary>
    private void DashSlashLogic()
    {
        if (!dashSlashRelease)
        {
            return;
        }

        Animator animator = character.animator;
        if (animator == null)
        {
            return;
        }

        // Resetting the trigger here stops a release that was set but not yet consumed from
        // carrying over into the next attack.
        if (!character.status.isAttacking || character.target == null)
        {
            dashSlashRelease = false;
            animator.ResetTrigger("DashSlashRelease");
            return;
        }

        if (character.targetDistance <= 3f)
        {
            animator.SetTrigger("DashSlashRelease");
            dashSlashRelease = false;
        }
    }

    private void EnableDashSlashRelease(int enable)
    {
        if (enable > 0)
        {
            dashSlashRelease = true;
        }
        else
        {
            dashSlashRelease = false;
        }
    }
    #endregion

    #region Jump Smash Logic
    /// <summary>
    /// Works like DashSlashLogic, but the target must be within 1 unit instead of 3.
    /// </summary>
    private void JumpSmashLogic()
    {
        if (!jumpSmashRelease)
        {
            return;
        }

        Animator animator = character.animator;
        if (animator == null)
        {
            return;
        }

        if (!character.status.isAttacking || character.target == null)
        {
            jumpSmashRelease = false;
            animator.ResetTrigger("JumpSmashRelease");
            return;
        }

        if (character.targetDistance <= 1f)
        {
            animator.SetTrigger("JumpSmashRelease");
            jumpSmashRelease = false;
        }
    }

    private void EnableJumpSmashRelease(int enable)
    {
        if (enable > 0)
        {
            jumpSmashRelease = true;
        }
        else
        {
            jumpSmashRelease = false;
        }
    }
    #endregion

    /// <summary>
    /// When RandomChance.ChanceCheck(60f) passes, one dash attack is queued on the AI. Random.Range
    /// with ints excludes its maximum, so the index stays within 0 to Count - 1. An empty list
    /// queues nothing.
    /// </summary>
    private void DodgeAttackCheck()
    {
        if (dashAttacks.Count > 0 && RandomChance.ChanceCheck(60f))
        {
            character.charAI.queuedAttack = dashAttacks[Random.Range(0, dashAttacks.Count)];
            return;
        }
    }

    

    private void EffectLogic()
    {
        if (swordTrail)
        {
            swordTrail.ShowColliderLogic();
        }
    }


    //  DEATH FUNCTIONS
    private void PlayDeathParticles(int play)
    {
        if (deathParticle == null)
        {
            return;
        }

        if (play > 0)
        {
            deathParticle.gameObject.SetActive(true);

            deathParticle.Play();
        }
        else
        {
            deathParticle.Stop();
        }
    }
    /// <summary>
    /// A positive value starts the loop. Any other value sets fade instead of stopping it outright.
    /// </summary>
    private void PlayDeathSoundLoop(int play)
    {
        if (deathSoundLoop == null)
        {
            return;
        }

        if (play > 0)
        {
            deathSoundLoop.Play();
        }
        else
        {
            deathSoundLoop.fade = true;
        }
    }
}
