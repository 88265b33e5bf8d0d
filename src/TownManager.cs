/*
 * Keeps one persistent instance that runs the town economy while a game is in progress and is
 * neither loading nor in battle-tester mode. Each frame it handles lord respawning and adds gold
 * smoothly from stats.goldIncome, while every townUpdateDelay seconds of game time UpdateTown
 * recomputes that income from tax, building upkeep and defender squad upkeep. Tile territory flags
 * are rebuilt from placed buildings, after the neutral-zone flags from camps, which is why
 * UpdateNeutralZoneTiles finishes by calling UpdateTerritory. Garrisoned squads are kept as
 * prefabs and are only instantiated when deployed at the keep entrance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// The town: stockpile, gold income and upkeep, territory, keep garrison and the lord.
public class TownManager : MonoBehaviour
{
	public static TownManager instance;

	public ResourceData resources = new ResourceData();
	public TownStats stats = new TownStats();
	public BuildingKeep keep;
	public Squad lordSquad;
	public List<LordItem> rewardList = new List<LordItem>();
	public List<Squad> keepGarrison = new List<Squad>(); // prefabs
	public List<WorldMapTile> territoryTiles = new List<WorldMapTile>();
	public List<WorldMapTile> neutralZoneTiles = new List<WorldMapTile>();
	public float townUpdateTimer;

	// Inspector
	public ResourceData startResources = new ResourceData();
	public Squad lordSquadPrefab; // falls back to the "LORD" squad in GlobalCharacters
	public Squad startSquad;
	public int baseGoldIncome;
	public float incomeInterval = 60; // goldIncome is per this many seconds of game time
	public float townUpdateDelay = 1;
	public float lordRespawnDelay = 30;
	public Transform lordSpawnOverride;

	float lordRespawnTimer;
	int campCount = -1;

	// Without an override the lord appears at the keep's entrance.
	public Transform lordSpawnPosition
	{
		get
		{
			if (lordSpawnOverride != null)
				return lordSpawnOverride;

			BuildingKeep k = GetKeep();
			if (k == null)
				return null;
			if (k.entranceTrans != null)
				return k.entranceTrans;
			if (k.centerTrans != null)
				return k.centerTrans;
			return k.transform;
		}
	}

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
			// Only this component is destroyed; the duplicate's game object stays.
			Destroy(this);
		}
	}

	void Update()
	{
		GameManager game = GameManager.instance;
		if (!game.gameInProgress || game.isLoading || game.battleTesterMode)
			return;

		LordLogic();

		townUpdateTimer -= TimeManager.deltaTime;
		if (townUpdateTimer <= 0)
		{
			// Reset to the full delay rather than adding to it, so a long frame causes one tick
			// and no catch-up ticks.
			townUpdateTimer = townUpdateDelay;
			UpdateTown();
		}

		// Gold builds up smoothly between ticks: an income of 30 per 60-second interval adds 0.5
		// gold per game second, nothing while paused, and a negative income drains gold.
		resources.gold += stats.goldIncome * TimeManager.deltaTime / incomeInterval;
	}

	public void Reset()
	{
		// A copy, so the inspector values are never spent.
		resources = new ResourceData();
		resources.AddResourceData(startResources);
		stats = new TownStats();
		keep = null;
		lordSquad = null;
		rewardList.Clear();
		keepGarrison.Clear();
		territoryTiles.Clear();
		neutralZoneTiles.Clear();
		// A zero timer runs UpdateTown on the first frame, and a campCount of -1 forces the
		// neutral zones to refresh on that tick.
		townUpdateTimer = 0;
		lordRespawnTimer = 0;
		campCount = -1;
	}

	// BuildingKeep.Start sets keep a frame late, so a freshly placed keep is looked up directly.
	BuildingKeep GetKeep()
	{
		if (keep != null)
			return keep;

		foreach (Building building in EntityManager.instance.GetBuildingsOfType(BuildingType.Keep))
		{
			BuildingKeep k = building as BuildingKeep;
			// Returns the first registered keep that is not destroyed.
			if (k != null && !k.status.isDestroyed)
				return k;
		}
		return null;
	}

	//- Lord

	void LordLogic()
	{
		if (lordSquad != null)
		{
			// The timer stays full while the lord lives, so after a death the respawn waits the
			// whole lordRespawnDelay.
			lordRespawnTimer = lordRespawnDelay;
			return;
		}

		lordRespawnTimer -= TimeManager.deltaTime;
		if (lordRespawnTimer <= 0)
		{
			lordRespawnTimer = lordRespawnDelay;
			SpawnLordSquad();
		}
	}

	public Squad SpawnLordSquad()
	{
		if (lordSquad != null)
			return lordSquad;

		Squad prefab = lordSquadPrefab != null ? lordSquadPrefab : Global.instance.characters.GetSquad("LORD");
		Transform spawn = lordSpawnPosition;
		// With no prefab or no keep to spawn at, nothing spawns, and LordLogic tries again after
		// another delay.
		if (prefab == null || spawn == null)
			return null;

		// Spawn point is snapped onto the navigation surface.
		lordSquad = Instantiate(prefab, CharacterAI.GetNavPos(spawn.position), spawn.rotation);
		lordSquad.team = Team.Defender;
		return lordSquad;
	}

	public void SpawnStartSquad()
	{
		Transform spawn = lordSpawnPosition;
		if (startSquad == null || spawn == null)
			return;

		// Random offset of up to 5 units, flattened to y = 0 before snapping to the navigation
		// surface.
		Vector3 pos = spawn.position + Random.insideUnitSphere * 5f;
		pos.y = 0;
		Squad squad = Instantiate(startSquad, CharacterAI.GetNavPos(pos), spawn.rotation);
		squad.team = Team.Defender;
	}

	//- Keep garrison

	public void AddSquadToKeepGarrison(Squad squadPrefab)
	{
		keepGarrison.Add(squadPrefab);
		RefreshKeepUI();
	}

	public void DeployFromKeepGarrison(Squad squadPrefab)
	{
		// Checks the keep field, not GetKeep, so deploying needs a keep that has already
		// registered.
		if (!keepGarrison.Contains(squadPrefab) || keep == null)
			return;

		EntityManager.instance.UpdateActivePlayerSquadCount();
		// Squads with ignoreSquadCount bypass the active-squad cap.
		if (EntityManager.instance.activePlayerSquadCount >= EntityManager.instance.maxActiveSquads && !squadPrefab.traits.ignoreSquadCount)
		{
			GUISquadCountPanel.Flash();
			SoundManager.Play2DSound("HeadsUpMessage");
			return;
		}

		// Removes one matching entry, so other copies of the same prefab stay garrisoned.
		keepGarrison.Remove(squadPrefab);

		Vector3 pos = CharacterAI.GetNavPos(keep.entrancePosition + Random.insideUnitSphere * 3);
		Squad squad = Instantiate(squadPrefab, pos, keep.transform.rotation);
		squad.team = Team.Defender;
		GUIMessageLog.Message(string.Format(LanguageManager.GetLocalization("MESSAGE_SQUAD_RECRUITED"), squad.LocalizedName), pos);
		Minimap.instance.Ping(pos);
		SoundManager.Play2DSound("SquadRecruit");

		RefreshKeepUI();
	}

	// Garrisoned squads are dismissed without a refund.
	public void DisbandFromKeepGarrison(Squad squadPrefab)
	{
		// Removes only the first matching prefab.
		keepGarrison.Remove(squadPrefab);
		RefreshKeepUI();
	}

	void RefreshKeepUI()
	{
		if (keep != null && ControlManager.instance.selectedBuilding == keep && GUIBuildingHud.instance.customUI != null)
			GUIBuildingHud.instance.customUI.RefreshUI();
	}

	//- Territory

	// Neutral zones are never territory, so camp land becomes buildable only once the camp falls.
	public void UpdateTerritory()
	{
		// Distinct makes tiles claimed by several buildings count once.
		territoryTiles = EntityManager.instance.allBuildings
			.Where(b => b != null && b.status.placed && !b.status.isDestroyed)
			.SelectMany(b => b.territoryTiles)
			.Where(t => t != null).Distinct().ToList();

		HashSet<WorldMapTile> inTerritory = new HashSet<WorldMapTile>(territoryTiles);
		foreach (WorldMapTile tile in WorldMapManager.instance.allTiles)
		{
			if (tile != null)
				tile.territory = inTerritory.Contains(tile) && !tile.neutralZone;
		}
	}

	public void UpdateNeutralZoneTiles()
	{
		neutralZoneTiles = EntityManager.instance.allNeutralCamps
			.Where(c => c != null)
			.SelectMany(c => c.zoneTiles)
			.Where(t => t != null).Distinct().ToList();

		HashSet<WorldMapTile> inZone = new HashSet<WorldMapTile>(neutralZoneTiles);
		foreach (WorldMapTile tile in WorldMapManager.instance.allTiles)
		{
			if (tile != null)
				tile.neutralZone = inZone.Contains(tile);
		}

		// Territory depends on the neutralZone flags just written, so it is rebuilt here.
		UpdateTerritory();
	}

	//- Town tick

	void UpdateTown()
	{
		// Map generation never calls UpdateNeutralZoneTiles, so camp changes are caught here.
		int camps = EntityManager.instance.allNeutralCamps.Count(c => c != null);
		// Neutral zones are recomputed only when the number of live camps changes.
		if (camps != campCount)
		{
			campCount = camps;
			UpdateNeutralZoneTiles();
		}

		int tax = 0;
		int buildingUpkeep = 0;
		foreach (Building building in EntityManager.instance.allBuildings)
		{
			// Unplaced, destroyed and disabled buildings neither cost upkeep nor pay tax.
			if (building == null || !building.status.placed || building.status.isDestroyed || building.status.isDisabled)
				continue;

			buildingUpkeep += building.stats.goldUpkeep;
			if (building.housingScript != null)
				tax += building.housingScript.incomeTotal;
		}

		// Garrisoned squads are prefabs, not in allSquads, so they cost nothing.
		int militaryUpkeep = 0;
		foreach (Squad squad in EntityManager.instance.allSquads)
		{
			// Invading squads are left out even when they are on the defender team.
			if (squad != null && squad.team == Team.Defender && !squad.isInvader)
				militaryUpkeep += squad.stats.goldUpkeep;
		}

		stats.goldTax = tax;
		stats.goldUpkeepBuilding = buildingUpkeep;
		stats.goldUpkeepMilitary = militaryUpkeep;
		stats.goldBaseIncome = baseGoldIncome;
		// For example, base 10, tax 25, building upkeep 8 and military upkeep 12 give an income of
		// 15.
		stats.goldIncome = baseGoldIncome + tax - buildingUpkeep - militaryUpkeep;
	}
}
