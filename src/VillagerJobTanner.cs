using UnityEngine;
using DarkTonic.MasterAudio;

public class VillagerJobTanner : VillagerJob
{
	#region Vars
	public BuildingTannery tannery;
	public TannerJobState jobState;

	// Use this to set up speed multipliers for anything
	private float craftSpeed = 5f;
	private float processSkinSpeed = 5f;

	public GameObject skinLoadModel;
	public GameObject leatherLoadModel;
	public GameObject armorLoadModel;
	public GameObject brushModel;
	public GameObject knifeModel;

	private bool animCraftArmor;
	private bool animProcessSkin;

	public Transform workSoundPos;
	#endregion

	#if (UNITY_EDITOR)
	#pragma warning disable 0162
	#endif

	#region Main Methods
	public override void Update ()
	{
		base.Update ();

		NullHomeCheck ();
		ModelLogic ();
		AnimatorLogic ();
		DisableLogic ();

		if (character.status.isAlive) {
			JobLogic ();
		}
	}

	private void JobLogic ()
	{
		if (jobState == TannerJobState.Idle) {
			IdleLogic ();
		} else if (jobState == TannerJobState.Deliver) {
			DeliverLogic ();
		} else if (jobState == TannerJobState.GetSkin) {
			GetSkinLogic ();
		} else if (jobState == TannerJobState.StoreSkin) {
			StoreSkinLogic ();
		} else if (jobState == TannerJobState.ProcessSkin) {
			ProcessSkinLogic ();
		} else if (jobState == TannerJobState.StoreLeather) {
			StoreLeatherLogic ();
		} else if (jobState == TannerJobState.CraftArmor) {
			CraftLogic ();
		}
	}


	private void IdleLogic ()
	{
		if (tannery == null) {
			return;
		}

		Transform idlePos = tannery.idlePosition;

		if (tannery.status.deliveryReady && tannery.deliveryIdlePos) {
			idlePos = tannery.deliveryIdlePos;
		}

		if (idlePos == null) {
			idlePos = transform;
		}

		float distanceToIdlePos = character.DistanceFromPosition (idlePos.position, false);

		if (distanceToIdlePos > 0.5f) {
			character.charAI.MoveToPosition (idlePos.position, false, false);
		} else {
			if (idlePos != null) {
				character.charMove.TurnTowardsRotation (idlePos.rotation, character.stats.turnSpeed, false);
			}

			DecideActionLogic ();
		}
	}

	private void DeliverLogic ()
	{
		if (deliveryBuilding == null) {
			if (tannery != null) tannery.status.deliveryReady = true;
			ResetJobState ();
			return;
		}

		MoveToBuildingsResult result = villager.MoveToBuilding (deliveryBuilding);

		if (!result.hasPath) {
			if (tannery != null) tannery.status.deliveryReady = true;
			ResetJobState ();
			return;
		}

		if (result.reached) {
			DeliverResources (deliveryBuilding);

			if (TownManager.instance.resources.skins > 0 && deliveryBuilding.acceptsResources) {
				TownManager.instance.resources.skins--;				
				ResetJobState ();
				jobState = TannerJobState.StoreSkin;
			}  else {
				ResetJobState ();
			}
		}
	}

	private void GetSkinLogic ()
	{
		if (pickUpBuilding == null) {
			ResetJobState ();
			return;
		}

		MoveToBuildingsResult result = villager.MoveToBuilding (pickUpBuilding);

		if (!result.hasPath) {
			ResetJobState ();
			return;
		}

		if (result.reached) {
			if (TownManager.instance.resources.skins > 0) {
				TownManager.instance.resources.skins--;
				ResetJobState ();
				jobState = TannerJobState.StoreSkin;
			} else {
				ResetJobState ();
			}
		}
	}

	private void StoreSkinLogic ()
	{
		if (tannery == null || tannery.processSkinPosition == null) {
			ResetJobState ();
			return;
		}

		float dist = character.DistanceFromPosition (tannery.processSkinPosition.position, false);

		if (dist > 0.5f) {
			character.charAI.MoveToPosition (tannery.processSkinPosition.position, false, false);
		}  else {
			character.charAI.StopNavAgent ();

			tannery.stats.jobStage = 1;
			ResetJobState ();
			jobState = TannerJobState.ProcessSkin;

		}
	}

	private void ProcessSkinLogic ()
	{
		if (tannery == null || tannery.processSkinPosition == null) {
			ResetJobState ();
			return;
		}

		float dist = character.DistanceFromPosition (tannery.processSkinPosition.position, true);

		if (dist > 0.1f) {
			character.charAI.MoveToPosition (tannery.processSkinPosition.position, false, false);
			animProcessSkin = false;
		} else {			
			character.charMove.TurnTowardsRotation (tannery.processSkinPosition.rotation, character.stats.turnSpeed, true);
			animProcessSkin = true;

			jobProgress += (processSkinSpeed * TimeManager.deltaTime);
		}

		if (jobProgress >= 100f) {
			ResetJobState ();
			tannery.stats.jobStage = 0;
			jobState = TannerJobState.StoreLeather;
		}
	}

	private void StoreLeatherLogic ()
	{
		if (tannery == null || tannery.craftPosition == null) {
			ResetJobState ();
			return;
		}

		float dist = character.DistanceFromPosition (tannery.craftPosition.position, false);

		if (dist > 0.5f) {
			character.charAI.MoveToPosition (tannery.craftPosition.position, false, false);
		}  else {
			character.charAI.StopNavAgent ();

			tannery.stats.jobStage = 2;
			ResetJobState ();
			jobState = TannerJobState.CraftArmor;

		}
	}

