/*
 * Runs one group of characters as a unit: it spawns, reinforces, heals and disbands the troops,
 * picks a leader and keeps the group's transform on that leader. Each frame Update runs a fixed
 * chain of timed steps: status, reinforcement, leader, position, formation, targets, invader AI,
 * health totals, ranged volleys, navigation refresh and minimap marker. Most steps read state that
 * earlier steps wrote, such as availableTargets, leader and command. Invader squads also choose
 * buildings, towers and enemy ranged squads to attack by path searches over the world map tiles.
 * Health totals, veterancy, banner and marker are kept in step with the troop list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using MapNavKit;

public class Squad : MonoBehaviour
{
	public string squadID;
	/// <summary>
	/// Backing field for uniqueID; Init fills it when it is still null or empty.
	/// </summary>
	string _uniqueID;
	public string squadName;
	[TextArea(1, 10)]
	public string description;
	public SquadTier tier;
	public Sprite icon;
	public Sprite iconSmall;
	public Team team;
	/// <summary>
	/// Prefab for ordinary troops; GetMaxHealth also reads its max health as the per-troop base.
	/// </summary>
	public Character troopFab;
	public SquadStats stats;
	public SquadStatus status;
	bool prevIsInCombat = false;
	public SquadTraits traits;
	public SquadCommand command;
	public SquadReinforcementData reinforcementData;
	//
	// - TROOPS ----------------------------------------------------------------------------------
	//
	public Character captainFab;
	/// <summary>
	/// Living member the squad follows; PositionLogic copies its transform onto the squad each
	/// frame, so every distance measured from myTransform is measured from the leader.
	/// </summary>
	public Character leader;
	/// <summary>
	/// UpdateLeader reorders this list so the leader comes first; CleanTroops drops null or dead
	/// entries.
	/// </summary>
	public List<Character> troops = new List<Character>();
	float formationUpdateTimer = 0;
	const float formationUpdateDelay = 1;
	/// <summary>
	/// Rebuilt by UpdateFormation around the leader's transform, once per formationUpdateDelay
	/// second or when a troop spawns.
	/// </summary>
	public List<Vector3> formationPositions = new List<Vector3>();
	float squadUpdateTimer = 0;
	const float squadUpdateDelay = 0.25f;
	//
	// - Targetting ----------------------------------------------------------------------------------
	//
	const float targettingRange = 20;
	float targetUpdateTimer = 0;
	float targetUpdateDelay = 1;
	/// <summary>
	/// Enemies near the leader, rebuilt once per targetUpdateDelay; a non-empty list is what
	/// InCombatLogic reads as being in combat.
	/// </summary>
	public List<Character> availableTargets = new List<Character>();
	const float maxTargetPathDist = 40;
	//
	// - Invader ----------------------------------------------------------------------------------
	//
	public Building targetBuilding;
	const float buildingAttackRangePadding = 10f;
	public bool isInvader = false;
	public float invaderUpdateTimer = 0;
	/// <summary>
	/// Building picked along the path to invaderAttackGoal; invaderAttackTile holds the path tile
	/// walked just before it.
	/// </summary>
	public Building invaderAttackBuilding;
	public WorldMapTile invaderAttackTile;
	/// <summary>
	/// Overall destination building, drawn at random from the invasion manager once and then kept
	/// until it is gone.
	/// </summary>
	public Building invaderAttackGoal;
	bool firstInvaderUpdate = true;
	/// <summary>
	/// Countdown that holds the invader still before its first update.
	/// </summary>
	public float invaderAttackDelay;

	/// <summary>
	/// Tower picked by CheckInvaderAttackTower; once set it is not replaced and it overrides
	/// invaderAttackGoal in GetInvaderAttackBuilding.
	/// </summary>
	public Building targetTower;
	public bool hasPathToTargetTower = false;
	//
	// - Ranged ----------------------------------------------------------------------------------
	//
	public List<Character> availableRangedTargets = new List<Character>();
	/// <summary>
	/// Countdown between idle volleys; it only ticks while the squad is idle (see RangedLogic).
	/// </summary>
	public float rangedVolleyTimer;
	SquadRangedDistanceIndicator rangedDistanceIndicator;

	//
	// - Refresh Path ----------------------------------------------------------------------------------
	//
	float refreshNavigationTimer;
	//
	// - UI ----------------------------------------------------------------------------------
	//
	public GUISquadBanner banner;
	MinimapMarker minimapMarker;
	//
	// - Components ----------------------------------------------------------------------------------
	//
	public bool isLoaded = false;
	[HideInInspector]
	public Transform myTransform;

	public string uniqueID
	{
		get
		{
			return _uniqueID;
		}
		set
		{
			_uniqueID = value;
		}
	}

	public string LocalizedName
	{
		get
		{
			return LanguageManager.GetLocalization(squadName);
		}
	}

	/// <summary>
	/// Falls back to the full icon when no small icon is assigned.
	/// </summary>
	public Sprite smallIcon
	{
		get
		{
			if (iconSmall) return iconSmall;
			return icon;
		}
	}

	/// <summary>
	/// Counts ordinary troops only: with a captain prefab set, one entry is taken to be the
	/// captain, so 6 troops including a captain gives 5.
	/// </summary>
	public int troopCount
	{
		get
		{
			if (captainFab != null)
			{
				return troops.Count - 1;
			}
			else
			{
				return troops.Count;
			}
		}
	}

	/// <summary>
	/// Map node under the squad's current position, looked up anew on each read, so it can be null
	/// off the map.
	/// </summary>
	public WorldMapTile tile
	{
		get
		{
			return WorldMapManager.instance.mapNav.NodeAtWorldPosition<WorldMapTile>(myTransform.position);
		}
	}

	/// <summary>
	/// Invaders and squads flagged noVeterancy never gain ranks.
	/// </summary>
	public bool hasVeterancy
	{
		get
		{
			if (stats.noVeterancy || isInvader)
			{
				return false;
			}
			return true;
		}
	}

	LayerMask obstacleMask
	{
		get
		{
			return LayerMask.GetMask("Obstacle");
		}
	}

	float invaderUpdateDelay
	{
		get
		{
			return UnityEngine.Random.Range(1, 2);
		}
	}

	/// <summary>
	/// A new random interval from 60 to 120 seconds is drawn each time the refresh fires.
	/// </summary>
	float refreshNavigationDelay
	{
		get
		{
			return UnityEngine.Random.Range(60f, 120f);
		}
	}

	/// <summary>
	/// Caches the transform before Start or any other script's Start can read myTransform.
	/// </summary>
	void Awake()
	{
		myTransform = transform;
	}

	/// <summary>
	/// Registers the squad once in the global list, then builds troops and UI through Init; the
	/// veterancy check lets a loaded squad whose experience already meets the threshold rank up at
	/// once.
	/// </summary>
	void Start()
	{
		if (!EntityManager.instance.allSquads.Contains(this)) EntityManager.instance.allSquads.Add(this);

		Init();

		UpdateSquad();
		//
		// - Veterancy ----------------------------------------------------------------------------------
		//
		CheckVeterancyUpgrade();
		//
		// - Hero ----------------------------------------------------------------------------------
		//
		SpawnHeroElement();
	}

	/// <summary>
	/// Order matters: status uses last update's availableTargets, leader repair runs before
	/// PositionLogic moves the squad onto the leader, and formation and targets are then measured
	/// from that new position.
	/// </summary>
	void Update()
	{
		UpdateStatuses();

		ReinforcementLogic();

		LeaderLogic();

		PositionLogic();

		FormationLogic();

		AvaialableTargetsLogic();

		InvaderLogic();

		SquadUpdateLogic();

		RangedLogic();

		RefreshNavigationLogic();

		MinimapMarkerLogic();
	}

	/// <summary>
	/// Spawns troops only for new squads, gives a missing unique ID a random numeric suffix after
	/// squadID, then creates banner, marker and range indicator.
	/// </summary>
	void Init()
	{
		if (!isLoaded)
		{
			SpawnTroopRefresh();
		}
		
		if (uniqueID == null || uniqueID == string.Empty)
		{
			uniqueID = squadID + UnityEngine.Random.Range(float.MinValue, float.MaxValue);
		}
		
		UpdateSquad();

		SpawnBanner();

		SpawnMinimapMarker();
		//
		// - Ranged ----------------------------------------------------------------------------------
		//
		InitRanged();

		// Seeds the previous combat flag so the first InCombatLogic call does not treat the
		// starting state as a change.
		prevIsInCombat = status.isInCombat;
	}

	/// <summary>
	/// Adds a hero panel entry only for player-side hero leaders; squads with squadID "LORD",
	/// invaders and battle tester mode are skipped.
	/// </summary>
	void SpawnHeroElement()
	{
		if (GUIHeroStatusPanel.instance == null || isInvader || GameManager.instance.battleTesterMode) return;
		if (leader != null && leader.traits.isHero && squadID != "LORD")
		{
			GUIHeroStatusPanel.instance.SpawnElement(this);

			GameManager.instance.gameStats.heroRecruited = true;
		}
	}

	/// <summary>
	/// Refreshes health totals every 0.25 seconds; this timer uses Time.deltaTime, while the other
	/// timers here use TimeManager.deltaTime.
	/// </summary>
	void SquadUpdateLogic()
	{
		if (squadUpdateTimer > 0) squadUpdateTimer -= Time.deltaTime;
		if (squadUpdateTimer <= 0)
		{
			UpdateSquad();
			squadUpdateTimer = squadUpdateDelay;
		}
	}

	void UpdateSquad()
	{
		UpdateHealthStats();
	}

	void UpdateHealthStats()
	{
		CleanTroops();

		stats.maxHealth = GetMaxHealth();
		stats.health = GetCurrentHealth();
	}

	/// <summary>
	/// Maximum is sized by maxTroops, not by troops alive, so lost troops show up as lost health.
	/// Example: prefab health 45, attacker on Brutal gives ceil(67.5) = 68, times 10 troops = 680;
	/// on Easy ceil(36) = 36, times 10 = 360.
	/// </summary>
	public float GetMaxHealth()
	{
		if (troops.Count <= 0) return 0;

		if (stats.onlyCountLeaderHealth && leader != null)
		{
			return leader.stats.maxHealth;
		}

		float addMaxHealth = troopFab.stats.maxHealth;
		//
		// - Invasion Difficulty ----------------------------------------------------------------------------------
		//
		if (team == Team.Attacker)
		{
			if (InvasionManager.instance.difficulty == DifficultyLevel.Easy)
			{
				addMaxHealth = Mathf.CeilToInt(troopFab.stats.maxHealth * 0.8f);
			}
			else if (InvasionManager.instance.difficulty == DifficultyLevel.Brutal)
			{
				addMaxHealth = Mathf.CeilToInt(troopFab.stats.maxHealth * 1.5f);
			}
		}

		// maxTroops is clamped to at least 1, so a squad with a zero troop cap still reports one
		// troop's worth.
		return addMaxHealth * Mathf.Clamp(stats.maxTroops, 1, int.MaxValue);
	}

	/// <summary>
	/// Sums live non-captain troops so it matches GetMaxHealth, which is built from the ordinary
	/// troop prefab; a leader-only squad reports just the leader's health.
	/// </summary>
	public float GetCurrentHealth()
	{
		float health = 0.0f;

		if (stats.onlyCountLeaderHealth && leader != null)
		{
			return leader.stats.health;
		}

		foreach (Character character in troops)
		{
			if (character && !character.traits.isCaptain)
			{
				health += character.stats.health;
			}
		}

		return health;
	}

	void UpdateStatuses()
	{
		if (ControlManager.instance.selectedSquads.Contains(this))
		{
			status.isSelected = true;
		}
		else
		{
			status.isSelected = false;
		}

		InCombatLogic();
	}

	/// <summary>
	/// Acts on changes only: on leaving combat an invader picks a fresh attack building; on
	/// entering combat each troop runs its own attack check once.
	/// </summary>
	void InCombatLogic()
	{
		if (availableTargets.Count > 0)
		{
			status.isInCombat = true;
		}
		else
		{
			status.isInCombat = false;
		}

		if (prevIsInCombat != status.isInCombat)
		{
			if (isInvader && !status.isInCombat)
			{
				invaderAttackBuilding = GetInvaderAttackBuilding(out invaderAttackTile);
			}

			if (status.isInCombat)
			{
				foreach (Character character in troops)
				{
					if (character)
					{
						character.charAI.EnterCombatAttackCheck();
					}
				}
			}

			prevIsInCombat = status.isInCombat;
		}
	}

	//
	// - Troops ----------------------------------------------------------------------------------
	//
	public Character SpawnTroop(bool updateFormation = true, bool captain = false, bool position = true, Character charFab = null)
	{
		Character character = troopFab;

		if (captain)
		{
			character = captainFab;
		}

		if (charFab != null)
		{
			character = charFab;
		}

		if (character == null)
		{
			return null;
		}

		Character newTroop = Instantiate(character, myTransform.position, myTransform.rotation);

		// Assigned before the formation update so the new troop is counted in formationPositions.
		AssignTroop(newTroop);

		if (captain)
		{
			leader = newTroop;
		}

		newTroop.traits.isCaptain = captain;

		// GetFormationPosition reads formationPositions, so callers passing updateFormation false
		// need an up-to-date formation before relying on position.
		if (updateFormation) UpdateFormation();

		if (position)
		{
			Vector3 position2 = newTroop.charAI.GetFormationPosition();

			newTroop.myTransform.position = position2;
		}

		return newTroop;
	}

	/// <summary>
	/// Destroys current troops and spawns the captain plus maxTroops ordinary troops, then sets the
	/// leader, rebuilds the formation and snaps every troop onto its slot and the squad's facing.
	/// </summary>
	public void SpawnTroopRefresh()
	{
		ClearTroops();

		if (captainFab)
		{
			SpawnTroop(true, true);
		}

		for (int i = 0; i < stats.maxTroops; i++)
		{
			SpawnTroop();
		}

		UpdateLeader();
		UpdateFormation();

		foreach (Character troop in troops)
		{
			if (troop)
			{
				troop.transform.position = troop.charAI.GetFormationPosition();
				troop.transform.rotation = myTransform.rotation;
			}
		}
	}

	public void ClearTroops()
	{
		foreach (Character troop in troops)
		{
			if (troop)
			{
				Destroy(troop.gameObject);
			}
		}

		troops.Clear();
	}

	/// <summary>
	/// Spends queued reinforcements one at a time. Example: requiredProgress 5 and amount 2 gives
	/// one troop after 5 seconds out of combat and another 5 seconds later; progress freezes while
	/// in combat.
	/// </summary>
	void ReinforcementLogic()
	{
		if (!reinforcementData.canReinforce) return;
		// Keeps the queue within 0..maxTroops even if amount was set elsewhere.
		reinforcementData.amount = Mathf.Clamp(reinforcementData.amount, 0, stats.maxTroops);

		if (reinforcementData.amount > 0)
		{
			if (reinforcementData.progress < reinforcementData.requiredProgress)
			{
				if (!status.isInCombat) reinforcementData.progress += TimeManager.deltaTime;
			}
			else
			{
				// A queued reinforcement is used up even when the squad is already full and
				// nothing spawns.
				if (troopCount < stats.maxTroops)
				{
					SpawnTroop();
				}

				UpdateSquad();

				reinforcementData.amount--;
				reinforcementData.progress = 0;
			}
		}
		else
		{
			reinforcementData.progress = 0;
		}
	}

	/// <summary>
	/// Queues one reinforcement, capped by the missing troop count: maxTroops 10 with 7 troops
	/// allows 3. With applyCost it needs the cost in town resources and books it with the flag
	/// true; CancelReinforcement books the same cost with the flag false.
	/// </summary>
	public void QueueReinforcement(bool applyCost = true)
	{
		if (!reinforcementData.canReinforce) return;
		// Health refresh first runs CleanTroops, so dead troops are gone before the cap is
		// computed.
		UpdateSquad();

		if (reinforcementData.amount >= MaxReinforcements(true))
		{
			GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_MAX_REINFORCEMENTS"), true);
			return;
		}

		if (applyCost && !TownManager.instance.resources.HasResourceData(reinforcementData.cost))
		{
			return;
		}

		reinforcementData.amount++;

		if (applyCost)
		{
			TownManager.instance.resources.AddResourceData(reinforcementData.cost, true);
		}
	}

	public void CancelReinforcement(bool refund = true)
	{
		if (reinforcementData.amount <= 0) return;

		reinforcementData.amount--;

		if (refund)
		{
			TownManager.instance.resources.AddResourceData(reinforcementData.cost, false);
		}
	}

	/// <summary>
	/// Missing troop count; HealSquad passes false so it can fill slots even for squads that cannot
	/// reinforce.
	/// </summary>
	int MaxReinforcements(bool checkCanReinforce = true)
	{
		if (checkCanReinforce && !reinforcementData.canReinforce) return 0;
		if (stats.maxTroops <= 0) return 0;

		return (stats.maxTroops - troopCount);
	}

	/// <summary>
	/// Each command starts from command.Reset, so a new order clears any earlier move, attack,
	/// follow or cast.
	/// </summary>
	public void CommandMove(Vector3 position)
	{
		command.Reset();

		command.movePosition = position;
		if (leader)
		{
			leader.charAI.ResetMovementUpdateTimer();
			leader.charAI.RefreshNavAgent();
		}
	}

	/// <summary>
	/// Ranged squads on a normal attack keep position and shoot through attackTargetRanged with the
	/// leader's agent stopped; with altAttack they close in like melee through attackTarget.
	/// </summary>
	public void CommandAttack(Squad target, bool altAttack = false)
	{
		command.Reset();

		command.attackTarget = target;

		//ranged squad
		if (traits.isRanged)
		{
			//if alt attacking
			if (altAttack)
			{
				command.attackTarget = target;
			}
			else
			{
				command.attackTarget = null;
				command.attackTargetRanged = target;

				if (leader)
				{
					leader.charAI.StopNavAgent();
				}
			}
		}

		if (leader)
		{
			leader.charAI.ResetMovementUpdateTimer();
		}
	}

	public void CommandFollow(Squad target)
	{
		command.Reset();

		command.followTarget = target;
		if (leader)
		{
			leader.charAI.ResetMovementUpdateTimer();
		}
	}

	public void CommandCast(AbilityScript ability)
	{
		command.Reset();

		command.castAbility = ability;

		if (leader)
		{
			leader.charAI.ResetMovementUpdateTimer();
		}
	}

	public void CommandStop()
	{
		command.Reset();

		if (leader)
		{
			leader.charAI.StopNavAgent();
		}
	}

	/// <summary>
	/// Finds a new leader when the current one is gone or dead; if no troop qualifies the squad
	/// destroys itself with the destroyed message.
	/// </summary>
	void LeaderLogic()
	{
		if (!IsValidLeader(leader))
		{
			UpdateLeader();
		}

		if (!leader)
		{
			DestroySquad();
		}
	}

	/// <summary>
	/// Picks the living troop nearest the squad's position, which is the old leader's last
	/// position, so command of the squad moves to the troop closest to where the leader fell.
	/// </summary>
	public void UpdateLeader()
	{
		if (leader && IsValidLeader(leader))
		{
			return;
		}

		List<Character> prosLeaders = new List<Character>();

		for (int i = 0; i < troops.Count; i++)
		{
			Character checkCharacter = troops[i];

			//leader processing
			if (!prosLeaders.Contains(checkCharacter) && IsValidLeader(checkCharacter))
			{
				prosLeaders.Add(checkCharacter);
			}
		}

		//select leader closest to squad position
		prosLeaders = prosLeaders.OrderBy(obj => Vector3.Distance(myTransform.position, obj.myTransform.position)).ToList();
		if (prosLeaders.Count > 0)
		{
			leader = prosLeaders[0];
		}
		else
		{
			leader = null;
		}

		//order troop list by leader first (makes formation manager easier)
		if (leader)
		{
			// OrderBy is stable and false sorts before true, so the leader becomes index 0 and the
			// others keep their order.
			troops = troops.OrderBy(obj => obj != leader).ToList();
		}
	}

	bool IsValidLeader(Character character)
	{
		//check valid character
		if (!character)
		{
			return false;
		}

		//check alive
		if (!character.status.isAlive)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Stops the leader's combat avoidance once any enemy target is within 2 units.
	/// </summary>
	void LeaderAvoidCombatCheck()
	{
		if (leader == null || !leader.status.isAvoidingCombat) return;

		foreach (Character target in availableTargets)
		{
			if (target == null) continue;

			if (leader.DistanceFromCharacter(target) <= 2.0f) //quick check
			{
				//resume original path
				leader.ResetAvoidingCombat();
				break;
			}
		}
	}

	void AvaialableTargetsLogic()
	{
		if (targetUpdateTimer > 0) targetUpdateTimer -= TimeManager.deltaTime;
		if (targetUpdateTimer <= 0)
		{
			UpdateAvailableTargets();
			LeaderAvoidCombatCheck();
			targetUpdateTimer = targetUpdateDelay;
		}
	}

	/// <summary>
	/// Builds availableTargets from enemies in range of the leader: 20 units normally, 10 for
	/// ranged squads with no attack order, then keeps only targetable, alive, fighting enemies
	/// whose path from the leader exists and is at most 40.
	/// </summary>
	void UpdateAvailableTargets()
	{
		availableTargets.Clear();
		if (leader == null) return;

		float targetRange = targettingRange;
		if (traits.isRanged && command.attackTarget == null)
		{
			targetRange = buildingAttackRangePadding;
		}

		availableTargets = EntityManager.instance.GetEnemyCharactersInRange(leader, targetRange);
		availableTargets.RemoveAll(obj => !CharacterIsValidTarget(obj));

		List<Squad> invalidSquads = new List<Squad>();
		List<Character> invalidCharacters = new List<Character>();

		// Squad members are checked once per squad by the squad leader's path; other characters
		// are checked one by one.
		foreach (Character availableTarget in availableTargets)
		{
			if (availableTarget.squad)
			{
				invalidSquads.Add(availableTarget.squad);
			}
			else
			{
				//check distance (only for non-squad members)
				float dist = CharacterAI.GetPathDistance(leader.myTransform.position, availableTarget.myTransform.position);
				if (dist <= -1 || dist > maxTargetPathDist)
				{
					invalidCharacters.Add(availableTarget);
				}
			}
		}

		// After this line the list holds only squads that failed the path check, so their members
		// are dropped below.
		invalidSquads = invalidSquads.Distinct().ToList();
		invalidSquads.RemoveAll(obj => (SquadIsValidTarget(obj) == true));

		availableTargets.RemoveAll(obj => (obj == null || !obj.status.isAlive || obj.traits.noFight || !leader.IsEnemy(obj) || invalidCharacters.Contains(obj) || invalidSquads.Contains(obj.squad)));
		//
		// - Ranged ----------------------------------------------------------------------------------
		//
		UpdateRangedTargets();
	}

	/// <summary>
	/// Characters that cannot be targeted are skipped, except living siege units, which stay valid
	/// anyway.
	/// </summary>
	bool CharacterIsValidTarget(Character character)
	{
		if (character == null) return false;

		bool valid = true;
		//if can't be targeted, disregard
		if (!character.canBeTargeted)
		{
			valid = false;
		}

		//if siege, always valid
		if (character.traits.isSiege && character.status.isAlive)
		{
			valid = true;
		}

		return valid;
	}

	/// <summary>
	/// A path distance of -1 or less is treated as no path; a path longer than 40 also fails.
	/// </summary>
	bool SquadIsValidTarget(Squad squad)
	{
		if (squad == null || leader == null || squad.leader == null) return false;

		float dist = CharacterAI.GetPathDistance(leader.myTransform.position, squad.leader.myTransform.position);
		if (dist <= -1 || dist > maxTargetPathDist)
		{
			return false;
		}

		return true;
	}

	//
	public int AttackerCount()
	{
		int count = 0;

		foreach (Squad squad in EntityManager.instance.allSquads)
		{
			if (squad == null) continue;
			if (squad.command.attackTarget == this)
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Periodically refreshes the leader's nav agent, only for invaders or squads with a move
	/// order; a move position of Vector3.zero counts as no order.
	/// </summary>
	void RefreshNavigationLogic()
	{
		if (leader == null) return;
		if (!isInvader && command.movePosition == Vector3.zero) return;

		if (refreshNavigationTimer > 0)
		{
			refreshNavigationTimer -= TimeManager.deltaTime;
		}
		else
		{
			if (leader.charAI) leader.charAI.RefreshNavAgent();
			refreshNavigationTimer = refreshNavigationDelay;
		}
	}

	void FormationLogic()
	{
		if (formationUpdateTimer > 0) formationUpdateTimer -= TimeManager.deltaTime;
		if (formationUpdateTimer <= 0)
		{
			UpdateFormation();
			formationUpdateTimer = formationUpdateDelay;
		}
	}

	/// <summary>
	/// Spacing is the leader's radius plus 1. A siege leader spaces by the second troop's radius
	/// and starts the box leader radius + 1 out: radius 3 leader with radius 0.5 troops gives
	/// spacing 1.5 and start offset 4.
	/// </summary>
	public void UpdateFormation()
	{
		CleanTroops();

		if (leader == null || troops.Count <= 0) return;

		float startOffset = 0;
		float offset = leader.characterRadius;

		if (leader.traits.isSiege && troops.Count > 1)
		{
			if (troops[1] != null)
			{
				offset = troops[1].characterRadius;
			}

			startOffset = leader.characterRadius + 1;
		}

		formationPositions = Formations.GetFormationPositions(FormationType.Box, troops.Count, leader.myTransform, offset + 1, startOffset);
	}

	/// <summary>
	/// Same snap as the end of SpawnTroopRefresh, usable after teleports or loads.
	/// </summary>
	public void MoveAllToForamtion()
	{
		UpdateFormation();

		foreach (Character troop in troops)
		{
			if (troop)
			{
				troop.transform.position = troop.charAI.GetFormationPosition();
				troop.transform.rotation = myTransform.rotation;
			}
		}
	}

	void InitRanged()
	{
		if (!traits.isRanged) return;

		SpawnRangedDistanceIndicator();
	}

	/// <summary>
	/// Idle auto-volleys: only with no combat, no move order and no attack order; the delay is a
	/// random value in rangedVolleyDelay clamped to 1..999 seconds. The range indicator is updated
	/// in every state.
	/// </summary>
	void RangedLogic()
	{
		if (!traits.isRanged) return;
		//time and range checks only for non-command squads
		if (!status.isInCombat && command.movePosition == Vector3.zero && command.attackTarget == null)
		{
			if (rangedVolleyTimer > 0)
			{
				rangedVolleyTimer -= TimeManager.deltaTime;
			}
			else
			{
				if (availableRangedTargets.Count > 0)
				{
					RangedVolley();
					rangedVolleyTimer = Mathf.Clamp(UnityEngine.Random.Range(stats.rangedVolleyDelay.x, stats.rangedVolleyDelay.y), 1, 999f);
				}
			}
		}

		RangedDistanceIndicatorLogic();
	}

	/// <summary>
	/// Non-leader troops fire directly; the leader only gets an animator trigger, and only when it
	/// can attack.
	/// </summary>
	void RangedVolley()
	{
		foreach (Character troop in troops)
		{
			if (troop == leader) continue;

			troop.charAI.DoRangedAttack();
		}

		if (leader != null)
		{
			if (leader.canAttack && leader.animator != null)
			{
				leader.animator.SetTrigger("CommandRangedAttack");
			}
		}
	}

	/// <summary>
	/// Cleared on every target update and only refilled for a ranged squad out of combat with a
	/// positive range and a leader; targets need line of sight from the leader.
	/// </summary>
	void UpdateRangedTargets()
	{
		availableRangedTargets.Clear();
		if (!traits.isRanged) return;
		if (status.isInCombat) return;
		if (stats.rangedDistance <= 0) return;
		if (leader == null) return;

		availableRangedTargets = EntityManager.instance.GetEnemyCharactersInRange(leader, stats.rangedDistance);
		availableRangedTargets.RemoveAll(obj => (!obj.canBeTargeted || !leader.charAI.HasLineOfSightToPosition(obj.myTransform.position)));
	}

	void RangedDistanceIndicatorLogic()
	{
		if (rangedDistanceIndicator == null) return;

		bool active = false;

		if (status.isSelected || ControlManager.instance.hoverSquad == this)
		{
			active = true;
		}

		rangedDistanceIndicator.gameObject.SetActive(active);
	}

	/// <summary>
	/// Parented to the squad so it follows the leader; it starts hidden and
	/// RangedDistanceIndicatorLogic shows it while selected or hovered.
	/// </summary>
	void SpawnRangedDistanceIndicator()
	{
		if (rangedDistanceIndicator)
		{
			Destroy(rangedDistanceIndicator.gameObject);
		}

		if (ControlManager.instance.squadRangedDistanceIndicatorPrefab != null)
		{
			rangedDistanceIndicator = Instantiate(ControlManager.instance.squadRangedDistanceIndicatorPrefab, myTransform);
			rangedDistanceIndicator.transform.position = myTransform.position;
			rangedDistanceIndicator.transform.rotation = myTransform.rotation;

			rangedDistanceIndicator.SetDistance(stats.rangedDistance);
			rangedDistanceIndicator.gameObject.SetActive(false);
		}
	}

	//
	// - Veterancy ----------------------------------------------------------------------------------
	//
	public float VeterancyXPRequired(SquadVeterancyRank rank)
	{
		//hero
		float maxHit = stats.maxHealth;

		if (stats.useCustomVeterancyExperience)
		{
			maxHit = stats.customVeterancyExperience;
		}
		else if (leader != null && leader.traits.isHero)
		{
			maxHit = 2250;
		}

		if (rank == SquadVeterancyRank.Recruit)
		{
			return maxHit * 2;
		}
		else if (rank == SquadVeterancyRank.Regular)
		{
			return maxHit * 3;
		}
		else if (rank == SquadVeterancyRank.Veteran)
		{
			return maxHit * 4;
		}

		return 0;
	}

	public void AddVeterancyExperience(float experience)
	{
		// Elite is the top rank, so gains stop there; battle tester mode blocks gains but not the
		// check on Start.
		if (!hasVeterancy || stats.veterancyRank == SquadVeterancyRank.Elite || GameManager.instance.battleTesterMode) return;

		stats.veterancyExperience += experience;

		CheckVeterancyUpgrade();
	}

	/// <summary>
	/// Raises at most one rank per call and resets experience to 0, so experience beyond the
	/// threshold is not carried into the next rank.
	/// </summary>
	public void CheckVeterancyUpgrade()
	{
		if (!hasVeterancy || stats.veterancyRank == SquadVeterancyRank.Elite) return;

		if (stats.veterancyExperience >= VeterancyXPRequired(stats.veterancyRank))
		{
			stats.veterancyRank++;
			stats.veterancyExperience = 0;
		}
	}

	/// <summary>
	/// Bonus fraction per rank; Recruit and unknown ranks give 0.
	/// </summary>
	public static float GetVeterancyBonus(SquadVeterancyRank rank)
	{
		if (rank == SquadVeterancyRank.Regular)
		{
			return 0.01f;
		}
		else if (rank == SquadVeterancyRank.Veteran)
		{
			return 0.2f; //(20% damage boost)
		}
		else if (rank == SquadVeterancyRank.Elite)
		{
			return 0.3f; //(30% damage boost)
		}

		return 0;
	}

	/// <summary>
	/// Builds a localization key from a fixed prefix and the rank; an unlisted rank returns the
	/// bare prefix.
	/// </summary>
	public static string GetVeterancyName(SquadVeterancyRank rank, bool localize = false)
	{
		string rankText = "SQUAD_VETERANCY_RANK_NAME_";
		if (rank == SquadVeterancyRank.Recruit)
		{
			rankText += "RECRUIT";
		}
		else if (rank == SquadVeterancyRank.Regular)
		{
			rankText += "REGULAR";
		}
		else if (rank == SquadVeterancyRank.Veteran)
		{
			rankText += "VETERAN";
		}
		else if (rank == SquadVeterancyRank.Elite)
		{
			rankText += "ELITE";
		}

		if (localize)
		{
			return LanguageManager.GetLocalization(rankText);
		}

		return rankText;
	}

	public static string GetVeterancyDescription(SquadVeterancyRank rank, bool localize = false)
	{
		string rankText = "SQUAD_VETERANCY_RANK_DESC_";
		if (rank == SquadVeterancyRank.Recruit)
		{
			rankText += "RECRUIT";
		}
		else if (rank == SquadVeterancyRank.Regular)
		{
			rankText += "REGULAR";
		}
		else if (rank == SquadVeterancyRank.Veteran)
		{
			rankText += "VETERAN";
		}
		else if (rank == SquadVeterancyRank.Elite)
		{
			rankText += "ELITE";
		}

		if (localize)
		{
			return LanguageManager.GetLocalization(rankText);
		}

		return rankText;
	}

	public Sprite GetVeterancyIcon(bool banner = true)
	{
		return GlobalCharacters.instance.GetSquadVeterancyIcon(stats.veterancyRank, banner);
	}

	//
	// - Invader ----------------------------------------------------------------------------------
	//
	void InvaderLogic()
	{
		if (!isInvader) return;
		command.attackMove = true;

		//resting (only on first start)
		if (invaderAttackDelay > 0)
		{
			// firstInvaderUpdate only turns false after the delay has run out once, so damage cuts
			// the delay short only when it is set again later.
			if (!firstInvaderUpdate && stats.health < stats.maxHealth)
			{
				invaderAttackDelay = 0;
			}

			invaderAttackDelay -= TimeManager.deltaTime;
			return;
		}

		if (invaderUpdateTimer > 0)
		{
			invaderUpdateTimer -= TimeManager.deltaTime;
		}
		else
		{
			InvaderUpdate();

			invaderUpdateTimer = invaderUpdateDelay;
		}

		//set false after first update
		firstInvaderUpdate = false;
	}

	/// <summary>
	/// Re-plan order: maybe pick an enemy ranged squad, ensure a goal, maybe lock a tower, then
	/// pick the attack building along the path and finally a building to hit.
	/// </summary>
	void InvaderUpdate()
	{
		//~attack target
		InvaderCheckAttackTarget();

		if (invaderAttackGoal == null)
		{
			invaderAttackGoal = InvasionManager.GetRandomAttackBuilding();
		}

		//tower
		CheckInvaderAttackTower();
		hasPathToTargetTower = HasPathToTargetTower();

		if (!IsValidInvaderAttackBuilding(invaderAttackBuilding))
		{
			invaderAttackBuilding = null;
			invaderAttackTile = null;
		}

		//attack building
		if (!invaderAttackBuilding)
		{
			invaderAttackBuilding = GetInvaderAttackBuilding(out invaderAttackTile);
		}

		if (!invaderAttackBuilding)
		{
			invaderAttackTile = null;
		}

		//
		// (target building) ----------------------------------------------------------------------------------
		//
		if (!targetBuilding)
		{
			targetBuilding = InvaderGetTargetBuilding();
		}
	}

	/// <summary>
	/// Walks the tile path from the squad's tile toward the goal, or the locked tower, and returns
	/// the first reachable valid building that fits the case below, with attackTile set to the tile
	/// walked before it. Example: path A, wall B, goal C in the regular case returns the wall at B
	/// with attackTile A.
	/// </summary>
	Building GetInvaderAttackBuilding(out WorldMapTile attackTile)
	{
		WorldMapTile myTile = tile;
		attackTile = null;
		if (myTile == null || invaderAttackGoal == null || invaderAttackGoal.centerTile == null)
		{
			return null;
		}

		Building attackBuilding = invaderAttackGoal;
		if (targetTower != null)
		{
			attackBuilding = targetTower; //override targeting to a tower
		}

		List<WorldMapTile> path = WorldMapManager.instance.mapNav.Path<WorldMapTile>(myTile, attackBuilding.centerTile, InvaderAttackBuildingCallback);

		// Makes index 0 the squad's own tile so attackTile always starts there.
		if (!path.Contains(myTile))
		{
			path.Insert(0, myTile);
		}

		bool hasPathToTower = HasPathToBuilding(attackBuilding, false);

		if (path.Count > 0)
		{
			for (int i = 0; i < path.Count; i++)
			{
				WorldMapTile pathTile = path[i];
				if (!pathTile)
				{
					continue;
				}

				//
				// (first tile) ----------------------------------------------------------------------------------
				//
				if (i == 0)
				{
					attackTile = pathTile;
				}

				if (pathTile.building != null && IsValidInvaderAttackBuilding(pathTile.building))
				{
					if (!HasPathToBuilding(pathTile.building, false)) continue;

					// Skips a wall the squad stands on when the locked tower is reachable and the
					// wall is not the target itself.
					if (pathTile.building.isWall && myTile == pathTile && hasPathToTower && attackBuilding != pathTile.building)
					{
						continue;
					}
					//
					// (has tower + target) ----------------------------------------------------------------------------------
					//
					if (hasPathToTargetTower)
					{
						if (pathTile.building == attackBuilding)
						{
							return pathTile.building;
						}
					}
					//
					// (has wall target) ----------------------------------------------------------------------------------
					//
					else if (targetTower != null && attackBuilding == targetTower)
					{
						if (pathTile.building.isWall || pathTile.building.isTower)
						{
							return pathTile.building;
						}
					}
					//
					// (regular) ----------------------------------------------------------------------------------
					//
					else
					{
						return pathTile.building;
					}
				}

				attackTile = pathTile;
			}
		}

		return null;
	}

	/// <summary>
	/// Step value for the world path search: 0 for cliffs or water, 5 for gates, the 10 padding
	/// constant for other walls and 1 for open tiles.
	/// </summary>
	float InvaderAttackBuildingCallback(MapNavNode fromNode, MapNavNode toNode)
	{
		WorldMapTile tile = (WorldMapTile)toNode;
		if (tile.hasCliff || tile.isWater)
		{
			return 0;
		}

		if (tile.building != null && tile.building.isWall)
		{
			if (tile.building.typeReference == BuildingType.Gate)
			{
				return 5;
			}

			return buildingAttackRangePadding;
		}

		return 1;
	}

	/// <summary>
	/// Two sources of candidates: leaders with a building attack range use buildings in that range
	/// with line of sight, nearest first; others use buildings on their own and adjacent tiles that
	/// they can reach.
	/// </summary>
	Building InvaderGetTargetBuilding()
	{
		List<Building> buildings = new List<Building>();

		if (leader != null && leader.stats.buildingAttackRange > 0)
		{
			//tower
			if (targetTower != null)
			{
				if (VectorTools.FlatDistance(myTransform.position, targetTower.centerPosition) <= leader.stats.buildingAttackRange)
				{
					targetBuilding = targetTower;
				}
			}

			//attack 
			if (invaderAttackBuilding != null && VectorTools.FlatDistance(myTransform.position, invaderAttackBuilding.centerPosition) <= leader.stats.buildingAttackRange + buildingAttackRangePadding)
			{
				return invaderAttackBuilding;
			}

			buildings = GetBuildingsInRange(leader.stats.buildingAttackRange, true);
		}
		else
		{
			//get buildings around
			List<WorldMapTile> tiles = new List<WorldMapTile>();
			WorldMapTile myTile = tile;
			if (!myTile)
			{
				return null;
			}

			tiles.Add(myTile);
			tiles.AddRange(WorldMapManager.instance.GetTilesAroundSimple(myTile, 1, true));

			//convert to buildings and remove dupes
			foreach (WorldMapTile tileAround in tiles)
			{
				if (!tileAround) continue;

				if (tileAround.building != null && !buildings.Contains(tileAround.building) && HasPathToBuilding(tileAround.building))
				{
					buildings.Add(tileAround.building);
				}
			}
		}

		// While the planned attack building is a wall or tower, only walls and towers are
		// considered.
		if (invaderAttackBuilding != null)
		{
			if (invaderAttackBuilding.isWall || invaderAttackBuilding.isTower)
			{
				buildings.RemoveAll(obj => (!obj.isWall && !obj.isTower));
			}
		}

		//priotize certain building types
		foreach (Building building in buildings)
		{
			if (building == null) continue;

			//valid attack building, take priority
			if (building == invaderAttackBuilding)
			{
				return building;
			}

			//tower
			if (building.isTower)
			{
				return building;
			}

			//keep
			if (building == TownManager.instance.keep)
			{
				return building;
			}
		}

		//remove wall buildings and traps
		buildings.RemoveAll(obj => (obj.isWall || obj.isTrap));

		//hasn't targetted yet (prefer closest)
		if (leader != null && leader.stats.buildingAttackRange > 0 && buildings.Count > 0)
		{
			return buildings[0];
		}

		//random, if we dont have a target tower
		if (!hasPathToTargetTower && buildings.Count > 0)
		{
			if (RandomChance.ChanceCheck(buildingAttackRangePadding))
			{
				return buildings[UnityEngine.Random.Range(0, buildings.Count)];
			}
		}

		return null;
	}

	/// <summary>
	/// Buildings within range plus padding, minus traps and walls other than gates, optionally in
	/// sight, reachable from the leader's attack position, ordered by flat distance.
	/// </summary>
	List<Building> GetBuildingsInRange(float range, bool needLineOfSight = false)
	{
		List<Building> validBuildings = new List<Building>();

		//get all buildings
		validBuildings.AddRange(EntityManager.instance.allBuildings);

		//remove buildings out of range
		validBuildings.RemoveAll(obj => (obj == null || obj.isTrap || (VectorTools.FlatDistance(myTransform.position, obj.centerPosition) > (range + buildingAttackRangePadding))));
		//walls aren't attackable only the gate is
		validBuildings.RemoveAll(obj => (obj.isWall && (obj.typeReference != BuildingType.Gate)));

		//remove buildings out of line of sight
		if (needLineOfSight)
		{
			validBuildings.RemoveAll(obj => !HasLineOfSight(obj.centerPosition));
		}

		//remove unreachable
		if (leader != null)
		{
			validBuildings.RemoveAll(obj => CharacterAI.GetPathDistance(myTransform.position, leader.charAI.GetBuildingAttackPosition(obj)) == -1);
		}
		

		//order by distance
		validBuildings = validBuildings.OrderBy(obj => VectorTools.FlatDistance(myTransform.position, obj.centerPosition)).ToList();

		return validBuildings;
	}

	/// <summary>
	/// Casts from one unit above the squad's position against the Obstacle layer; any hit blocks
	/// sight.
	/// </summary>
	bool HasLineOfSight(Vector3 position)
	{
		//obstacle raycast
		if (Physics.Linecast(myTransform.position + new Vector3(0, 1, 0), position, obstacleMask))
		{
			return false;
		}

		return true;
	}

	bool IsValidInvaderAttackBuilding(Building building)
	{
		if (building == null)
		{
			return false;
		}

		if (building.status.isDestroyed || !building.status.placed || building.isTrap) //ignore traps
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Locks the first tower whose turret reach (range.y) covers the invader. Weight is the path
	/// length in tiles; towers with 0 or more than 15 tiles are dropped and the highest remaining
	/// weight is chosen.
	/// </summary>
	void CheckInvaderAttackTower()
	{
		if (targetTower != null)
		{
			return;
		}

		if (tile == null) return;

		List<Building> towers = EntityManager.instance.GetAllTowers();
		List<BuildingTower> availableTowers = new List<BuildingTower>();

		foreach (var tower in towers)
		{
			BuildingTower towerScript = tower.GetComponent<BuildingTower>();
			if (towerScript != null)
			{
				availableTowers.Add(towerScript);
			}
		}

		//only care about towers that can be attacked by this invader
		availableTowers.RemoveAll(obj => (obj == null || obj.centerTile == null || obj.turret == null || VectorTools.FlatDistance(myTransform.position, obj.transform.position) > obj.turret.range.y));

		foreach (BuildingTower tower in availableTowers)
		{
			tower.weight = WorldMapManager.instance.mapNav.Path<WorldMapTile>(tile, tower.centerTile, InvaderAttackBuildingCallback).Count;
		}

		availableTowers.RemoveAll(obj => (obj.weight <= 0 || obj.weight > 15));

		//check for towers with paths available
		if (availableTowers.Count > 0)
		{
			availableTowers = availableTowers.OrderByDescending(obj => obj.weight).ToList();

			targetTower = availableTowers[0];

			//update target attack building
			invaderAttackBuilding = GetInvaderAttackBuilding(out invaderAttackTile);

			//clear target
			targetBuilding = null;
		}
	}

	/// <summary>
	/// Walls and a building on the squad's own tile always count as reachable; others need a path
	/// to the entrance, snapped to the nav mesh when no entrance transform exists, and at most 150
	/// long when checkDistance is set.
	/// </summary>
	bool HasPathToBuilding(Building building, bool checkDistance = true)
	{
		if (building == null)
		{
			return false;
		}

		if (building.isWall)
		{
			return true;
		}

		if (tile.building == building)
		{
			return true;
		}

		Vector3 position = building.entrancePosition;
		if (building.entranceTrans == null)
		{
			position = CharacterAI.GetNavPos(building.entrancePosition);
		}

		float dist = CharacterAI.GetPathDistance(myTransform.position, position);
		if (checkDistance && dist > 150)
		{
			return false;
		}

		if (dist != -1)
		{
			return true;
		}

		return false;
	}

	bool HasPathToTargetTower()
	{
		if (targetTower == null)
		{
			return false;
		}

		float dist = CharacterAI.GetPathDistance(myTransform.position, targetTower.entrancePosition);
		if (dist != -1 && dist <= 150)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Unless ignoreRanged is set, may drop the current attack target (chance 8 or invalid) and
	/// then waits for the next update, or pick the nearest valid defender ranged squad with fewer
	/// attackers than the limit.
	/// </summary>
	void InvaderCheckAttackTarget()
	{
		if (traits.ignoreRanged) return;

		//if current target invalid, clear
		if (command.attackTarget != null)
		{
			if (RandomChance.ChanceCheck(8) || !IsValidInvaderAttackTarget(command.attackTarget))
			{
				command.attackTarget = null;
				return;
			}
		}

		float ranOdds = 8;

		//ranged only
		int squadAttackerCount = 1;
		// Focus-ranged squads roll with odds 35 instead of 8 and allow two attackers per target
		// instead of one.
		if (traits.focusRanged)
		{
			ranOdds = 35;
			squadAttackerCount = 2;
		}

		if (command.attackTarget == null && RandomChance.ChanceCheck(ranOdds))
		{
			List<Squad> validTargets = new List<Squad>();
			//get all defender ranged squads
			foreach (Squad squad in EntityManager.instance.allSquads)
			{
				if (squad == null) continue;

				if (squad.team == Team.Defender && squad.traits.isRanged)
				{
					if (squad.AttackerCount() < squadAttackerCount)
					{
						validTargets.Add(squad);
					}
				}
			}

			validTargets = validTargets.Distinct().ToList();

			validTargets.RemoveAll(obj => !IsValidInvaderAttackTarget(obj));

			if (validTargets.Count > 0)
			{
				validTargets = validTargets.OrderBy(obj => VectorTools.FlatDistance(myTransform.position, obj.myTransform.position)).ToList();
				command.attackTarget = validTargets[0];
			}
		}
	}

	/// <summary>
	/// Valid only within the target's own ranged distance on the flat and with a path of at most
	/// 150.
	/// </summary>
	bool IsValidInvaderAttackTarget(Squad squad)
	{
		if (squad == null)
		{
			return false;
		}

		//accuracy distance (is ignored in movement)
		if (VectorTools.FlatDistance(myTransform.position, squad.myTransform.position) > squad.stats.rangedDistance)
		{
			return false;
		}

		float dist = CharacterAI.GetPathDistance(myTransform.position, squad.myTransform.position);
		if (dist != -1 && dist <= 150)
		{
			return true;
		}

		return false;
	}

	//
	// - GUI ----------------------------------------------------------------------------------
	//
	public GUISquadBanner SpawnBanner()
	{
		DestroyBanner();

		if (GameGUI.instance.squadBannerPrefab == null || GameGUI.instance.squadBannerHolder == null)
		{
			return null;
		}

		banner = Instantiate(GameGUI.instance.squadBannerPrefab, GameGUI.instance.squadBannerHolder);
		banner.squad = this;
		banner.UpdateTransform();

		UpdateHealthStats();

		banner.Update();

		return banner;
	}

	public void FlashBanner()
	{
		if (banner && banner.flash)
		{
			banner.flash.Flash();
		}
	}

	public void DestroyBanner()
	{
		if (banner != null)
		{
			Destroy(banner.gameObject);
		}
	}

	/// <summary>
	/// Defenders are red; other squads are light blue, white while selected.
	/// </summary>
	void MinimapMarkerLogic()
	{
		if (minimapMarker)
		{
			minimapMarker.UpdatePosition();

			if (minimapMarker.image)
			{
				Color setColor = new Color(0, 0.5f, 1);

				if (team == Team.Defender)
				{
					setColor = Color.red;
				}
				else
				{
					if (status.isSelected)
					{
						setColor = Color.white;
					}
				}

				minimapMarker.image.color = setColor;
			}
		}
	}

	public MinimapMarker SpawnMinimapMarker()
	{
		if (Minimap.instance.squadMarkerPrefab == null || Minimap.instance.squadMarkerHolder == null)
		{
			return null;
		}

		if (minimapMarker != null)
		{
			DestroyMinimapMarker();
		}

		MinimapMarker markerFab = Minimap.instance.squadMarkerPrefab;
		if (markerFab == null)
		{
			return null;
		}

		minimapMarker = Instantiate(markerFab);

		// Passing false keeps the marker's local values relative to the holder rather than its
		// world position.
		minimapMarker.transform.SetParent(Minimap.instance.squadMarkerHolder, false);

		minimapMarker.followTrans = transform;
		minimapMarker.targetObject = gameObject;

		minimapMarker.UpdatePosition();
		MinimapMarkerLogic();

		return minimapMarker;
	}

	public void DestroyMinimapMarker()
	{
		if (minimapMarker)
		{
			Destroy(minimapMarker.gameObject);
		}
	}

	//
	// - Sound ----------------------------------------------------------------------------------
	//
	public void PlayConfirmationSound(ConfirmationSoundType cType)
	{
		if (leader == null) return;

		SoundManager.instance.PlayConfirmation(cType, leader);
	}

	//
	// - Troops ----------------------------------------------------------------------------------
	//
	public void AssignTroop(Character character)
	{
		if (!character) return;

		if (!troops.Contains(character))
		{
			troops.Add(character);
		}

		//remove from old squad
		if (character.squad && character.squad != this)
		{
			character.squad.RemoveTroop(character);
		}

		character.squad = this;
		character.team = team;
	}

	public void RemoveTroop(Character character)
	{
		if (!character) return;

		// Only clears the back reference when this squad owns it, so a troop already moved to
		// another squad keeps its new owner.
		if (character.squad == this)
		{
			character.squad = null;
		}

		troops.RemoveAll(obj => obj == character);
	}

	//remove null or dead troops
	void CleanTroops()
	{
		troops.RemoveAll(obj => (obj == null || !obj.status.isAlive));
	}

	/// <summary>
	/// With reinforce, fills every missing slot even if the squad cannot normally reinforce, then
	/// restores all troops, new ones included, to full health.
	/// </summary>
	public void HealSquad(bool reinforce = false)
	{
		if (reinforce)
		{
			//reinforce empty slots
			int maxReinforcements = MaxReinforcements(false);
			if (maxReinforcements > 0)
			{
				for (int i = 0; i < maxReinforcements; i++)
				{
					SpawnTroop(true);
				}
			}
		}

		foreach (Character troop in troops)
		{
			if (troop)
			{
				troop.stats.health = troop.stats.maxHealth;
			}
		}
	}

	void PositionLogic()
	{
		if (!leader) return;

		myTransform.position = leader.myTransform.position;
		myTransform.rotation = leader.myTransform.rotation;
	}

	/// <summary>
	/// Only sets health to zero; the leader is zeroed separately in case it is not in the troop
	/// list.
	/// </summary>
	public void KillSquad()
	{
		foreach (Character troop in troops)
		{
			if (troop)
			{
				troop.stats.health = 0;
			}
		}

		//just in-case
		if (leader)
		{
			leader.stats.health = 0;
		}
	}

	/// <summary>
	/// Destroys troops and the squad without the destroyed message; the NoList variant below also
	/// leaves the squad in the global list.
	/// </summary>
	public void DisbandSquad()
	{
		foreach (Character troop in troops)
		{
			if (troop)
			{
				Destroy(troop.gameObject);
			}
		}

		DestroySquad(false, true);
	}

	public void DisbandSquadNoList()
	{
		foreach (Character troop in troops)
		{
			if (troop)
			{
				Destroy(troop.gameObject);
			}
		}

		DestroySquad(false, false);
	}

	/// <summary>
	/// The destroyed message is green for any team other than Defender; the boss defeat message is
	/// only for invader bosses.
	/// </summary>
	public void DestroySquad(bool showMessage = true, bool removeFromList = true)
	{
		if (showMessage)
		{
			Color colorSet = Color.green;

			if (team == Team.Defender)
			{
				colorSet = Color.red;
			}

			GUIMessageLog.Message(LocalizedName + " " + LanguageManager.GetLocalization("DESTROYED"), myTransform.position, colorSet);

			//Boss Defeat (make sure this doesn't count teleporting back alive (as destroy only happens when there are no characters left))
			if (tier == SquadTier.Boss && isInvader)
			{
				GUIBossDefeatMessage.PlayMessage(this);
			}
		}

		if (removeFromList)
		{
			EntityManager.instance.allSquads.Remove(this);
		}

		//update squad tasks
		if (traits.isUnique && ControlManager.instance.selectedBuilding != null && ControlManager.instance.selectedBuilding.taskData.taskLogic)
		{
			ControlManager.instance.selectedBuilding.UpdateTasks();
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Banner and marker live under separate UI holders, so they are removed here whenever the
	/// squad object goes.
	/// </summary>
	private void OnDestroy()
	{
		DestroyBanner();
		DestroyMinimapMarker();
	}

	/// <summary>
	/// Looks up each non-empty ID in the global character data and drops lookups that return null.
	/// </summary>
	public static List<Squad> GenerateSquadListFromID(List<string> IDList)
	{
		List<Squad> newList = new List<Squad>();

		if (IDList == null) return newList;

		foreach (string ID in IDList)
		{
			if (ID != string.Empty)
			{
				newList.Add(Global.instance.characters.GetSquad(ID));
			}
		}

		newList.RemoveAll(obj => obj == null);

		return newList;
	}

	/// <summary>
	/// Skips null squads and empty IDs, so the result can be shorter than the input.
	/// </summary>
	public static List<string> GenerateIDListFromSquad(List<Squad> squadList)
	{
		List<string> newList = new List<string>();

		if (squadList == null) return newList;

		foreach (Squad squad in squadList)
		{
			if (squad != null)
			{
				newList.Add(squad.squadID);
			}
		}

		newList.RemoveAll(obj => obj == string.Empty);

		return newList;
	}
}
