/*
 * Character hooks for a sword-wielding fighter that spawns tentacles and spike waves and drives
 * charge, eye, head and death effects. Update runs EffectLogic and SoundLogic every frame. Outside
 * an attack, they stop the summon-charge and eye particles and fade both charge loops, so an
 * interrupted attack still cleans them up. The spawn methods act only during an attack and pass
 * the character on, so the spawned hits belong to it. The int-parameter methods start on any
 * positive value and otherwise stop or, for looping sounds, set fade.
 */
using UnityEngine;

public class CharacterScriptLordOfTheFallen : CharacterScript
{
    public LordOfTheFallenSpikeWave spikeWavePrefab;
    public Transform spikeWaveSpawnPos;

    public ParticleSystem deathSmokeParticles;

    public ParticleSystem summonChargeEffect;
    public LoopingSoundEffect summonChargeSound;
    public LoopingSoundEffect skillChargeSound;
    public LoopingSoundEffect deathSoundLoop;

    public ParticleSystem eyeEffect;
    public ParticleSystem headEffect;
    public ParticleSystem swordFireEffect;
    public Light headLight;
    /// <summary>
    /// Set by StopHeadEffect and never cleared here, so once set the head light keeps dimming every
    /// frame while intensity is above zero.
    /// </summary>
    bool fadeHeadLight;

    public Transform swordTipPos;

    public Transform tentaclePos;
    public LordOfTheFallenTentacles tentaclePrefab;

    public override void Update()
    {
        EffectLogic();
        SoundLogic();
    }

    void SpawnTentacle()
    {
        // A call that comes after the attack has ended spawns nothing.
        if (!character.status.isAttacking)
            return;

        if (tentaclePos == null || tentaclePrefab == null)
            return;

        LordOfTheFallenTentacles newTentacle = Instantiate(tentaclePrefab, tentaclePos.position, tentaclePos.rotation) as LordOfTheFallenTentacles;
        // Setting owner makes the tentacle's weapon hits count as this character's.
        if (newTentacle.weaponCollider)
            newTentacle.weaponCollider.owner = character;
    }

    void SpawnSpikeWave()
    {
        if (!character.status.isAttacking)
            return;

        if (spikeWavePrefab == null || spikeWaveSpawnPos == null)
            return;

        LordOfTheFallenSpikeWave newSpikeWave = Instantiate(spikeWavePrefab, spikeWaveSpawnPos.position, spikeWaveSpawnPos.rotation) as LordOfTheFallenSpikeWave;
        // The wave needs the character to copy its team and hit source into every spike it spawns.
        newSpikeWave.character = character;
    }

    void PlayDeathSmokeParticles(int play)
    {
        if (deathSmokeParticles == null)
            return;

        if(play > 0)
        {
            // The object is activated before Play in case it starts inactive. Stop leaves it
            // active, so particles already emitted can finish.
            deathSmokeParticles.gameObject.SetActive(true);
            deathSmokeParticles.Play();
        }
        else
        {
            deathSmokeParticles.Stop();
        }
    }

    void EffectLogic()
    {
        if (!character.status.isAttacking)
        {
            if (summonChargeEffect)
            {
                if (summonChargeEffect.isPlaying)
                    summonChargeEffect.Stop();
            }

            if (eyeEffect)
            {
                if (eyeEffect.isPlaying)
                    eyeEffect.Stop();
            }
        }

        if (headLight)
        {
            if (fadeHeadLight)
            {
                // Dims by 10 units per second of game time; for example, an intensity of 5 is gone
                // in about half a second.
                if(headLight.intensity > 0)
                    headLight.intensity -= 10 * TimeManager.deltaTime;
            }
        }
    }

    void PlayEyeEffect(int play)
    {
        if (eyeEffect == null)
            return;

        if (play > 0)
        {
            eyeEffect.Play();
        }
        else
        {
            eyeEffect.Stop();
        }
    }

    void PlaySummonChargeEffect(int play)
    {
        if (summonChargeEffect == null)
            return;

        if (play > 0)
        {
            summonChargeEffect.Play();
        }
        else
        {
            summonChargeEffect.Stop();
        }
    }

    void GroundHitEffect()
    {      
        if (swordTipPos == null)
            return;

        GlobalEffects.PlayGroundHitEffect(GroundHitEffectType.Large, swordTipPos.position, true, true);
    }
    
    void StopHeadEffect()
    {
        if (headEffect)
            headEffect.Stop();

        fadeHeadLight = true;
    }

    void StopSwordFireEffect()
    {
        if (swordFireEffect)
            swordFireEffect.Stop();
    }

    void SoundLogic()
    {
        if (!character.status.isAttacking)
        {
            // Setting fade instead of stopping lets the loops die out rather than cut off.
            if (summonChargeSound != null)
                summonChargeSound.fade = true;

            if (skillChargeSound != null)
                skillChargeSound.fade = true;
        }
    }

    void PlaySummonChargeSound(int play)
    {
        if (summonChargeSound == null)
            return;

        if (play > 0)
        {
            summonChargeSound.Play();
        }
        else
        {
            summonChargeSound.fade = true;
        }
    }

    void PlaySkillChargeSound(int play)
    {
        if (skillChargeSound == null)
            return;

        if (play > 0)
        {
            skillChargeSound.Play();
        }
        else
        {
            skillChargeSound.fade = true;
        }
    }

    void PlayGroundStabPullOutSound()
    {
        if (swordTipPos == null)
            return;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("GroundStabPull", swordTipPos.position, 1.0f, 0.7f);
    }

    void PlayGroundStabSoundCustom()
    {
        if (swordTipPos == null)
            return;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("GroundStab", swordTipPos.position, 1.0f, 0.7f);
    }

    void PlayDeathSoundLoop(int play)
    {
        if (deathSoundLoop == null)
            return;

        if (play > 0)
        {
            deathSoundLoop.Play();
        }
        else
        {
            deathSoundLoop.fade = true;
        }
    }

    void PlayAttackSound(float chance = 0)
    {
        // Same gating as the other voice hooks: the chance roll comes first, then the 60-unit
        // camera distance test.
        if (!RandomChance.ChanceCheck(chance) || character.distanceFromCamera > 60)
            return;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("LordOfTheFallenAttack", character.charSound.voicePosition);
    }
}
