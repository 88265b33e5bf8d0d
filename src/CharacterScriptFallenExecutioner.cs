/*
 * Holds the Fallen Executioner's bull charge attack, its effects, and a swap to a death model on
 * death. Each Update runs the base update, then EffectLogic, then ChargeAttackLogic.
 * ChargeAttackCheck may queue the charge attack on the AI. EnableCheckChargeAttackEnd arms the end
 * check. ChargeAttackLogic then fires the ChargeAttackEnd trigger once the target is within 2
 * units. Any frame without an attack disarms the check, resets that trigger and, through
 * EffectLogic, stops the charge effect and fades its sound loop.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterScriptFallenExecutioner : CharacterScript {

    public FallenExecutionerDeathModel deathModel;
    public Transform axeHeadPos;        //  position of the axe head's pos

    #region  CHARGE ATTACK LOGIC
    private bool checkChargeEnd;
    public ParticleSystem bullChargeEffect;
    public LoopingSoundEffect bullChargeSoundLoop;

    public AttackData chargeAttack;
    #endregion

    //  OVERRIDE UPDATE
    public override void Update()
    {
        base.Update();

        EffectLogic();

        ChargeAttackLogic();
    }

    /// <summary>
    /// Spawns the death model at the character's position and rotation, then destroys this script's
    /// own GameObject. The destroy still runs when no death model is assigned.
    /// </summary>
    public void DoDeathGib()
    {
        if (deathModel)
        {
            FallenExecutionerDeathModel gibs = Instantiate(deathModel, character.myTransform.position, character.myTransform.rotation);
            if (gibs)
            {
                gibs.transform.position = character.myTransform.position;
                gibs.transform.rotation = character.myTransform.rotation;
            }
        }

        Destroy(gameObject);
    }




    //  effect that happens when the axe head embed into the ground with great force
    private void PlayAxeGroundHitEffect()
    {
        if (axeHeadPos == null)
        {
            return;
        }

        GlobalEffects.PlayGroundHitEffect(GroundHitEffectType.Large, axeHeadPos.position);
    }

    //  BULL CHARGE ATTACK LOGIC
    private void ChargeAttackLogic()
    {
        // This reset runs before the distance check. A check armed while no attack is running is
        // therefore cleared in the same frame.
        if (!character.status.isAttacking)
        {
            checkChargeEnd = false;

            if (character.animator)
            {
                character.animator.ResetTrigger("ChargeAttackEnd");
            }
        }

        //  check if the end node can be used
        if (checkChargeEnd && TimeManager.instance.timeScale > 0f && character.target != null)
        {
            if (character.DistanceFromCharacter(character.target) <= 2f)
            {
                checkChargeEnd = false;

                if (character.animator)
                {
                    character.animator.SetTrigger("ChargeAttackEnd");
                }
            }
        }
    }

    private void ChargeAttackCheck()
    {
        if (character.target == null)
        {
            return;
        }

        // The charge attack is queued only when a target exists and RandomChance.ChanceCheck(70f)
        // passes. Otherwise the AI's queued attack is left as it was.
        if (RandomChance.ChanceCheck(70f))
        {
            character.charAI.queuedAttack = chargeAttack;
        }
    }

    private void EnableCheckChargeAttackEnd(int check)
    {
        if (check > 0)
        {
            checkChargeEnd = true;
        }
        else
        {
            checkChargeEnd = false;
        }
    }

    private void PlayBullChargeEffect(int play)
    {
        // This early return also skips the sound loop, so neither is started or faded when
        // bullChargeEffect is missing.
        if (bullChargeEffect == null)
        {
            return;
        }

        if (play > 0)
        {
            if (bullChargeEffect)
            {
                bullChargeEffect.Play();
            }

            if (bullChargeSoundLoop)
            {
                bullChargeSoundLoop.Play();
            }
        }
        else
        {
            if (bullChargeEffect)
            {
                bullChargeEffect.Stop();
            }

            if (bullChargeSoundLoop)
            {
                bullChargeSoundLoop.fade = true;
            }
        }
    }

    public void PlayBullChargeStartSound()
    {
        // The start sound is skipped beyond 60 units from the camera and otherwise follows the
        // character's transform.
        if (character.distanceFromCamera > 60f)
        {
            return;
        }

        MasterAudio.PlaySound3DFollowTransformAndForget("WarpriestChargeStart", character.myTransform);
    }

    private void PlayAttackSound()
    {
        if (character.distanceFromCamera > 60f)
        {
            return;
        }

        MasterAudio.PlaySound3DFollowTransformAndForget("FallenExecutionerAttack", character.charSound.voicePosition);
    }

    private void EffectLogic()
    {
        if (!character.status.isAttacking)
        {
            if (bullChargeEffect && bullChargeEffect.isPlaying)
            {
                bullChargeEffect.Stop();
            }

            if (bullChargeSoundLoop)
            {
                bullChargeSoundLoop.fade = true;
            }
        }
    }
}
