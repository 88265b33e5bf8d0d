/*
 * Holds the lord's equipped items: one ability slot, two skill slots and a list of accessory
 * slots. It converts them to and from LordInventoryData, which stores only item ID strings. Init
 * leaves three empty accessory slots, and the equip methods ignore skill slots other than 1 or 2
 * and accessory indexes past the end of the list. LoadInventory turns the IDs back into items
 * through Global.instance.items.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LordInventory
{
    public LordItem abilitySlot;
    public LordItem skill1;
    public LordItem skill2;
    /// <summary>
    /// The capacity of 3 creates no entries; the list stays empty until Init or LoadInventory fills
    /// it.
    /// </summary>
    public List<LordItem> accessorySlots = new List<LordItem>(3);

    public void Init()
    {
        abilitySlot = null;
        skill1 = null;
        skill2 = null;

        accessorySlots.Clear();
        for (int i = 0; i < 3; ++i)
            accessorySlots.Add(null);
    }

    /// <summary>
    /// The slot is chosen by the item's own type. For skills only 1 and 2 are valid, and for
    /// accessories the index must be below the list count; any other slot leaves the inventory
    /// unchanged.
    /// </summary>
    public void EquipItem(LordItem item, int slot)
    {
        if (item == null)
            return;

        if(item.itemType == LordItemType.Ability)
        {
            abilitySlot = item;
        }
        else if (item.itemType == LordItemType.Skill)
        {
            if(slot == 1)
            {
                skill1 = item;
            }
            else if(slot == 2)
            {
                skill2 = item;
            }
        }
        else if(item.itemType == LordItemType.Accessory)
        {
            if(accessorySlots.Count > slot)
            {
                accessorySlots[slot] = item;
            }
        }
    }

    /// <summary>
    /// Same slot rules as EquipItem, but the type comes from the caller and item may be null, which
    /// is how RemoveItemFromSlot clears a slot.
    /// </summary>
    public void EquipItemToSlot(LordItemType itemType, int slot, LordItem item)
    {
        if (itemType == LordItemType.Ability)
        {
            abilitySlot = item;
        }
        else if (itemType == LordItemType.Skill)
        {
            if (slot == 1)
            {
                skill1 = item;
            }
            else if (slot == 2)
            {
                skill2 = item;
            }
        }
        else if (itemType == LordItemType.Accessory)
        {
            if (accessorySlots.Count > slot)
            {
                accessorySlots[slot] = item;
            }
        }
    }

    public void RemoveItemFromSlot(LordItemType itemType, int slot)
    {
        EquipItemToSlot(itemType, slot, null);
    }

    /// <summary>
    /// Clears every slot holding this item, so an item equipped twice is removed from both slots.
    /// </summary>
    public void RemoveItem(LordItem item)
    {
        if (abilitySlot == item)
            abilitySlot = null;

        if (skill1 == item)
            skill1 = null;

        if (skill2 == item)
            skill2 = null;

        if (accessorySlots.Count > 0)
        {
            for(int i = 0; i < accessorySlots.Count; ++i)
            {
                if (accessorySlots[i] == item)
                    accessorySlots[i] = null;
            }
        }
    }

    /// <summary>
    /// Empty slots are dropped, so the result has between 0 and 3 + accessory-count entries; the
    /// same item in two slots appears twice.
    /// </summary>
    public List<LordItem> GetAllItems()
    {
        var items = new List<LordItem>();
        items.Add(abilitySlot);
        items.Add(skill1);
        items.Add(skill2);
        items.AddRange(accessorySlots);

        items.RemoveAll(obj => obj == null);

        return items;
    }

    /// <summary>
    /// Empty single slots leave their ID null, while empty accessory slots are saved as
    /// string.Empty so each accessory keeps its position.
    /// </summary>
    public LordInventoryData SaveData()
    {
        LordInventoryData data = new LordInventoryData();
        if (abilitySlot != null)
            data.abilitySlot = abilitySlot.itemID;
        if (skill1 != null)
            data.specialSlot1 = skill1.itemID;
        if (skill2 != null)
            data.specialSlot2 = skill2.itemID;
        foreach(var item in accessorySlots)
        {
            string str = string.Empty;
            if (item != null)
                str = item.itemID;

            data.accessorySlots.Add(str);
        }

        return data;
    }
}

[System.Serializable]
public class LordInventoryData
{
    public string abilitySlot;
    public string specialSlot1;
    public string specialSlot2;
    public List<string> accessorySlots = new List<string>();

    public LordInventory LoadInventory()
    {
        var inventory = new LordInventory();
        var items = Global.instance.items;

        inventory.abilitySlot = items.GetLordItem(abilitySlot);
        inventory.skill1 = items.GetLordItem(specialSlot1);
        inventory.skill2 = items.GetLordItem(specialSlot2);
        foreach(var accessoryID in accessorySlots)
        {
            // One entry is added per saved accessory ID, so the loaded slot count matches what was
            // saved rather than Init's three.
            inventory.accessorySlots.Add(items.GetLordItem(accessoryID));
        }

        return inventory;
    }
}
