using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// The world registry. Entities register themselves and are rarely removed, so destroyed (null)
// entries are purged every frame and in the getters.
public class EntityManager : MonoBehaviour
{
	public static EntityManager instance;
	public static int trapCount;

	public Character player; // the lord the human controls, set by TownManager

	public List<Character> allCharacters = new List<Character>();
	public List<Building> allBuildings = new List<Building>();
	public List<Squad> allSquads = new List<Squad>();
	public List<NeutralCamp> allNeutralCamps = new List<NeutralCamp>();
	public List<ResourceDeposit> allResourceDeposits = new List<ResourceDeposit>();
	public List<MapEntrance> mapEntrances = new List<MapEntrance>();
	public List<GameObject> worldObjects = new List<GameObject>();

	public int maxActiveSquads = 15;
	public int activePlayerSquadCount;

	public List<WorldMapTile> roadTiles
	{
		get { return WorldMapManager.instance.allTiles.FindAll(t => t != null && t.hasRoad); }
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
			Destroy(this);
		}
	}

	void Update()
	{
		PurgeNulls();
		UpdateActivePlayerSquadCount();
	}

	void PurgeNulls()
	{
		allCharacters.RemoveAll(obj => obj == null);
		allBuildings.RemoveAll(obj => obj == null);
		allSquads.RemoveAll(obj => obj == null);
		allNeutralCamps.RemoveAll(obj => obj == null);
		allResourceDeposits.RemoveAll(obj => obj == null);
		mapEntrances.RemoveAll(obj => obj == null);
		worldObjects.RemoveAll(obj => obj == null);
	}

	//- Lookups (each returns a new list the caller may change)

	public List<Character> GetEnemyCharactersInRange(Character from, float range)
	{
		// canBeTargeted is not filtered: squads decide about siege units themselves.
		return allCharacters.FindAll(c => c != null && c.status.isAlive && from.IsEnemy(c) && from.DistanceFromCharacter(c) <= range);
	}

	public List<Character> GetEnemyCharacters(Team team)
	{
		return allCharacters.FindAll(c => c != null && c.status.isAlive && Character.IsEnemyTeam(team, c.team));
	}

	public List<Character> GetCharactersOnTeam(Team team)
	{
		return allCharacters.FindAll(c => c != null && c.team == team);
	}

	public List<Building> GetBuildingsOfType(BuildingType buildingType)
	{
		return allBuildings.FindAll(b => b != null && b.typeReference == buildingType);
	}

	public List<Building> GetAllTowers()
	{
		return allBuildings.FindAll(b => b != null && b.status.placed && !b.status.isDestroyed && b.isTower);
	}

	public Building GetBuildingByID(string id)
	{
		if (string.IsNullOrEmpty(id))
			return null;

		return allBuildings.Find(b => b != null && b.ID == id);
	}

	// Also finds squads loaded this frame, before their Start runs.
	public Squad GetSquadByID(string id)
	{
		if (string.IsNullOrEmpty(id))
			return null;

		return allSquads.Find(s => s != null && s.uniqueID == id);
	}

	public Squad[] GetInvasionSquads(bool invadersOnly, bool includeEmpty)
	{
		return allSquads.Where(s => s != null && s.team == Team.Attacker && (!invadersOnly || s.isInvader)
			&& (includeEmpty || s.leader != null)).ToArray();
	}

	// The lord and squads that ignore the cap do not count against maxActiveSquads.
	public void UpdateActivePlayerSquadCount()
	{
		Squad lordSquad = TownManager.instance ? TownManager.instance.lordSquad : null;
		activePlayerSquadCount = allSquads.Count(s => s != null && s.team == Team.Defender && !s.isInvader
			&& !s.traits.ignoreSquadCount && s != lordSquad);
	}

	// Destroyed traps still count until removed, so isDestroyed is checked too.
	public static void UpdateTrapCount()
	{
		trapCount = instance.allBuildings.Count(b => b != null && b.isTrap && b.status.placed && !b.status.isDestroyed);
	}

	//- Clearing

	public void ClearAllSquads()
	{
		foreach (Squad squad in allSquads)
		{
			if (squad != null)
				squad.DisbandSquadNoList();
		}
		allSquads.Clear();
	}

	public void ClearCharacters()
	{
		foreach (Character character in allCharacters)
		{
			if (character != null)
				Destroy(character.gameObject);
		}
		allCharacters.Clear();
	}

	public void ClearWorldObjects()
	{
		foreach (GameObject obj in worldObjects)
		{
			if (obj != null)
				Destroy(obj);
		}
		worldObjects.Clear();
	}

	// maxActiveSquads is a town setting and survives the clear.
	public void ClearEntities()
	{
		ClearAllSquads();
		ClearCharacters();
		ClearWorldObjects();

		foreach (NeutralCamp camp in allNeutralCamps)
		{
			if (camp != null)
				Destroy(camp.gameObject);
		}
		allNeutralCamps.Clear();

		foreach (Building building in allBuildings)
		{
			if (building != null)
				Destroy(building.gameObject);
		}
		allBuildings.Clear();

		foreach (ResourceDeposit deposit in allResourceDeposits)
		{
			if (deposit != null)
				Destroy(deposit.gameObject);
		}
		allResourceDeposits.Clear();

		mapEntrances.Clear();
		player = null;
		activePlayerSquadCount = 0;
		trapCount = 0;
	}
}
