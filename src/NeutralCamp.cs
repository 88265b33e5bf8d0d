/*
 * Runs one neutral camp on the world map. Init registers the camp with the entity manager, links
 * nearby map tiles to it, creates its banner and hover indicator, and rolls a resource reward
 * unless the camp was loaded. Each frame Update checks for razing, refreshes targets once per
 * second, spawns defenders while enemies are near, toggles the hover indicator and prunes dead
 * defenders. Once stats.defenderCount drops to zero or below, Raze pays out the reward, plays
 * rubble, effects, sounds and messages, then DestroyCamp unlinks everything and destroys the camp
 * object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class NeutralCamp : MonoBehaviour {
	public string ID;
	public string campName;
	public NeutralCampTier tier;
	public NeutralCampStats stats;

	public int maxDefenderCount;
	public Character defenderPrefab;
	public Transform entransPos;
	/// <summary>
	/// Tiles within radius 1 of the camp's tile; each one is given a back-reference to this camp,
	/// which DestroyCamp clears.
	/// </summary>
	public List<WorldMapTile> occupyingTiles = new List<WorldMapTile> ();
	public List<Character> defenders = new List<Character> ();
	public List<WorldMapTile> zoneTiles = new List<WorldMapTile> ();
	public List<Transform> spawnPositions = new List<Transform> ();
	/// <summary>
	/// Rebuilt by UpdateAvailalbeTargets; any entry here makes DeployLogic deploy.
	/// </summary>
	public List<Character> availableTargets = new List<Character> ();
	const float targetRange = 30f;
	/// <summary>
	/// Counts down by TimeManager.deltaTime and starts at zero, so the first Update refreshes
	/// targets immediately.
	/// </summary>
	float targetUpdateTimer;
	const float targetUpdateDelay = 1f;
	/// <summary>
	/// Recomputed every frame in DeployLogic, so any value set from outside lasts at most one
	/// frame.
	/// </summary>
	public bool deploy;

	public bool inactive;
	public bool noMapGeneration;
	public bool saveDefenderHealth;
	/// <summary>
	/// When true, Init skips GenerateReward so reward values already in stats are kept.
	/// </summary>
	public bool isLoaded;
	/// <summary>
	/// Makes Init run only once, whether it is called by Start or earlier by other code.
	/// </summary>
	bool Initialized;

	public GUINeutralCampBanner banner;
	GameObject hoverIndicator;
	public BuildingRubbleType rubbleType;
	const float rubbleDuration = 30f;

	public MysteriousCave mysteriousCave;

	public string localizedName{
		get{ 
			return LanguageManager.GetLocalization (campName);
		}
	}

	public bool isHovered{
		get{
			if(ControlManager.instance.hoverNeutralCamp == this){
				return true;
			}
			return false;
		}
	}

	public Transform myTransform;
	/// <summary>
	/// Caches the transform before Start, because Init and everything after it read myTransform.
	/// </summary>
	void Awake () {
		myTransform = this.transform;
	}

	void Start () {
		Init ();
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so after a raze the remaining steps still run
	/// this frame; with defenderCount at zero or below, DeployLogic spawns nothing.
	/// </summary>
	void Update () {
		RazeLogic ();
		TargetLogic ();
		DeployLogic ();
		HoverIndicatorLogic ();
		CleanDefenerList();
	}
	public void Init(){
		if(Initialized){
			return;
		}
		// The Contains check keeps a camp from being registered twice.
		if(!EntityManager.instance.allNeutralCamps.Contains(this)){
			EntityManager.instance.allNeutralCamps.Add (this);
		}
		UpdateOccupyingTiles ();
		UpdateZoneTiles ();
		SpawnBanner ();
		SpawnHoverIndicator ();
		if (!isLoaded) {
			GenerateReward ();
		}
		Initialized = true;
	}
	/// <summary>
	/// Spawns at most one defender per frame. For example, with stats.defenderCount 4 and one live
	/// defender, it takes three frames to fill up.
	/// </summary>
	void DeployLogic(){
		if(availableTargets.Count > 0 && !inactive){
			deploy = true;
		}else{
			deploy = false;
		}
		if(deploy && defenders.Count < stats.defenderCount){
			SpawnDefender ();
		}
	}

	/// <summary>
	/// The spawn anchor is a random entry of spawnPositions, else entransPos, else the camp itself.
	/// A random point within 3 units of it is flattened to y = 0 and snapped with GetNavPos.
	/// Returns null when no prefab is set.
	/// </summary>
	public Character SpawnDefender(){
		if(defenderPrefab == null){
			return null;
		}
		Vector3 pos = myTransform.position;
		Quaternion rot = myTransform.rotation;
		Transform spawnParent = myTransform;
		Transform spawnTransPos = entransPos;
		if(spawnPositions.Count > 0){
			spawnTransPos = spawnPositions [UnityEngine.Random.Range (0, spawnPositions.Count)];
		}
		if(spawnTransPos != null){
			spawnParent = spawnTransPos;
		}

		Vector3 randPos = spawnParent.position + UnityEngine.Random.insideUnitSphere * 3f;
		pos = CharacterAI.GetNavPos(new Vector3(randPos.x, 0, randPos.z));
		rot = spawnParent.rotation;
		Character o = GameObject.Instantiate(defenderPrefab, pos, rot);
		o.neutralCamp = this;
		// Defenders join Team.Attacker, the same team whose enemies UpdateAvailalbeTargets
		// collects.
		o.team = Team.Attacker;
		defenders.Add (o);
		return o;
	}

	void CleanDefenerList(){
		defenders.RemoveAll(delegate(Character obj) {
			return obj == null || !obj.status.isAlive;
		});
	}

	static Predicate<Character> ir;
	void TargetLogic(){
		if(targetUpdateTimer > 0f){ 
			targetUpdateTimer -= TimeManager.deltaTime;
		}else{
			UpdateAvailalbeTargets ();
			targetUpdateTimer = targetUpdateDelay;
		}
	}
	/// <summary>
	/// The list is cleared first, so while an invasion attack is in progress it stays empty and
	/// DeployLogic turns deploy off.
	/// </summary>
	public void UpdateAvailalbeTargets(){
		availableTargets.Clear ();
		if(InvasionManager.instance.attackInProgress)return;
		availableTargets = EntityManager.instance.GetEnemyCharacters (Team.Attacker);

		availableTargets.RemoveAll(delegate(Character obj) {
			return !obj.canBeTargeted || obj.DistanceFromPosition(myTransform.position, false) > targetRange;
		});
		// Distinct drops characters that appear more than once in the returned list.
		availableTargets = availableTargets.Distinct().ToList();

		//Filter out units we cannot reach from entrance query
		if(entransPos != null){
			// Squads are collected so each squad gets one path query instead of one per character.
			List<Squad> validSquads = new List<Squad> ();
			foreach(Character c in availableTargets){
				if(c == null)continue;
				validSquads.Add (c.squad);
			}
			validSquads = validSquads.Distinct ().ToList ();
			List<Squad> invalidSquads = new List<Squad> ();
			foreach(Squad s in validSquads){
				if(s == null)continue;
				float dist = CharacterAI.GetPathDistance (entransPos.position, s.myTransform.position);
				// A distance of -1 is taken as no path; anything over 150 counts as too far.
				// Either way, every member of that squad is dropped.
				if(dist == -1 || dist > 150f){
					invalidSquads.Add (s);
				}
			}
			availableTargets.RemoveAll(delegate(Character obj) {
				return invalidSquads.Contains(obj.squad);
			});
		}
	}


	#region Map Occupancy and Occupations
	public void UpdateOccupyingTiles(){
		// The true flag and the radius go straight to GetTilesAroundSimple; the list is replaced
		// rather than merged.
		occupyingTiles = WorldMapManager.instance.GetTilesAroundSimple(WorldMapManager.instance.GetTileAtPosition(myTransform.position), 1, true);
		foreach(WorldMapTile t in occupyingTiles){
			if(t == null)continue;
			t.neutralCamp = this;
		}
	}
	public void UpdateZoneTiles(){
		zoneTiles.Clear ();
		// Radius 8 around the camp's tile, which is wider than the occupied tiles.
		zoneTiles = WorldMapManager.instance.GetTilesAroundSimple(WorldMapManager.instance.GetTileAtPosition(myTransform.position), 8, true);
	}
	#endregion

	#region Reward Generation
	/// <summary>
	/// Rolls one of five default rewards, preferring resource types that no other registered camp
	/// holds. Because Init registers this camp first, the camp has to skip itself in the check.
	/// </summary>
	void GenerateReward(){
		List<RewardGenerationValue> defaultValue = new List<RewardGenerationValue> ();
		defaultValue.Add (RewardGenerationValue.CreateValue (ResourceType.Gold, 1000));
		defaultValue.Add (RewardGenerationValue.CreateValue (ResourceType.Food, 100));
		defaultValue.Add (RewardGenerationValue.CreateValue (ResourceType.Wood, 100));
		defaultValue.Add (RewardGenerationValue.CreateValue (ResourceType.Stone, 60));
		defaultValue.Add (RewardGenerationValue.CreateValue (ResourceType.Iron, 30));


		List<RewardGenerationValue> excludedValues = new List<RewardGenerationValue> ();
		excludedValues.AddRange (defaultValue);

		excludedValues.RemoveAll(delegate(RewardGenerationValue obj) {
			return EntityManager.instance.allNeutralCamps.Any(delegate(NeutralCamp nCamp) {
				return nCamp != null && nCamp != this && nCamp.stats.rewardType == obj.rewardType;
			});
		});
		// A default is always drawn first; it is used only when every type is already taken by
		// other camps.
		RewardGenerationValue val = defaultValue [UnityEngine.Random.Range (0, defaultValue.Count)];
		if (excludedValues.Count > 0) {
			val = excludedValues [UnityEngine.Random.Range (0, excludedValues.Count)];
		}
		// Tier scales the amount. For example, Stone 60 becomes 120 for Medium and 180 for Strong;
		// Weak stays at 60.
		if (tier == NeutralCampTier.Medium) {
			val.amount *= 2;
		} else if(tier == NeutralCampTier.Strong){
			val.amount *= 3;
		}
		// A linked cave overrides the roll with 5000 gold, whatever the tier.
		if(mysteriousCave != null){
			val.rewardType = ResourceType.Gold;
			val.amount = 5000;
		}
		stats.rewardType = val.rewardType;
		stats.rewardAmount = val.amount;
	}
	#endregion

	#region Rubble
	/// <summary>
	/// For each occupied tile, clears old rubble and scatters pieces with a random yaw and ±20%
	/// scale per axis. The pieces are grouped under a "Rubble" parent that DestroyDelay sinks and
	/// removes after rubbleDuration seconds.
	/// </summary>
	public void SpawnRubble(){
		if(occupyingTiles.Count <= 0 || rubbleType == BuildingRubbleType.None)return;
		foreach(WorldMapTile tile in occupyingTiles){
			if(tile == null)continue;
			tile.ClearRubble();
			List<GameObject> tempRubbleList = new List<GameObject>();
			// The integer overload excludes the upper bound, so each tile gets 8 or 9 pieces.
			int rubbleQuantity = UnityEngine.Random.Range(8, 10);
			for (int i = 0; i < rubbleQuantity; i++) {
				GameObject rubblePrefab = Global.instance.buildings.GetRubble(this.rubbleType);
				if(rubblePrefab){
					GameObject rubbleInstance = Instantiate(rubblePrefab) as GameObject;
					Vector3 pos = tile.GetRandomPositionInTile();
					rubbleInstance.transform.position = pos;
					rubbleInstance.transform.Rotate(new Vector3(0, 1, 0), UnityEngine.Random.Range(0, 360));
					Vector3 initialScale = rubbleInstance.transform.localScale;
					rubbleInstance.transform.localScale = new Vector3(initialScale.x * UnityEngine.Random.Range(0.8f, 1.2f), initialScale.y * UnityEngine.Random.Range(0.8f, 1.2f), initialScale.z * UnityEngine.Random.Range(0.8f, 1.2f));
					tempRubbleList.Add(rubbleInstance);
				}
			}
			if(tempRubbleList.Count > 0){
				GameObject parentObj = new GameObject("Rubble");
				parentObj.transform.position = tile.position;
				DestroyDelay rubbleDD = parentObj.AddComponent<DestroyDelay>();
				rubbleDD.delay = rubbleDuration;
				rubbleDD.sink = true;
				tile.rubbleModel = parentObj;
				foreach(GameObject rubbleInstance in tempRubbleList){
					if(rubbleInstance){
						// worldPositionStays is true, so pieces keep the positions picked in the
						// tile.
						rubbleInstance.transform.SetParent(parentObj.transform, true);
					}
				}
			}
		}
	}
	#endregion

	#region Raze
	public void RazeEffect(){
		if(occupyingTiles.Count <= 0 || Global.instance.effects.destroyBuildingEffect == null)return;
		foreach(WorldMapTile tile in occupyingTiles){
			if(tile == null)continue;
			// One destruction effect is spawned per occupied tile.
			Instantiate(Global.instance.effects.destroyBuildingEffect, tile.position, Quaternion.identity);
		}
	}
	void RazeLogic(){
		if(stats.defenderCount <= 0){
			Raze ();
		}
	}
	/// <summary>
	/// The reward is added before DestroyCamp runs. The 3D destroy sound plays only within 200
	/// units of the camera, while the loot sound always plays.
	/// </summary>
	public void Raze(){
		TownManager.instance.resources.AddResource (stats.rewardType, stats.rewardAmount);
		SpawnRubble ();
		RazeEffect ();
		if(Vector3.Distance(myTransform.position, CameraControl.instance.myTransform.position) <= 200f){
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("BuildingDestroy", myTransform.position);
		}
		SoundManager.Play2DSound ("NeutralCampLoot");
		// Format arguments are, in order: amount, localized resource name, camp name and
		// Color.blue.
		string messageLog = string.Format(LanguageManager.GetLocalization("NEUTRAL_CAMP_DESTROY_MESSAGE"), stats.rewardAmount.ToString(), LanguageManager.GetLocalization(ResourceData.GetResourceName(stats.rewardType)), this.localizedName, Color.blue);
		GUIMessageLog.Message (messageLog, myTransform.position);
		Minimap.instance.Ping (myTransform.position);
		GUIResourceDepositIndicator.SpawnIndicator (stats.rewardType, stats.rewardAmount, null, myTransform.position);
		if(mysteriousCave){
			mysteriousCave.OnRaze();
		}
		DestroyCamp (true);
	}

	/// <summary>
	/// Only live defenders are destroyed. Tile links and the registry entry are removed; the
	/// neutral zone is recomputed only when updateZone is true, as it is from Raze.
	/// </summary>
	public void DestroyCamp(bool updateZone = false){
		CleanDefenerList ();
		foreach(Character c in defenders){
			if(c == null || !c.status.isAlive)continue;
			Destroy (c.gameObject);
		}
		defenders.Clear ();
		foreach(WorldMapTile t in occupyingTiles){
			if(t == null)continue;
			t.neutralCamp = null;
		}
		EntityManager.instance.allNeutralCamps.Remove (this);
		if(updateZone){
			TownManager.instance.UpdateNeutralZoneTiles ();
		}
		if(banner){
			Destroy (banner.gameObject);
		}
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Calling it again replaces the previous banner. If the GUI prefab or holder is missing, the
	/// camp is left without a banner. The banner's Update runs once right after it is linked.
	/// </summary>
	void SpawnBanner(){
		if(banner != null){
			Destroy (banner.gameObject);
		}
		if(GameGUI.instance.neutralCampBannerPrefab == null || GameGUI.instance.neutralCampBannerHolder == null){
			return;
		}
		banner = Instantiate (GameGUI.instance.neutralCampBannerPrefab, GameGUI.instance.neutralCampBannerHolder) as GUINeutralCampBanner;
		banner.neutralCamp = this;
		banner.Update ();
	}
	#endregion

	void SpawnHoverIndicator(){
		if(hoverIndicator != null){
			Destroy (hoverIndicator);
		}
		if(Global.instance.buildings.neutralCampHoverIndicatorPrefab == null){
			return;
		}
		// The indicator is parented to the camp, so it goes away with the camp object.
		hoverIndicator = Instantiate (Global.instance.buildings.neutralCampHoverIndicatorPrefab, myTransform) as GameObject;
		hoverIndicator.transform.position = myTransform.position;
		hoverIndicator.transform.rotation = myTransform.rotation;
	}

	void HoverIndicatorLogic(){
		if(hoverIndicator == null)return;
		hoverIndicator.SetActive (isHovered);
	}



	/// <summary>
	/// Builds a localization key such as NEUTRAL_CAMP_TIER_MEDIUM. Any other tier leaves the bare
	/// prefix.
	/// </summary>
	public static string GetTierName(NeutralCampTier tier, bool localize = true){
		string returnVal = "NEUTRAL_CAMP_TIER_";
		if(tier == NeutralCampTier.Weak){
			returnVal += "WEAK";
		}else if(tier == NeutralCampTier.Medium){
			returnVal += "MEDIUM";
		}else if(tier == NeutralCampTier.Strong){
			returnVal += "STRONG";
		}
		if(localize){
			return LanguageManager.GetLocalization(returnVal);
		}
		return returnVal;
	}
	/// <summary>
	/// Any tier other than the three listed maps to white.
	/// </summary>
	public static Color GetTierColor(NeutralCampTier tier){
		if(tier == NeutralCampTier.Weak){
			return Color.green;
		}else if(tier == NeutralCampTier.Medium){
			return Color.yellow;
		}else if(tier == NeutralCampTier.Strong){
			return Color.red;
		}
		return Color.white;
	}

	/// <summary>
	/// A mutable pair, so GenerateReward can scale the amount of the picked entry in place; the
	/// lists are rebuilt on every call.
	/// </summary>
	class RewardGenerationValue{
		public ResourceType rewardType;
		public int amount;
		public static RewardGenerationValue CreateValue(ResourceType rType, int amount){
			return new RewardGenerationValue () {
				rewardType = rType,
				amount = amount
			};
		}
	}
}
