/*
 * Adds the lord's own behaviour on top of CharacterScript. At start it equips every item in the
 * player's lord inventory and tops up the bodyguard troops. Each frame it keeps the sword, skill
 * and charge effects, the turn speed and the death fade in step with whether the character is
 * attacking. The methods that take an int flag start something on a positive value and stop it on
 * zero or less, and the per-frame checks clear charge and skill state as soon as the character
 * stops attacking. Hit, death and disable hooks are passed to every item in equippedItems, which
 * LordItem.SpawnAndEquip fills.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterScriptLord : CharacterScript
{
    public WeaponTrail weapTrail;
    public Transform weaponTip;

    // Specials
    public bool fireSword;
    public ParticleSystem fireSwordEffect;
    public ParticleSystem abilityEffectSwordFire; // Skill
    public LoopingSoundEffect abilitySoundLoopFire; // Skill
    public LordSmashWave smashWavePrefab; // Skill
    public Transform smashWavePos; // Skill
    public ParticleSystem bullChargeEffect; // Skill
    public LoopingSoundEffect bullChargeSoundLoop; // Skill
    /// <summary>
    /// Opens the window in which a player click can end the bull charge early; EnableBullChargeExit
    /// sets it, and BullChargeExitLogic clears it once it is used or the attack ends.
    /// </summary>
    public bool allowBullChargeExit; // Skill
    /// <summary>
    /// While true, TurnSpeedLogic forces a custom turn speed modifier; it is cleared whenever the
    /// character is not attacking.
    /// </summary>
    bool bullChargeTurn;
    public ParticleSystem fireballEffectPrefab; // Skill
    public ParticleSystem fireballGreaterEffectPrefab; // Skill
    /// <summary>
    /// The one live fireball effect instance; each new play destroys the previous instance before
    /// cloning a fresh one.
    /// </summary>
    public ParticleSystem fireballEffect;  // Skill
    public Transform fireballEffectPos; // Skill
    public Projectile fireballPrefab; // Skill
    public Projectile fireballGreaterPrefab; // Skill
    public Transform fireballPos; // Skill
    public Character bodyguardManualGuard; // Skill
    /// <summary>
    /// Number of guards owed for each bodyguard manual item found in the lord inventory.
    /// </summary>
    const int bodyguardManualGuardCount = 3; // Skill

    // Fade
    public SkinnedMeshRenderer bodyRend;
    public MeshRenderer swordRend;
    public ParticleSystem deathEffect;
    public SoundEffect fadeSound;
    bool fadeDestroy;
    public Material fadeMat;
    float fadeSpeed = 1f;
    /// <summary>
    /// Alpha written to the fade material. FadeLogic subtracts fadeSpeed times
    /// TimeManager.deltaTime each frame, so at the default speed of 1 it reaches zero after 0.4
    /// units of accumulated delta time.
    /// </summary>
    float fadeVal = 0.4f;
    public LordBodyDestroy bodyDestroy;
    /// <summary>
    /// Clones added by LordItem.SpawnAndEquip; the hit, die and disable overrides loop over this
    /// list.
    /// </summary>
    public List<LordItem> equippedItems = new List<LordItem>();

    void Awake()
    {

    }

    /// <summary>
    /// Disables bodyDestroy until OnDie turns it back on, then equips the inventory. Guards are
    /// only spawned when character.isLoaded is false.
    /// </summary>
    public override void Start()
    {
        base.Update();
        if (bodyDestroy)
            bodyDestroy.enabled = false;
        EquipLordItems();

        if (!character.isLoaded)
        {
            SpawnBodyguardManualGuards();
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        WeaponTrailLogic();
        FireSwordEffectLogic();
        GenericAbilityEffectLogic();
        BullChargeExitLogic();
        TurnSpeedLogic();
        FadeLogic();
    }

    /// <summary>
    /// Each slot's item is cloned onto the character. The ability uses slot 0, and the two skills
    /// use slots 1 and 2 so that SpawnAndEquip binds them to specialAttack1 and specialAttack2.
    /// Accessories use the default slot 0, and empty slots are skipped.
    /// </summary>
    void EquipLordItems()
    {
        LordInventory lordInv = PlayerManager.instance.lordInventory;

        // Equip
        if(lordInv.abilitySlot)
            lordInv.abilitySlot.SpawnAndEquip(character, 0);
        if (lordInv.skill1)
            lordInv.skill1.SpawnAndEquip(character, 1);
        if (lordInv.skill2)
            lordInv.skill2.SpawnAndEquip(character, 2);
        foreach (var accessory in lordInv.accessorySlots)
        {
            if(accessory)
                accessory.SpawnAndEquip(character);
        }
    }

    void WeaponTrailLogic()
    {
        if (weapTrail == null)
            return;

        weapTrail.ShowColliderLogic();
    }

    public void GroundHitEffect()
    {
        if (weaponTip == null)
            return;

        character.effects.PlayGroundHitEffect(GroundHitEffectType.Large, weaponTip.position, true);
    }

    void FireSwordEffectLogic()
    {
        if (fireSwordEffect == null)
            return;

        // Runs every frame, so setting the fireSword flag (as LordItemFireSword does) shows the
        // effect, and clearing it hides the effect, without any other call.
        fireSwordEffect.gameObject.SetActive(fireSword);
    }

    /// <summary>
    /// Safety net: once the character stops attacking, every skill effect is stopped and its
    /// looping sound told to fade, so nothing started during an attack outlives it even when the
    /// matching stop call never comes.
    /// </summary>
    void GenericAbilityEffectLogic()
    {
        if(!character.status.isAttacking)
        {
            // Skill
            if (abilityEffectSwordFire && abilityEffectSwordFire.isPlaying)
                abilityEffectSwordFire.Stop();
            if (abilitySoundLoopFire)
                abilitySoundLoopFire.fade = true;

            if (bullChargeEffect && bullChargeEffect.isPlaying)
                bullChargeEffect.Stop();
            if (bullChargeSoundLoop)
                bullChargeSoundLoop.fade = true;

            if (fireballEffect && fireballEffect.isPlaying)
                fireballEffect.Stop();
        }
    }

    /// <summary>
    /// A positive play value starts the fire effect and its loop; zero or less stops the effect and
    /// lets the loop fade rather than cutting it off.
    /// </summary>
    public void PlayAbilitySwordFireEffect(int play)
    {
        if(play > 0)
        {
            if(abilityEffectSwordFire)
                abilityEffectSwordFire.Play();
            if (abilitySoundLoopFire)
                abilitySoundLoopFire.Play();
        }
        else
        {
            if (abilityEffectSwordFire)
                abilityEffectSwordFire.Stop();
            if (abilitySoundLoopFire)
                abilitySoundLoopFire.fade = true;
        }
    }

    /// <summary>
    /// Works out how many guards the lord is owed and spawns only the shortfall. For example, two
    /// bodyguard manuals give 2 × 3 = 6; with 4 matching troops already in the squad, 2 are
    /// spawned. It does nothing for non-leaders, when no guard prefab is set, or when no manual is
    /// equipped. Spawned guards are marked as summons.
    /// </summary>
    void SpawnBodyguardManualGuards()
    {
        if (character == null)
            return;

        if (!character.isSquadLeader)
            return;

        if (bodyguardManualGuard == null)
            return;

        int defaultCount = 0;
        var items = PlayerManager.instance.lordInventory.GetAllItems();
        foreach (var item in items)
        {
            if (item == null)
                continue;
            if (item.itemID == "BODYGUARDMANUAL")
                defaultCount += bodyguardManualGuardCount;
        }

        if (defaultCount <= 0)
            return;

        int exCount = 0;
        foreach (var troop in character.squad.troops)
        {
            if (troop == null)
                continue;
            if (troop.charTypeID == bodyguardManualGuard.charTypeID)
                exCount += 1;
        }

        // If the squad already has as many matching troops as it is owed, or more, the loop body
        // never runs.
        for (int i = exCount; i < defaultCount; ++i)
        {
            Character referenceGuard = character.squad.SpawnTroop(true, false, true, bodyguardManualGuard);
            if (referenceGuard)
                referenceGuard.traits.isSummon = true;
        }
    }

    void SpawnSmashWave()
    {
        if (smashWavePrefab == null)
            return;
        if (smashWavePos == null)
            return;

        // The lord becomes the owner of the wave's weapon collider.
        LordSmashWave smashWave = Instantiate(smashWavePrefab, smashWavePos.position, smashWavePos.rotation);
        if (smashWave.weapCollider)
            smashWave.weapCollider.owner = character;
    }

    void PlaySmashWaveReleaseSound()
    {
        // Sounds are skipped for characters more than 60 units from the camera; the other sound
        // methods use the same cutoff.
        if (character.distanceFromCamera > 60f)
            return;

        MasterAudio.PlaySound3DFollowTransformAndForget("WarlordSmashWaveRelease", character.myTransform);
    }

    // Bull charge
    void PlayBullChargeEffect(int play)
    {
        if(play <= 0)
        {
            if (bullChargeEffect)
                bullChargeEffect.Stop();
            if (bullChargeSoundLoop)
                bullChargeSoundLoop.fade = true;
        }
        else
        {
            if (bullChargeEffect)
                bullChargeEffect.Play();
            if (bullChargeSoundLoop)
                bullChargeSoundLoop.Play();
        }
    }

    public void PlayBullChargeStartSound()
    {
        if (character.distanceFromCamera > 60f)
            return;

        MasterAudio.PlaySound3DFollowTransformAndForget("WarpriestChargeStart", character.myTransform);
    }

    void EnableBullChargeTurn(int enable)
    {
        if (enable > 0)
            bullChargeTurn = true;
        else
            bullChargeTurn = false;
    }

    /// <summary>
    /// The exit window closes whenever the character is not attacking. While it is open, only a
    /// player's left or right mouse press fires SkillBullChargeEnd, and the window closes at once
    /// so the trigger is set just once. Non-player lords never leave the charge this way.
    /// </summary>
    void BullChargeExitLogic()
    {
        if(!character.status.isAttacking)
        {
            allowBullChargeExit = false;
        }

        if (allowBullChargeExit)
        {
            // Swinging the sword permits an exit
            if(character.isPlayer)
            {
                if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                {
                    allowBullChargeExit = false;
                    if(character.animator)
                        character.animator.SetTrigger("SkillBullChargeEnd");
                }
            }
        }
    }

    /// <summary>
    /// Closing the window also resets SkillBullChargeEnd, so a trigger set earlier but not yet used
    /// by the animator cannot end a later charge.
    /// </summary>
    void EnableBullChargeExit(int enable)
    {
        if(enable <= 0)
        {
            allowBullChargeExit = false;
            if (character.animator)
                character.animator.ResetTrigger("SkillBullChargeEnd");
        }
        else
        {
            allowBullChargeExit = true;
        }
    }

    /// <summary>
    /// Zero or less only stops the current instance and keeps it for the next play. A positive
    /// value replaces it with a new clone parented to fireballEffectPos and aligned to that point,
    /// then plays the start sound at volume 1 and pitch 0.9.
    /// </summary>
    void PlayFireballEffect(int play)
    {
        if (play <= 0)
        {
            if (fireballEffect)
                fireballEffect.Stop();
            return;
        }

        if (fireballEffect)
            Destroy(fireballEffect.gameObject);

        if (fireballEffectPos == null)
            return;
        if (fireballEffectPrefab == null)
            return;

        fireballEffect = Instantiate(fireballEffectPrefab, fireballEffectPos);
        fireballEffect.transform.position = fireballEffectPos.position;
        fireballEffect.transform.rotation = fireballEffectPos.rotation;

        // Sound
        if (character.distanceFromCamera <= 60f)
        {
            MasterAudio.PlaySound3DFollowTransformAndForget("LordFireballStart", fireballEffectPos, 1f, 0.9f);
        }
    }

    /// <summary>
    /// Same as PlayFireballEffect but uses the greater prefab, and plays the start sound louder
    /// (1.2) and lower (pitch 0.6).
    /// </summary>
    void PlayFireballEffectGreater(int play)
    {
        if (play <= 0)
        {
            if (fireballEffect)
                fireballEffect.Stop();
            return;
        }

        if (fireballEffect)
            Destroy(fireballEffect.gameObject);

        if (fireballEffectPos == null)
            return;
        if (fireballGreaterEffectPrefab == null)
            return;

        fireballEffect = Instantiate(fireballGreaterEffectPrefab, fireballEffectPos);
        fireballEffect.transform.position = fireballEffectPos.position;
        fireballEffect.transform.rotation = fireballEffectPos.rotation;
        if (character.distanceFromCamera <= 60f)
        {
            MasterAudio.PlaySound3DFollowTransformAndForget("LordFireballStart", fireballEffectPos, 1.2f,0.6f);
        }
    }

    /// <summary>
    /// Ignored unless attacking. The projectile takes the lord's team and aims at a point 7 units
    /// ahead, or 15 for the greater version, flattened to height zero. For example, a lord at (10,
    /// 3, 0) facing +z throwing a normal fireball targets (10, 0, 7).
    /// </summary>
    void ShootFireball(int greater)
    {
        if (!character.status.isAttacking)
            return;

        Projectile prefabToUse = fireballPrefab;
        if (greater > 0)
            prefabToUse = fireballGreaterPrefab;

        if (prefabToUse == null)
            return;

        if (fireballPos == null)
            return;

        Projectile fireball = Instantiate(prefabToUse, fireballPos.position, fireballPos.rotation);
        fireball.character = character;
        fireball.team = character.team;

        float dist = 7f;
        if (greater > 0)
            dist = 15f;

        Vector3 target = character.myTransform.position + character.myTransform.forward * dist;
        fireball.target = new Vector3(target.x, 0, target.z);
    }

    /// <summary>
    /// The greater throw plays at pitch 0.6 and volume 1.3 instead of 1 and 1; the sound is placed
    /// at fireballEffectPos and does not follow it.
    /// </summary>
    void PlayFireballThrowSound(int greater)
    {
        if (character.distanceFromCamera <= 60f)
        {
            float pitch = 1f;
            float vol = 1f;
            if(greater > 0)
            {
                pitch = 0.6f;
                vol = 1.3f;
            }
            MasterAudio.PlaySound3DAtVector3AndForget("LordFireballThrow", fireballEffectPos.position, vol, pitch);
        }  
    }

    /// <summary>
    /// While bullChargeTurn is set, player lords turn at a 0.2 modifier and other lords cannot turn
    /// at all. The flag is cleared only after the modifier is applied, so the modifier switches off
    /// on the frame after the attack ends.
    /// </summary>
    void TurnSpeedLogic()
    {
        if(bullChargeTurn)
        {
            character.stats.useCustomTurnSpeedModifier = true;
            if (character.isPlayer)
                character.stats.customTurnSpeedModificer = 0.2f;
            else
                character.stats.customTurnSpeedModificer = 0f;
        }
        else
        {
            character.stats.useCustomTurnSpeedModifier = false;
        }

        if(!character.status.isAttacking)
        {
            bullChargeTurn = false;
        }
    }

    // Fade
    void ApplyFadeMat()
    {
        if (bodyRend)
            bodyRend.material = fadeMat;

        if (swordRend)
            swordRend.material = fadeMat;

        character.DisableNavAgent();

        if (fadeSound)
            fadeSound.gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing until FadeDestroy sets the flag. It then lowers the alpha of both renderers
    /// each frame and destroys the lord once the alpha reaches zero.
    /// </summary>
    void FadeLogic()
    {
        if (fadeDestroy == false)
            return;

        fadeVal -= fadeSpeed * TimeManager.deltaTime;

        if(bodyRend)
        {
            bodyRend.material.color = new Color(bodyRend.material.color.r, bodyRend.material.color.g, bodyRend.material.color.b, fadeVal);
        }

        if(swordRend)
        {
            swordRend.material.color = new Color(swordRend.material.color.r, swordRend.material.color.g, swordRend.material.color.b, fadeVal);
        }

        if(fadeVal <= 0)
        {
            // Fade finished, delete
            if(deathEffect)
            {
                // The death effect and fade sound are unparented before Destroy so they are not
                // destroyed together with the lord's object; the effect is stopped first.
                deathEffect.Stop();
                deathEffect.transform.parent = null;
            }
            if(fadeSound)
            {
                fadeSound.transform.parent = null;
            }

            Destroy(gameObject);
        }
    }

    void FadeDestroy()
    {
        fadeDestroy = true;
    }

    void PlayDeathEffect()
    {
        if (deathEffect == null)
            return;

        deathEffect.gameObject.SetActive(true);
        deathEffect.Play();
    }

    /// <summary>
    /// Runs the same top-up as Start, so guards lost since then are respawned up to the owed count.
    /// </summary>
    public void HealLordSquad()
    {
        SpawnBodyguardManualGuards();
    }

    // Lord specific functions
    public override bool OnHit(HitResult result = null)
    {
        foreach(var item in equippedItems)
        {
            if(item)
                item.OnHit(result);
        }
        return true;
    }

    /// <summary>
    /// Equipped items see the hit first. With the fire sword, a hit then has a 15% chance, or 30%
    /// against a target with FireWeakness, to apply Burning for 5 seconds. This applies only when
    /// the hit came from the first weapon collider.
    /// </summary>
    public override void OnDoHit(HitData hitData, Character hitChar = null)
    {
        foreach (var item in equippedItems)
        {
            if (item)
                item.OnDoHit(hitData);
        }

        if(hitData != null)
        {
            if(fireSword)
            {
                float chance = 15f;
                if (hitChar && hitChar.stats.attributes.Contains(CharacterAttribute.FireWeakness))
                    chance = 30f;

                if (RandomChance.ChanceCheck(chance))
                {
                    if (hitData.weaponCollider == character.equipment.weaponColliders[0])
                    {
                        hitData.hitDamage.statusEffect.statusType = StatusEffectType.Burning;
                        hitData.hitDamage.statusEffect.duration = 5f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lets each item react to the death, enables body destruction and counts the death in the game
    /// stats.
    /// </summary>
    public override void OnDie()
    {
        foreach (var item in equippedItems)
        {
            if (item)
                item.OnDie();
        }

        if (bodyDestroy)
            bodyDestroy.enabled = true;
        GameManager.instance.gameStats.lordDeaths++;
    }

    public override void OnCharacterDisable()
    {
        foreach (var item in equippedItems)
        {
            if (item)
                item.OnCharacterDisable();
        }
    }
}
