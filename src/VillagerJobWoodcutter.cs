using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class VillagerJobWoodcutter : VillagerJob
{
	#region Vars
	public ResourceDeposit targetTree;
	public BuildingWoodcutterHut lumberCamp;
	public WorldMapTile targetPlantTile;

	// Use this to set up speed multipliers for anything
	private float plantSpeed = 10f;
	private int maxSapplings = 10;
	private float cutTreeSpeed = 10f;
	private float sawLogSpeed = 10f;

	public GameObject woodLoadModel;
	public GameObject sapplingModel;
	public GameObject axeModel;
	public GameObject sawModel;
	public GameObject shovelModel;
	public GameObject deliverModel;

	private bool animCutTree;
	private bool animPlantTree;
	private bool animSawLog;

	public Transform workSoundPos;

	[SerializeField]private WoodcutterJobState jobState;
	private const float maxTileDistance = 100f;
	#endregion

	#if (UNITY_EDITOR)
	#pragma warning disable 0162
	#endif

	#region Main Methods
	public override void Update ()
	{
		base.Update ();

		NullHomeCheck ();
		AnimatorLogic ();
		ModelLogic ();
		DisableLogic ();

		if (!character.status.isInCombat && character.status.isAlive) {
			JobLogic ();
		}
	}

	private void JobLogic ()
	{
		if (jobState == WoodcutterJobState.Idle) {
			IdleLogic ();
		} else if (jobState == WoodcutterJobState.Deliver) {
			DeliverLogic ();
		} else if (this.jobState == WoodcutterJobState.Saw) {
			SawLogic ();
		} else if (jobState == WoodcutterJobState.StoreLog) {
			StoreLogLogic ();
		} else if (jobState == WoodcutterJobState.Harvest) {
			HarvestLogic ();
		} else if (jobState == WoodcutterJobState.Plant) {
			PlantTreeLogic ();
		}
	}

	private void IdleLogic ()
	{
		if (MoveToIdlePosition ()) {
			DecideActionLogic ();
		}
	}

	private void HarvestLogic ()
	{
		if (lumberCamp != null && lumberCamp.disableCut) {
			ResetJobState ();
			return;
		}

		if (jobProgress >= maxTileDistance) {
			ResetJobState ();
			jobState = WoodcutterJobState.StoreLog;

			if (targetTree != null) {
				targetTree.resourceAmount--;

				if (targetTree.resourceAmount <= 0) {
					targetTree.DepleteDeposit ();
				}
			}

			return;
		}

		if (targetTree == null) {
			targetTree = GetCutTree ();

			if (targetTree == null) {
				ResetJobState ();
				return;
			}
		} else {
			Vector3 workPos = targetTree.transform.position;
			float distFromTile = character.DistanceFromPosition (workPos, false);

			if (distFromTile > 0.8f) {
				character.charAI.MoveToPosition (workPos, false, false);
				animCutTree = false;
			} else {
				character.charAI.StopNavAgent ();
				character.charMove.TurnTowardsPosition (workPos, character.stats.turnSpeed, true);
				animCutTree = true;

				jobProgress += cutTreeSpeed * TimeManager.deltaTime;
			}
		}
	}

	private void SawLogic ()
	{
		if (lumberCamp == null || lumberCamp.sawPosition == null) {
			ResetJobState ();
			return;
		}

		float dist = character.DistanceFromPosition (lumberCamp.sawPosition.position, true);

		if (dist > 0.1f) {
			character.charAI.MoveToPosition (lumberCamp.sawPosition.position, false, false);
			animSawLog = false;
		} else {			
			character.charMove.TurnTowardsRotation (lumberCamp.sawPosition.rotation, character.stats.turnSpeed, true);
			animSawLog = true;

			jobProgress += sawLogSpeed * TimeManager.deltaTime;

			if (jobProgress >= maxTileDistance) {
				lumberCamp.status.craftingReady = false;

				lumberCamp.status.deliveryReady = true;

				ResetJobState ();
			}
		}
	}

	private void DeliverLogic ()
	{
		if (deliveryBuilding == null) {
			if (lumberCamp != null) lumberCamp.status.deliveryReady = true;
			ResetJobState ();
			return;
		}
			
		MoveToBuildingsResult result = villager.MoveToBuilding (deliveryBuilding);

		if (!result.hasPath) {
			if (lumberCamp != null) lumberCamp.status.deliveryReady = true;
			ResetJobState ();
			return;
		}

		if (result.reached) {
			DeliverResources (deliveryBuilding);
			ResetJobState ();
		}
	}

	private void StoreLogLogic ()
	{
		if (lumberCamp == null || lumberCamp.sawPosition == null) {
			ResetJobState ();
			return;
		}

		float dist = character.DistanceFromPosition (lumberCamp.sawPosition.position, false);

		if (dist > 0.5f) {
			character.charAI.MoveToPosition (lumberCamp.sawPosition.position, false, false);
		}  else {
			character.charAI.StopNavAgent ();

			lumberCamp.status.craftingReady = true;
			ResetJobState ();
			jobState = WoodcutterJobState.Saw;
		}
	}

	private void PlantTreeLogic ()
	{
		if (targetPlantTile == null || !targetPlantTile.IsEmpty ()) {
			ResetJobState ();
			return;
		}

		if (lumberCamp != null && lumberCamp.disablePlant) {
			ResetJobState ();
			return;
		}

		Vector3 pos = targetPlantTile.position;
		float dist = character.DistanceFromPosition (pos, false);

		if (dist > 1f) {
			character.charAI.MoveToPosition (pos, false, false);
			animPlantTree = false;
		} else {
			character.charAI.StopNavAgent ();
			character.charMove.TurnTowardsPosition (pos, character.stats.turnSpeed, true);
			animPlantTree = true;

			jobProgress += (plantSpeed * TimeManager.deltaTime);

			if (jobProgress >= maxTileDistance) {
				PlantTree ();
				ResetJobState ();
			}
		}
	}
		

	private void PlantTree ()
	{
		if (targetPlantTile == null || !targetPlantTile.IsEmpty ()) {
			return;
		}			

		if (Global.instance.items.resourceDepositPrefabs.sappling != null) {
			Global.instance.items.resourceDepositPrefabs.sappling.CloneAndPlace (targetPlantTile, true, false);
		}
	}

	public void ResetJobState ()
	{				
		jobState = WoodcutterJobState.Idle;
		decideActionTimer = decideActionDelay;
		jobProgress = 0;

		animCutTree = false;
		animPlantTree = false;
		animSawLog = false;

		RefreshNavAgent ();
	}

	public override void DecideAction ()
	{
		if (lumberCamp == null || lumberCamp.status.isDisabled) {
			jobState = WoodcutterJobState.Idle;
			return;
		}

		if (lumberCamp.status.deliveryReady) { // Go to closest building and deliver resources
			deliveryBuilding = Building.GetClosestDepositBuilding (character.myTransform.position, null);

			if (deliveryBuilding != null) {
				jobState = WoodcutterJobState.Deliver;
				lumberCamp.status.deliveryReady = false;
			}  else {
				jobState = WoodcutterJobState.Idle;
			}
		}  else if (lumberCamp.status.craftingReady) { // Work at sawmill
			jobState = WoodcutterJobState.Saw;
			jobProgress = 0;
		} else {
			targetTree = GetCutTree ();

			if (targetTree != null) { // Go get resource
				jobState = WoodcutterJobState.Harvest;
				jobProgress = 0;
			} else {
				targetPlantTile = GetPlantTile ();

				if (targetPlantTile != null && GetSapplingCount () < maxSapplings) { // Plant a sappling
					jobState = WoodcutterJobState.Plant;
					jobProgress = 0;
				} else { // Idle
					jobState = WoodcutterJobState.Idle;
				}
			}
		}
	}

	#endregion
		
	#region Sub Methods
	private ResourceDeposit GetCutTree ()
	{
		List<ResourceDeposit> trees = new List<ResourceDeposit> ();

		if (lumberCamp == null || lumberCamp.jobTiles.Count <= 0 || lumberCamp.disableCut) {
			return null;
		}

		List<VillagerJobWoodcutter> otherWoodcutters = GetOtherWoodcutters ();

		foreach (WorldMapTile tile in lumberCamp.jobTiles) {
			if (tile.resourceDeposit == null || tile.resourceDeposit.depositType != ResourceDepositType.Trees) {
				continue;
			}				

			ResourceDeposit tree = tile.resourceDeposit;
			bool alreadyTaken = false;

			foreach (VillagerJobWoodcutter worker in otherWoodcutters) {
				if (worker.targetTree == tree) {
					alreadyTaken = true;
					break;
				}
			}

			if (!alreadyTaken && !trees.Contains (tree)) {
				trees.Add (tree);
			}
		}

		if (character && character.charAI) {
			trees.RemoveAll (obj => !character.charAI.HasPathToTile (obj.tile, maxTileDistance, true));
		}

		if (trees.Count > 0) {
			return trees [Random.Range (0, trees.Count)];
		}

		return null;
	}

	public List<VillagerJobWoodcutter> GetOtherWoodcutters ()
	{
		List<VillagerJobWoodcutter> woodcutters = new List<VillagerJobWoodcutter> ();

		List<Building> buildings = EntityManager.instance.GetBuildingsOfType (BuildingType.WoodcutterHut);

		foreach (Building building in buildings) {
			VillagerJobWoodcutter villager = null;

			if (building.workerData.worker != null) {
				villager = building.workerData.worker.GetComponent<VillagerJobWoodcutter> ();
			}

			if (villager && villager != this) {
				woodcutters.Add (villager);
			}
		}

		return woodcutters;
	}

	private WorldMapTile GetPlantTile ()
	{
		if (lumberCamp == null || lumberCamp.jobTiles.Count <= 0 || lumberCamp.disablePlant) {
			return null;
		}			

		List<WorldMapTile> emptyTiles = new List<WorldMapTile> ();
		emptyTiles.AddRange (lumberCamp.jobTiles);
		emptyTiles.RemoveAll (obj => obj == null || !obj.IsEmpty () || (obj.resourceDeposit != null && 
		obj.resourceDeposit.depositType == ResourceDepositType.Sappling));

		if (character && character.charAI) {
			emptyTiles.RemoveAll (obj => !character.charAI.HasPathToTile (obj, maxTileDistance, false));
		}

		if (emptyTiles.Count > 0) {
			return emptyTiles [Random.Range (0, emptyTiles.Count)];
		}

		return null;
	}

	private int GetSapplingCount ()
	{
		if (lumberCamp == null || lumberCamp.jobTiles.Count <= 0) {
			return 0;
		}			

		int count = 0;

		for (int i = 0; i < lumberCamp.jobTiles.Count; i++) {
			WorldMapTile tile = lumberCamp.jobTiles [i];

			if (tile.resourceDeposit != null && tile.resourceDeposit.depositType == ResourceDepositType.Sappling) {
				count += 1;
			}
		}

		return count;
	}

	private void ModelLogic ()
	{
		if (character.status.isAttacking || !character.status.isAlive) {
			return;
		}

		if (axeModel) {
			if (jobState == WoodcutterJobState.Harvest || jobState == WoodcutterJobState.StoreLog) {
				axeModel.SetActive (true);
			} else {
				axeModel.SetActive (false);
			}
		}

		if (shovelModel) {
			if (jobState == WoodcutterJobState.Plant) {
				shovelModel.SetActive (true);
			} else {
				shovelModel.SetActive (false);
			}
		}

		if (sawModel) {
			if (jobState == WoodcutterJobState.Saw) {
				sawModel.SetActive (true);
			} else {
				sawModel.SetActive (false);
			}
		}

		if (sapplingModel) {
			if (jobState == WoodcutterJobState.Plant) {
				sapplingModel.SetActive (true);
			} else {
				sapplingModel.SetActive (false);
			}
		}

		if (woodLoadModel) {
			if (jobState == WoodcutterJobState.StoreLog) {
				woodLoadModel.SetActive (true);
			} else {
				woodLoadModel.SetActive (false);
			}
		}

		if (deliverModel) {
			if (jobState == WoodcutterJobState.Deliver) {
				deliverModel.SetActive (true);
			} else {
				deliverModel.SetActive (false);
			}
		}
	}

	private void AnimatorLogic ()
	{
		if (!character.status.isAlive) {
			animCutTree = false;
			animPlantTree = false;
			animSawLog = false;
		}

		character.animator.SetBool ("CutTree", animCutTree);
		character.animator.SetBool ("PlantTree", animPlantTree);
		character.animator.SetBool ("SawLog", animSawLog);

		if (jobState == WoodcutterJobState.StoreLog || jobState == WoodcutterJobState.Deliver) {
			character.animator.SetLayerWeight (1, 1f);
		} else {
			character.animator.SetLayerWeight (1, 0f);
		}
	}

	// Animation Event
	private void PlayChopSound ()
	{
		if (workSoundPos == null) {
			return;
		}

		if (Vector3.Distance (workSoundPos.position, CameraControl.instance.myTransform.position) > 60f) {
			return;
		}

		MasterAudio.PlaySound3DAtVector3AndForget ("WoodcutterChopTree", workSoundPos.position);
	}

	// Animation Event
	private void PlaySawSound ()
	{
		if (workSoundPos == null) {
			return;
		}

		if (Vector3.Distance (workSoundPos.position, CameraControl.instance.myTransform.position) > 60f) {
			return;
		}

		MasterAudio.PlaySound3DAtVector3AndForget ("WoodcutterSawWood", workSoundPos.position);
	}

	// Animation Event
	private void PlayDigImpactSound ()
	{
		if (workSoundPos == null) {
			return;
		}

		if (Vector3.Distance (workSoundPos.position, CameraControl.instance.myTransform.position) > 30f) {
			return;
		}

		MasterAudio.PlaySound3DAtVector3AndForget ("WoodcutterDigImpact", workSoundPos.position);
	}

	// Animation Event
	private void PlayDigThrowSound ()
	{
		if (workSoundPos == null) {
			return;
		}

		if (Vector3.Distance (workSoundPos.position, CameraControl.instance.myTransform.position) > 30f) {
			return;
		}

		MasterAudio.PlaySound3DAtVector3AndForget ("WoodcutterDigThrow", workSoundPos.position);
	}

	private void DisableLogic ()
	{
		if (lumberCamp != null && lumberCamp.status.isDisabled && jobState != WoodcutterJobState.Idle) {
			ResetJobState ();
		}
	}
	#endregion

	#region Data
	public override VillagerJobData GetData ()
	{
		VillagerJobData data = base.GetData ();

		if (data == null) {
			return null;
		}

		data.jobState = (int)jobState;

		if (jobState == WoodcutterJobState.Harvest && targetTree != null) {
			data.targetWorkTile = TileCoord.GetCoord (targetTree.tile);
		}

		if (jobState == WoodcutterJobState.Plant && targetPlantTile != null) {
			data.targetWorkTile = TileCoord.GetCoord (targetPlantTile);
		}

		return data;
	}

	public override void ApplyData (VillagerJobData data)
	{
		if (data == null) {
			return;
		}

		base.ApplyData (data);

		if (System.Enum.GetValues (typeof(WoodcutterJobState)).Length >= data.jobState) {
			jobState = (WoodcutterJobState)data.jobState;
		}

		if (jobState == WoodcutterJobState.Harvest && data.targetWorkTile != null) {
			WorldMapTile tile = data.targetWorkTile.GetTile ();

			if (tile) {
				targetTree = tile.resourceDeposit;
			}
		}

		if (jobState == WoodcutterJobState.Plant && data.targetWorkTile != null) {
			targetPlantTile = data.targetWorkTile.GetTile ();
		}
	}
	#endregion

	#if (UNITY_EDITOR)
	#pragma warning restore 0162
	#endif
}
