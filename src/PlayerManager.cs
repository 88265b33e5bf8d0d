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
