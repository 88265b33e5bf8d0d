/*
 * Base component for a villager's job, meant to be extended through its virtual methods. Each
 * frame it can report changes of the character's map tile and refreshes the navigation agent on a
 * random timer. DecideActionLogic runs a second timer and calls DecideAction on jobScript, but
 * only while the home exists, is not disabled and no invasion is in progress. AssignJob clones
 * this object onto a character. GetData and ApplyData save and restore progress, timer and
 * buildings, with buildings stored by ID.
 */
using UnityEngine;

public class VillagerJob : MonoBehaviour 
{
	public Character character;
	public Villager villager;

	public bool detectTileChange = false;
	WorldMapTile prevTile;
	public float jobProgress = 0;

	public float decideActionTimer = 0;
	/// <summary>
	/// Unity's integer Random.Range excludes its maximum, so this yields 3 or 4.
	/// </summary>
	public float decideActionDelay { get { return Random.Range(3, 5); } }

	public Building deliveryBuilding;
	public Building pickUpBuilding;

	public ResourceData deliveryResources;
	public ResourceData deliveryResourcesUpgraded;

	public VillagerJob jobScript;

	[SerializeField]
	float refreshNavTimer = 0;

	float refreshNavDelay { get { return Random.Range(30f, 60f); } }

	public virtual void Awake()
	{
		// GetComponent returns the first VillagerJob on the object, which is this one unless
		// several are attached; DecideAction and TileChanged are routed through it.
		jobScript = gameObject.GetComponent<VillagerJob>();

		if (villager == null)
		{
			villager = gameObject.GetComponent<Villager>();
		}

		if (character == null)
		{
			character = gameObject.GetComponent<Character>();
		}
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		if (detectTileChange) 
		{
			DetectTileChange();	
		}

		RefreshNavAgentLogic();
	}

	/// <summary>
	/// Destroys the character's previous job object and instantiates a copy of this one as a child
	/// of the character. It returns null when there is no character or villager.
	/// </summary>
	public virtual VillagerJob AssignJob(Character character, bool clone = true)
	{
		if (character == null || character.villager == null)
		{
			return null;
		}

		if (character.villager.job != null)
		{
			Destroy(character.villager.job.gameObject);
		}

		VillagerJob clonedJob = (VillagerJob)GameObject.Instantiate(this, character.transform);

		character.villager.job = clonedJob;
		clonedJob.character = character;
		clonedJob.villager = character.villager;
		
		clonedJob.transform.position = character.myTransform.position;
		return clonedJob;
	}

	public void NullHomeCheck()
	{
		if (character.home == null) 
		{
			Destroy(gameObject);
		}
	}

	public virtual void DecideActionLogic()
	{
		if (InvasionManager.instance.attackInProgress)
		{
			// Deactivating the object stops Update until it is re-enabled elsewhere. The timer is
			// reset so no action fires right after the attack.
			gameObject.SetActive(false);
			decideActionTimer = decideActionDelay;
			return;
		}

		if (!CanWork())
		{
			return;
		}

		// The timer can overshoot below zero. For example, 0.02 minus a 0.05 step gives -0.03, and
		// the action fires on the next call.
		if (decideActionTimer > 0)
		{
			decideActionTimer -= TimeManager.deltaTime;
		}
		else
		{
			jobScript.DecideAction();
			decideActionTimer = decideActionDelay;	
		}
	}

	public virtual void DecideAction() { }

	public bool CanWork()
	{
		if (character.home == null || character.home.status.isDisabled || InvasionManager.instance.attackInProgress)
		{
			return false;
		}

		return true;
	}

	public void DeliverResources(Building building = null)
	{	
		ResourceData deliveryResources = this.deliveryResources;
		// An upgraded home delivers the upgraded resource set instead of the base one.
		if (character.home != null && character.home.upgradeData.isUpgraded)
		{
			deliveryResources = this.deliveryResourcesUpgraded;
		}
			
		TownManager.instance.resources.AddResourceData(deliveryResources, false);

		foreach (ResourceType rType in System.Enum.GetValues(typeof(ResourceType)))
		{
			int amount = deliveryResources.GetResourceAmount(rType);

			if (amount > 0)
			{
				GUIResourceDepositIndicator.SpawnIndicator(rType, amount);

				// A second indicator is shown at the target building unless that building is the
				// keep or none was given.
				if (building != null && building != TownManager.instance.keep)
				{
					GUIResourceDepositIndicator.SpawnIndicator(rType, amount, building);
				}
			}
		}
	}