	private void CraftLogic ()
	{
		if (tannery == null || tannery.craftPosition == null) {
			ResetJobState ();
			return;
		}

		float dist = character.DistanceFromPosition (tannery.craftPosition.position, true);

		if (dist > 0.1f) {
			character.charAI.MoveToPosition (tannery.craftPosition.position, false, false);
			animCraftArmor = false;
		} else {			
			character.charMove.TurnTowardsRotation (tannery.craftPosition.rotation, character.stats.turnSpeed, true);
			animCraftArmor = true;

			jobProgress += (craftSpeed * TimeManager.deltaTime);
		}

		if (jobProgress >= 100f) {
			tannery.status.deliveryReady = true;
			tannery.stats.jobStage = 0;
			ResetJobState ();
		}
	}

	public override void DecideAction ()
	{
		if (tannery == null || tannery.status.isDisabled) {
			ResetJobState ();
			return;
		}

		if (tannery.status.deliveryReady) { // Go to closest building and deliver resources
			deliveryBuilding = Building.GetClosestDepositBuilding (character.myTransform.position, null);

			if (deliveryBuilding != null) {
				jobState = TannerJobState.Deliver;
				tannery.status.deliveryReady = false;
			} else {
				jobState = TannerJobState.Idle;
			}
		} else if (tannery.stats.jobStage == 2) { // Crafting Armor
			ResetJobState ();
			jobState = TannerJobState.CraftArmor;
		} else if (tannery.stats.jobStage == 1) { // Processing Skin
			ResetJobState ();
			jobState = TannerJobState.ProcessSkin;
		} else { // Pick up skin
			this.pickUpBuilding = GetPickUpBuilding ();

			if (pickUpBuilding) { // Go get resource
				ResetJobState ();
				jobState = TannerJobState.GetSkin;
			} else { // Idle
				ResetJobState ();
			}
		}
	}

	private Building GetPickUpBuilding ()
	{
		if (TownManager.instance.resources.skins <= 0) {
			return null;
		}			

		return Building.GetClosestDepositBuilding (character.myTransform.position, null);
	}
	#endregion

	#region Sub Methods

	private void ModelLogic ()
	{
		if (character.status.isAttacking || !character.status.isAlive) {
			return;
		}

		if (skinLoadModel) {
			if (jobState == TannerJobState.StoreSkin) {
				skinLoadModel.SetActive (true);
			} else {
				skinLoadModel.SetActive (false);
			}
		}

		if (leatherLoadModel) {
			if (jobState == TannerJobState.StoreLeather) {
				leatherLoadModel.SetActive (true);
			} else {
				leatherLoadModel.SetActive (false);
			}
		}

		if (armorLoadModel) {
			if (jobState == TannerJobState.Deliver) {
				armorLoadModel.SetActive (true);
			} else {
				armorLoadModel.SetActive (false);
			}
		}

		if (brushModel) {
			if (jobState == TannerJobState.ProcessSkin) {
				brushModel.SetActive (true);
			} else {
				brushModel.SetActive (false);
			}
		}

		if (knifeModel) {
			if (jobState == TannerJobState.CraftArmor) {
				knifeModel.SetActive (true);
			} else {
				knifeModel.SetActive (false);
			}
		}
	}

	private void AnimatorLogic ()
	{
		Animator animator = character.animator;

		if (!animator) {
			return;
		}

		if (!character.status.isAlive) {
			animCraftArmor = false;
			animProcessSkin = false;

			return;
		}

		animator.SetBool ("CraftArmor", animCraftArmor);
		animator.SetBool ("ProcessSkin", animProcessSkin);

		if (jobState == TannerJobState.StoreSkin || jobState == TannerJobState.StoreLeather) {
			animator.SetLayerWeight (1, 1f);
		} else {
			animator.SetLayerWeight (1, 0f);
		}

		if (jobState == TannerJobState.Deliver) {
			animator.SetLayerWeight (2, 1f);
		} else {
			animator.SetLayerWeight (2, 0f);
		}
	}

	public void ResetJobState ()
	{
		animCraftArmor = false;
		animProcessSkin = false;

		jobProgress = 0;
		decideActionTimer = decideActionDelay;
		jobState = TannerJobState.Idle;
		RefreshNavAgent ();
	}

	// Animation Event
	public void PlaySplashSound ()
	{
		if (workSoundPos == null) {
			return;
		}

		if (Vector3.Distance (workSoundPos.position, CameraControl.instance.myTransform.position) > 60f) {
			return;
		}

		MasterAudio.PlaySound3DAtVector3AndForget ("TannerSplash", workSoundPos.position);
	}

	// Animation Event
	public void PlayBrushSound ()
	{
		if (workSoundPos == null) {
			return;
		}

		if (Vector3.Distance (workSoundPos.position, CameraControl.instance.myTransform.position) > 60f) {
			return;
		}

		MasterAudio.PlaySound3DAtVector3AndForget ("TannerBrush", workSoundPos.position);
	}

	// Animation Event
	public void PlayCutSound ()
	{
		if (workSoundPos == null) {
			return;
		}

		if (Vector3.Distance (workSoundPos.position, CameraControl.instance.myTransform.position) > 60f) {
			return;
		}

		MasterAudio.PlaySound3DAtVector3AndForget ("TannerCut", workSoundPos.position);
	}

	private void DisableLogic ()
	{
		if (tannery != null && tannery.status.isDisabled && jobState != TannerJobState.Idle) {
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

		return data;
	}

	public override void ApplyData (VillagerJobData data)
	{
		if (data == null) {
			return;
		}

		base.ApplyData (data);

		if (System.Enum.GetValues (typeof(TannerJobState)).Length >= data.jobState) {
			jobState = (TannerJobState)data.jobState;
		}
	}
	#endregion

	#if (UNITY_EDITOR)
	#pragma warning restore 0162
	#endif
}
