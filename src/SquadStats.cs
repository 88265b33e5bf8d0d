/*
 * Serializable bag of a squad's numbers: health, troop limit, ranged range and volley timing,
 * veterancy, kills, selection group, upkeep, damage reduction, and recruit cost and time, with no
 * logic of its own.
 */
using UnityEngine;

[System.Serializable]
public class SquadStats
{
	public float maxHealth;
	public float health;
	public int maxTroops;
	public bool noVeterancy;
	public bool onlyCountLeaderHealth;
	public float rangedDistance;
	public Vector2 rangedVolleyDelay;
	public bool useCustomVeterancyExperience;
	public float customVeterancyExperience;
	public float veterancyExperience;
	public SquadVeterancyRank veterancyRank;
	public int kills;
	public int selectionGroup; // 0 = none
	public int goldUpkeep;
	public float damageReductionModifier; // fraction of incoming damage removed
	public ResourceData recruitCost;
	public float recruitTime;
}
