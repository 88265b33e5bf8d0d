using UnityEngine;
using System.Collections.Generic;

// Lives on the Global object; every squad that can be saved or garrisoned must be listed here.
public class GlobalCharacters : MonoBehaviour
{
	// Read through Global, so a duplicate Global destroying itself cannot leave a stale reference.
	public static GlobalCharacters instance
	{
		get { return Global.instance ? Global.instance.characters : null; }
	}

	public List<Squad> squadPrefabs = new List<Squad>();
	public List<Character> characterPrefabs = new List<Character>();
	public SquadVeterancyRankIcons veterancyIcons;

	//-

	public Squad GetSquad(string squadID)
	{
		if (string.IsNullOrEmpty(squadID))
			return null;

		return squadPrefabs.Find(obj => obj != null && obj.squadID == squadID);
	}

	// Summons are listed in characterPrefabs; troop types are also found through the squads.
	public Character GetCharacter(string typeID)
	{
		if (string.IsNullOrEmpty(typeID))
			return null;

		Character character = characterPrefabs.Find(obj => obj != null && obj.charTypeID == typeID);
		if (character != null)
			return character;

		foreach (Squad squad in squadPrefabs)
		{
			if (squad == null)
				continue;
			if (squad.troopFab != null && squad.troopFab.charTypeID == typeID)
				return squad.troopFab;
			if (squad.captainFab != null && squad.captainFab.charTypeID == typeID)
				return squad.captainFab;
		}
		return null;
	}

	public Sprite GetSquadVeterancyIcon(SquadVeterancyRank rank, bool banner = true)
	{
		switch (rank)
		{
			case SquadVeterancyRank.Recruit: return banner ? veterancyIcons.bannerRecruit : veterancyIcons.hudRecruit;
			case SquadVeterancyRank.Regular: return banner ? veterancyIcons.bannerRegular : veterancyIcons.hudRegular;
			case SquadVeterancyRank.Veteran: return banner ? veterancyIcons.bannerVeteran : veterancyIcons.hudVeteran;
			case SquadVeterancyRank.Elite: return banner ? veterancyIcons.bannerElite : veterancyIcons.hudElite;
		}
		return null;
	}
}
