using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Saved progress flags, serialised with the rest of the player data.
/// </summary>
[System.Serializable]
public class PlayerStats{
	public bool mysteriousCaveDestroyed = false;
}

[System.Serializable]
public class PlayerManagerData{
	public PlayerStats playerStats;
	/// <summary>
	/// Item identifiers kept as strings, so they must match the names used on load.
	/// </summary>
	public List<string> availableLordItems = new List<string>();
}

// The player's profile across runs: the lord item stash, the equipped loadout and progress flags.
public class PlayerManager : MonoBehaviour
{
	public static PlayerManager instance;

	public PlayerStats playerStats = new PlayerStats();
	public List<LordItem> availableLordItems = new List<LordItem>(); // the stash, prefab references
	public LordInventory lordInventory = new LordInventory();
	public int maxLordItems = 50;
	public Color playerColor = Color.white;

	//-

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (instance != this)
		{
			Destroy(this);
		}

		lordInventory.Init();
	}

	// Equipped items are saved with the game instead.
	public PlayerManagerData GetSaveData()
	{
		PlayerManagerData data = new PlayerManagerData();
		data.playerStats = playerStats;
		data.availableLordItems = LordItem.GenerateItemIDList(availableLordItems);
		return data;
	}

	public void LoadData(PlayerManagerData data)
	{
		playerStats = data.playerStats ?? new PlayerStats();
		availableLordItems = LordItem.GenerateItemListFromID(data.availableLordItems ?? new List<string>());
		CleanAvailableLordItems();
	}

	public void CleanAvailableLordItems()
	{
		availableLordItems = LordItem.SortItemList(availableLordItems);
	}

	// save = write the profile now; the debrief passes false because EndGame saves.
	public void AddAvailableLordItem(LordItem item, bool save)
	{
		if (item == null)
			return;
		if (LordItem.IsUniqueType(item.itemType) && availableLordItems.Contains(item))
			return;

		availableLordItems.Add(item);
		if (save)
			SaveLoad.instance.SavePlayerData();
	}

	public void RemoveAvailalbeLordItem(LordItem item, bool save)
	{
		if (item == null)
			return;

		availableLordItems.Remove(item);
		if (save)
			SaveLoad.instance.SavePlayerData();
	}

	// Puts every equipped item back in the stash and empties the slots.
	public void ClearLordInventoryToList()
	{
		foreach (LordItem item in lordInventory.GetAllItems())
			AddAvailableLordItem(item, false);

		lordInventory.Init();
		CleanAvailableLordItems();
	}

	// Abilities and skills outlive the run, so they are copied to the stash and stay equipped;
	// accessories are used up by the run.
	public void AddEquippedSkillsToInventory()
	{
		foreach (LordItem item in lordInventory.GetAllItems())
		{
			if (LordItem.IsUniqueType(item.itemType))
				AddAvailableLordItem(item, false);
		}
	}

	public void ApplyGameStartLordItemBonuses()
	{
		foreach (LordItem item in lordInventory.GetAllItems())
			item.ApplyGameStartBonuses();
	}
}