	public bool MoveToIdlePosition()
	{
		if (character == null || character.home == null)
		{
			return false;
		}

		Building home = character.home;

		float homeDist = 0;

		// With no idle position, homeDist stays 0. The method then reports arrival without
		// turning.
		if (home.idlePosition != null)
		{
			homeDist = character.DistanceFromPosition(home.idlePosition.position);
		}

		if (homeDist > 0.5f)
		{
			character.charAI.MoveToPosition(home.idlePosition.position);
		}
		else
		{
			if (home.idlePosition != null)
			{
				character.charMove.TurnTowardsRotation(home.idlePosition.rotation, character.stats.turnSpeed);
			}
			return true;
		}

		return false;
	}

	public WorldMapTile DetectTileChange()
	{
        if (character == null)
        {
            return null;
        }

        WorldMapTile newNull = null;
		WorldMapTile tile = character.tile;

		// The first call after prevTile is unset reports the current tile as a change.
		if (prevTile != tile)
		{
			if (jobScript)
			{
				jobScript.TileChanged(tile);
			}
			else
			{
				TileChanged(tile);
			}

			newNull = tile;
			prevTile = tile;
		}

		// Returns the new tile only on the call where it changed, otherwise null. A change to a
		// null tile also returns null.
		return newNull;
	}

	public virtual void TileChanged(WorldMapTile tile)
	{
	}

	void RefreshNavAgentLogic() 
	{
		// The timer starts at 0, so the first Update refreshes the agent at once. After that it
		// refreshes every 30 to 60 seconds.
		if (refreshNavTimer > 0)
		{
			refreshNavTimer -= TimeManager.deltaTime;
		}
		else
		{
			RefreshNavAgent();	
			refreshNavTimer = refreshNavDelay;
		}
	}

	public void RefreshNavAgent()
	{
		if (character && character.charAI)
		{
			character.charAI.RefreshNavAgent();
		}
	}

	public void ResidentDisableLogic()
	{
		if (OptionsManager.instance.gameplayOptions.disableResidents && !GameManager.instance.gameStopped)
		{
			Destroy(this.gameObject);
		}
	}

	public virtual void OnDestroy()
    {
    }

	/// <summary>
	/// Only progress, timer and building IDs are filled here. Building IDs stay unset when there is
	/// no building.
	/// </summary>
	public virtual VillagerJobData GetData()
	{
		VillagerJobData data = new VillagerJobData();
		data.jobProgress = jobProgress;
		data.decideActionTimer = decideActionTimer;

		if (deliveryBuilding != null)
		{
			data.deliveryBuilding = deliveryBuilding.ID;
		}

		if (pickUpBuilding != null)
		{
			data.pickUpBuilding = pickUpBuilding.ID;
		}

		return data;
	}

	public virtual void ApplyData(VillagerJobData data)
	{
		if (data == null) { return; }

		jobProgress = data.jobProgress;
		decideActionTimer = data.decideActionTimer;

		// Every building is scanned for matching IDs. A field with no match keeps its current
		// value.
		foreach (Building building in EntityManager.instance.allBuildings)
		{
			if (building == null)
			{
				continue;
			}

			if (data.deliveryBuilding != string.Empty && building.ID == data.deliveryBuilding)
			{
				deliveryBuilding = building;
			}

			if (data.pickUpBuilding != string.Empty && building.ID == data.pickUpBuilding)
			{
				pickUpBuilding = building;
			}
		}
	}
}

[System.Serializable]
public class VillagerJobData
{
	public int jobState;
	public float jobProgress;
	public float decideActionTimer;
	public string deliveryBuilding;
	public string pickUpBuilding;
	public bool miscBool;
	public TileCoord targetWorkTile = new TileCoord();
}
