/*
 * Snapshot of a character's runtime state: ids, transform, health, summon flag and timer, voice
 * pitch, villager job data, and ability and skill cooldowns. GetData reads these from a live
 * Character. ApplyData writes them onto an existing character and skips each part whose component
 * is absent on that character. typeID and isHero are captured, but ApplyData does not write them
 * back.
 */
using UnityEngine;

[System.Serializable]
public class CharacterSaveData
{
    public string typeID;
    public string uniqueID;

    //basic data
    public VectorData position = new VectorData();
    /// <summary>
    /// Position, rotation and job data start as fresh instances, so they are non-null even on a
    /// record that was never filled by GetData.
    /// </summary>
    public QuaternionData rotation = new QuaternionData();

    public float health;

    /// <summary>
    /// Characters without a villager job keep this empty default.
    /// </summary>
    public VillagerJobData villagerJobData = new VillagerJobData();
    public bool isHero;
    public bool isSummon;
    public float summonTimer;
    public float cooldownAbility;
    public float cooldownSkill1;
    public float cooldownSkill2;
    public float voicePitch;
    

    public CharacterSaveData() { }

    public static CharacterSaveData GetData(Character character)
    {
        if (character == null)
            return null;

        CharacterSaveData data = new CharacterSaveData();

        //basic
        data.typeID = character.charTypeID;
        data.uniqueID = character.uniqueID;

        data.isHero = character.traits.isHero;
        data.isSummon = character.traits.isSummon;
        data.summonTimer = character.summonData.summonTimer;

        data.health = character.stats.health;

        data.position = VectorData.GetData(character.transform.position);
        data.rotation = QuaternionData.GetData(character.transform.rotation);

        // Without a sound component, voicePitch stays at 0.
        if (character.charSound)
        {
            data.voicePitch = character.charSound.voicePitch;
        }

        //job
        if (character.villager != null)
        {
            if(character.villager.job != null)
               data.villagerJobData = character.villager.job.GetData();
        }

        if(character.equipment.ability != null)
            data.cooldownAbility = character.equipment.ability.cooldown;

        // Skill cooldowns are recorded only for player-controlled characters; for all others they
        // stay at 0.
        if (character.playerControl)
        {
            data.cooldownSkill1 = character.playerControl.specialAttack1.cooldown;
            data.cooldownSkill2 = character.playerControl.specialAttack2.cooldown;
        }

        return data;
    }

    /// <summary>
    /// Directly apply the save data to the given character.
    /// </summary>
    public static void ApplyData(Character targetChar, CharacterSaveData data)
    {
        // Returns silently if either argument is null. Values whose target component is missing
        // are simply not applied.
        if (data == null || targetChar == null)
            return;

        targetChar.transform.position = VectorData.GetVector(data.position);
        targetChar.transform.rotation = QuaternionData.GetQuaternion(data.rotation);

        targetChar.uniqueID = data.uniqueID;
        targetChar.stats.health = data.health;

        targetChar.traits.isSummon = data.isSummon;
        targetChar.summonData.summonTimer = data.summonTimer;

        // Job data reaches the character only through an existing villager job, and is ignored
        // otherwise.
        if(data.villagerJobData != null)
        {
            if (targetChar.villager != null)
            {
                if (targetChar.villager.job != null)
                    targetChar.villager.job.ApplyData(data.villagerJobData);
            }
        }

        if (targetChar.equipment.ability != null)
        {
            targetChar.equipment.ability.cooldown = data.cooldownAbility;
        }

        if (targetChar.playerControl != null)
        {
            targetChar.playerControl.specialAttack1.cooldown = data.cooldownSkill1;
            targetChar.playerControl.specialAttack2.cooldown = data.cooldownSkill2;
        }

        if (targetChar.charSound)
        {
            targetChar.charSound.voicePitch = data.voicePitch;
        }
    }
}
