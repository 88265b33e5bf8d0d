/*
 * Defines lord items. When equipped, an item is cloned under a character, adds its stat bonuses,
 * and may supply a special attack, an ability or extra attack data. Static helpers generate reward
 * drops, convert item lists to and from ID lists, sort and deduplicate lists, and build
 * localization keys for slot names. LordItemFireSword extends the bonus step by switching on the
 * lord's fire sword flag, and subclasses can override the empty hooks that CharacterScriptLord
 * calls for each equipped item.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LordItemFireSword : LordItem
{
    /// <summary>
    /// The normal stat bonuses are applied first; the fire sword flag is then set only when the
    /// character has a CharacterScriptLord.
    /// </summary>
    public override void ApplyBonusStats(Character targetChar)
    {
        base.ApplyBonusStats(targetChar);

        CharacterScriptLord cs = targetChar.gameObject.GetComponent<CharacterScriptLord>();
        if(cs)
        {
            cs.fireSword = true;
        }
    }
}

public class LordItem : MonoBehaviour
{
    public Character character;

    // Basic
    public string itemID;
    public LordItemType itemType;
    public LordItemRarity rarity;

    // Ui
    public string itemName;
    public string description;
    public Sprite icon;

    /// <summary>
    /// itemName and description hold localization keys; these properties return the translated
    /// text.
    /// </summary>
    public string LocalizedName => LanguageManager.GetLocalization(itemName);
    public string LocalizedDescription => LanguageManager.GetLocalization(description);

    // Bonus
    public CharacterStats bonusStats; // Unlock bonuses
    public SquadStats bonusSquadStats;
    public ResourceData bonusResources; // Start game bonuses
    public Squad startSquad;

    // Ability and Special
    public AbilityScript ability;
    public SpecialAttack specialAttack;
    public bool hasAttackData;
    public AttackData attackData;

    public virtual void Update()
    {
    }

    /// <summary>
    /// Clones this item as a child of the target at the target's position and rotation, then
    /// registers the clone with the lord script if there is one and applies its bonuses. Skills go
    /// to specialAttack1 or specialAttack2 on the player control according to the slot; slot 0 or a
    /// missing player control binds nothing. Returns the clone, or null for a null target.
    /// </summary>
    public virtual LordItem SpawnAndEquip(Character targetChar, int specialAttackSlot = 0)
    {
        if(targetChar == null)
            return null;

        LordItem item = Instantiate(this, targetChar.myTransform.position, targetChar.myTransform.rotation, targetChar.transform);
        item.character = targetChar;

        PlayerControl pc = targetChar.playerControl;
        CharacterScriptLord lordpc = targetChar.gameObject.GetComponent<CharacterScriptLord>();
        if(lordpc)
        {
            lordpc.equippedItems.Add(item);
        }

        item.ApplyBonusStats(targetChar);

        if(item.itemType == LordItemType.Skill)
        {
            if(pc != null)
            {
                if(specialAttackSlot != 0)
                {
                    if(specialAttackSlot == 1)
                    {
                        pc.specialAttack1 = item.specialAttack;
                    }
                    else if(specialAttackSlot == 2)
                    {
                        pc.specialAttack2 = item.specialAttack;
                    }
                }
            }
        }

        // For an ability item, the clone's ability becomes the character's equipped ability and is
        // pointed at the character.
        if(itemType == LordItemType.Ability)
        {
            if (ability != null)
            {
                targetChar.equipment.ability = item.ability;
                item.ability.character = targetChar;
            }
        }

        // Extra attack data is appended to the character's attack list.
        if(item.hasAttackData)
        {
            targetChar.charAct.Attacks.Add(item.attackData);
        }

        return item;
    }

    /// <summary>
    /// Maximum and current values rise by the same bonus. For example, 80 of 100 health with a +20
    /// bonus becomes 100 of 120. The squad damage reduction is added only when the character has a
    /// squad.
    /// </summary>
    public virtual void ApplyBonusStats(Character targetChar)
    {
        if (targetChar == null)
            return;

        targetChar.stats.maxHealth += bonusStats.maxHealth;
        targetChar.stats.health += bonusStats.maxHealth;
        targetChar.stats.maxStamina += bonusStats.maxStamina;
        targetChar.stats.stamina += bonusStats.maxStamina;
        targetChar.stats.baseMoveSpeed += bonusStats.baseMoveSpeed;

        targetChar.stats.damage.AddDamageData(bonusStats.damage);

        if(targetChar.squad != null)
        {
            targetChar.squad.stats.damageReductionModifier += bonusSquadStats.damageReductionModifier;
        }
    }

    /// <summary>
    /// Adds the bonus resources and, if a start squad is set, spawns it as defenders at a random
    /// point near the lord spawn point, with its height set to 0.
    /// </summary>
    public virtual void ApplyGameStartBonuses()
    {
        TownManager.instance.resources.AddResourceData(bonusResources, false);
        if(startSquad != null && TownManager.instance.lordSpawnPosition != null)
        {
            Vector3 summonPos = TownManager.instance.lordSpawnPosition.position + Random.insideUnitSphere * 5f;
            summonPos.y = 0;
            Squad squad = GameObject.Instantiate(startSquad, summonPos, TownManager.instance.lordSpawnPosition.rotation);
            squad.team = Team.Defender;
        }
    }

    #region Static 

    /// <summary>
    /// Rare chance is wave × 5 clamped to 10–50%, and legendary chance is wave × 0.4 clamped to
    /// 1–10%. Up to wave 10, legendaries are capped at one at 1%. Waves 11–14 allow two; for
    /// example, wave 12 gives a 4.8% chance. From wave 15, the first item is forced legendary and
    /// the cap of 20 never binds. Items the lookup cannot supply are dropped, so fewer items may be
    /// returned.
    /// </summary>
    public static List<LordItem> GenerateRewardItems(int waveCount)
    {
        List<LordItem> items = new List<LordItem>();

        // The integer Random.Range excludes its upper bound, so this yields 2 or 3.
        int itemCount = Random.Range(2, 4);
        float rareChance = Mathf.Clamp((float)waveCount * 5, 10f, 50f);
        float legendaryChance = Mathf.Clamp((float)waveCount * 0.4f, 1f, 10f);
        int legendaryLimit = 1;
        int forceLimit = 0;

        if (waveCount <= 10)
        {
            legendaryChance = 1f;
            legendaryLimit = 1;
        }
        else if (waveCount < 15)
        {
            legendaryLimit = 2;
        }
        else
        {
            // From wave 15 on, one legendary item is guaranteed
            forceLimit = 1;
            legendaryLimit = 20;
        }

        int legCount = 0;
        // Spawn 2-3 items per reward instance
        // 10-50% chance of getting rare
        // 1-10% chance of getting legendary
        for (int i = 0; i < itemCount; ++i)
        {
            LordItemRarity rarity = LordItemRarity.Common;

            if(legCount < forceLimit)
            {
                rarity = LordItemRarity.Legendary;
                legCount++;
            }
            else if (legCount < legendaryLimit && legendaryChance > 0 && RandomChance.ChanceCheck(legendaryChance))
            {
                rarity = LordItemRarity.Legendary;
                legCount++;
            }
            else if (rareChance > 0 && RandomChance.ChanceCheck(rareChance))
            {
                rarity = LordItemRarity.Rare;
            }

            items.Add(Global.instance.items.GetRandomLordItemOfRarity(rarity));
        }

        items.RemoveAll(obj => obj == null);
        return items;
    }
    /// <summary>
    /// Skips null items and items whose ID equals string.Empty.
    /// </summary>
    public static List<string> GenerateItemIDList(List<LordItem> items)
    {
        List<string> list = new List<string>();

        foreach(var item in items)
        {
            if(item != null && item.itemID != string.Empty)
            {
                list.Add(item.itemID);
            }
        }

        return list;
    }

    /// <summary>
    /// IDs that resolve to no item are dropped, so the result can be shorter than the input.
    /// </summary>
    public static List<LordItem> GenerateItemListFromID(List<string> IDList)
    {
        List<LordItem> items = new List<LordItem>();

        foreach(var itemID in IDList)
        {
            items.Add(Global.instance.items.GetLordItem(itemID));
        }

        items.RemoveAll(obj => obj == null);

        return items;
    }

    /// <summary>
    /// Changes the given list in place as well as returning a new sorted list. Ability and skill
    /// items are reduced to distinct entries, while accessories may repeat. The order is by type,
    /// then rarity descending, then name descending.
    /// </summary>
    public static List<LordItem> SortItemList(List<LordItem> items)
    {
        // Remove Nulls
        items.RemoveAll(obj => obj == null);

        // Remove dupes
        List<LordItem> uniqueList = new List<LordItem>();
        uniqueList.AddRange(items.FindAll(obj => IsUniqueType(obj.itemType)));
        uniqueList = uniqueList.Distinct().ToList();

        items.RemoveAll(obj => IsUniqueType(obj.itemType));
        items.AddRange(uniqueList);

        // Sort
        return items.OrderBy(obj => obj.itemType).ThenByDescending(obj => obj.rarity).
            ThenByDescending(obj => obj.itemName).ToList();
    }

    /// <summary>
    /// Ability and skill items may appear only once after SortItemList.
    /// </summary>
    public static bool IsUniqueType(LordItemType iType)
    {
        if (iType == LordItemType.Ability || iType == LordItemType.Skill)
            return true;

        return false;
    }

    /// <summary>
    /// True when the item is in the player's available items or in the town's current reward list.
    /// </summary>
    public static bool IsPresent(LordItem item)
    {
        if (item == null)
            return false;

        if (PlayerManager.instance.availableLordItems.Contains(item))
            return true;

        if (TownManager.instance.rewardList.Contains(item))
            return true;
        
        return false;
    }

    #endregion

    #region Hooks

    /// <summary>
    /// Empty by default; subclasses override these to react to the wearer's hits, death and
    /// disabling.
    /// </summary>
    public virtual void OnHit(HitResult result = null)
    {

    }

    public virtual void OnDoHit(HitData hitData)
    {

    }

    public virtual void OnDie()
    {

    }

    public virtual void OnCharacterDisable()
    {

    }

    #endregion

    #region Helper Function

    /// <summary>
    /// Builds a localization key, for example ITEM_SLOT_NAME_SKILL; any other type returns the bare
    /// prefix.
    /// </summary>
    public static string GetItemSlotName(LordItemType iType)
    {
        string str = "ITEM_SLOT_NAME_";
        if (iType == LordItemType.Ability)
            str += "ABILITY";
        else if (iType == LordItemType.Skill)
            str += "SKILL";
        else if (iType == LordItemType.Accessory)
            str += "ACCESSORY";
        return str;
    }

    /// <summary>
    /// Same pattern as GetItemSlotName, with the ITEM_SLOT_DESC_ prefix.
    /// </summary>
    public static string GetItemSlotDesc(LordItemType iType)
    {
        string str = "ITEM_SLOT_DESC_";
        if (iType == LordItemType.Ability)
            str += "ABILITY";
        else if (iType == LordItemType.Skill)
            str += "SKILL";
        else if (iType == LordItemType.Accessory)
            str += "ACCESSORY";
        return str;
    }

    #endregion
}
