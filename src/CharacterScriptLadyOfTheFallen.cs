/*
 * Character hooks for a scythe and cleaver fighter. Each frame Update runs EffectLogic, which
 * keeps the cleaver visible outside attacks and lets the three weapon trails update. The other
 * methods play ground-hit effects and sounds and show or hide the cleaver, each doing nothing when
 * its reference is missing. Sounds are also skipped beyond 60 units from the camera.
 * AttackDashLogic keeps its own countdown and fires a dash trigger by chance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterScriptLadyOfTheFallen : CharacterScript
{
    public List<string> dodgeAnimations;
    public float dodgeTimer;
    const float dodgeChance = 50;
    /// <summary>
    /// Each read draws a new random delay of 0.1 to 0.25 seconds.
    /// </summary>
    float dodgeTimerDelay { get { return Random.Range(0.1f, 0.25f); } }

    public float attackDashTimer;
    const float attackDashChance = 40;
    float attackDashTimerDelay { get { return Random.Range(0.1f, 0.25f); } }

    public GameObject cleaverModel;
    public WeaponTrail scytheTrail;
    public WeaponTrail scytheBladeTrail;
    public WeaponTrail cleaverTrail;

    public Transform scytheTipPos;

    public override void Update()
    {
        base.Update();

        EffectLogic();
    }

    void AttackDashLogic()
    {
        if (!character.canAttack || character.charAI.queuedAttack == null || character.target == null)
            return;

        // Counts down in game time; once expired, one dash roll is made and the timer is re-armed
        // whether or not the dash fired.
        if (attackDashTimer > 0)
        {
            attackDashTimer -= TimeManager.deltaTime;
        }
        else
        {
            // Dashes only when the target is at least 2 units beyond the queued attack's range,
            // and then with a 40 chance. For example, distance 7 with range 4 leaves 3, so the
            // roll happens.
            if(character.targetDistance - character.charAI.queuedAttack.range >= 2
                && RandomChance.ChanceCheck(attackDashChance))
            {
                if(character.animator)
                    character.animator.SetTrigger("DashForward");
            }
            attackDashTimer = attackDashTimerDelay;
        }
    }

    void EnableCleaverModel(int enable)
    {
        if (cleaverModel == null)
            return;

        // Any positive value shows the cleaver; zero or negative hides it.
        if (enable > 0)
            cleaverModel.SetActive(true);
        else
            cleaverModel.SetActive(false);
    }

    void EffectLogic()
    {
        if (cleaverModel)
        {
            // Any hide done through EnableCleaverModel holds only while attacking, since the
            // cleaver is reactivated on the first frame the character is not attacking.
            if(!character.status.isAttacking)
                cleaverModel.SetActive(true);
        }

        if (scytheTrail)
            scytheTrail.ShowColliderLogic();

        if (scytheBladeTrail)
            scytheBladeTrail.ShowColliderLogic();

        if (cleaverTrail)
            cleaverTrail.ShowColliderLogic();
    }

    void PlayScytheGroundHitEffect()
    {
        if (scytheTipPos == null)
            return;

        character.effects.PlayGroundHitEffect(GroundHitEffectType.Large, scytheTipPos.position, true);
    }

    void PlayScytheSwingSound()
    {
        if (character.distanceFromCamera > 60)            
            return;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("WeaponSwingLarge", character.myTransform.position);
    }

    void PlayDeathEndSound()
    {
        if (character.distanceFromCamera > 60)
            return;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("LadyOfTheFallenDeathEnd", character.charSound._voicePosition);
    }

    void PlayAttackVoiceSound(float chance = 0)
    {
        // The chance roll is made before the distance test, and either failing skips the voice.
        if (!RandomChance.ChanceCheck(chance) || character.distanceFromCamera > 60)
            return;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("LadyOfTheFallenAttack", character.charSound.voicePosition);
    }
    
}
