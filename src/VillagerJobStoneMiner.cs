/*
 * Runs a quarry worker through a cycle of states linked by the quarry's status flags. Harvest
 * mines a random stone deposit around the quarry until jobProgress reaches 100, and StoreStone
 * carries the stone to the quarry and sets craftingReady. Chisel works at the chisel position
 * until 100 and swaps craftingReady for deliveryReady, and Deliver carries the result to the
 * closest deposit building. DecideAction picks the next state from these flags, checking delivery
 * first, then chiseling, then harvesting, and each finished or failed step calls ResetJobState to
 * return to Idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class VillagerJobStoneMiner : VillagerJob
{
	bool animMineStone;
	bool animChiselStone;
	/// <summary>
	/// Progress per unit of TimeManager.deltaTime; at 10, reaching 100 takes 10 units of it.
	/// </summary>
	const float mineSpeed = 10f;
	const float chiselSpeed = 10f;
	public Transform workSoundPos;
	StoneMinerJobState jobState;
	public GameObject pickAxeModel;
	public GameObject chiselModel;
	public GameObject hammerModel;
	public GameObject stoneLoadModel;
	public GameObject deliveryLoadModel;
	public BuildingStoneQuarry quarry;
	/// <summary>
	/// Deposit being mined; GetTargetDeposit picks it, and ApplyData restores it from
	/// targetWorkTile.
	/// </summary>
	public ResourceDeposit targetDeposit;
	//======================================================

	//MAIN LOGIC==============================================

	public override void Update()
	{
		base.Update();

		NullHomeCheck();
		AnimatorLogic();
		ModelLogic();
		DisableLogic();

		if (!this.character.status.isInCombat && this.character.status.isAlive)
			this.JobLogic();
	}

	private void JobLogic()
	{
		if (this.jobState == StoneMinerJobState.Idle)
			this.IdleLogic();
		else if (this.jobState == StoneMinerJobState.Deliver)
			this.DeliverLogic();
		else if (this.jobState == StoneMinerJobState.Chisel)
			this.ChiselLogic();
		else if (this.jobState == StoneMinerJobState.StoreStone)
			this.StoreStoneLogic();
		else if (this.jobState == StoneMinerJobState.Harvest)
			this.HarvestLogic();
	}

	private void IdleLogic()
	{
		// DecideActionLogic runs only once MoveToIdlePosition returns true.
		if (this.MoveToIdlePosition())
			this.DecideActionLogic();
	}

	private void HarvestLogic()
	{
		if (this.targetDeposit == null)
		{
			this.ResetJobState();
			return;
		}

		//mined enough, carry the stone back
		if (this.jobProgress >= 100f)
		{
			// The reset clears progress and the mining flag before switching to StoreStone, so the
			// carry starts from 0.
			this.ResetJobState();
			this.jobState = StoneMinerJobState.StoreStone;
			return;
		}

		Vector3 depositPos = this.targetDeposit.transform.position;
		float dist = this.character.DistanceFromPosition(depositPos);
		// Beyond 2 units the worker walks with the mining animation off; within 2 it stops, turns
		// toward the deposit and adds progress.
		if (dist > 2f)
		{
			this.character.charAI.MoveToPosition(depositPos, false, false);
			this.animMineStone = false;
		}
		else
		{
			this.character.charAI.StopNavAgent();
			this.character.charMove.TurnTowardsPosition(depositPos, this.character.stats.turnSpeed, true);
			this.jobProgress += mineSpeed * TimeManager.deltaTime;
			this.animMineStone = true;
		}
	}

	private void StoreStoneLogic()
	{
		if (this.quarry == null)
		{
			this.ResetJobState();
		}
		else
		{
			MoveToBuildingsResult moveToBuildingsResult = this.villager.MoveToBuilding(this.quarry.buildingScript);
			if (!moveToBuildingsResult.hasPath)
			{
				this.ResetJobState();
			}
			else
			{
				if (!moveToBuildingsResult.reached)
					return;
				// Setting craftingReady on arrival lets the next DecideAction choose Chisel.
				this.quarry.status.craftingReady = true;
				this.ResetJobState();
			}
		}
	}

	private void ChiselLogic()
	{
		if (this.quarry == null || this.quarry.chiselPosition == null)
		{
			this.ResetJobState();
		}
		else
		{
			// The tight 0.1 tolerance makes the worker stand on the chisel spot before taking its
			// rotation.
			if (Vector3.Distance(this.character.myTransform.position, this.quarry.chiselPosition.position) > 0.1f)
			{
				this.character.charAI.MoveToPosition(this.quarry.chiselPosition.position, false, false);
				this.animChiselStone = false;
			}
			else
			{
				this.character.charMove.TurnTowardsRotation(this.quarry.chiselPosition.rotation, this.character.stats.turnSpeed, true);
				this.animChiselStone = true;
				this.jobProgress += chiselSpeed * TimeManager.deltaTime;
				if (this.jobProgress < 100f)
					return;
				// Clearing craftingReady and setting deliveryReady makes the next decision choose
				// Deliver.
				this.quarry.status.craftingReady = false;
				this.quarry.status.deliveryReady = true;
				this.ResetJobState();
			}
		}
	}

	private void DeliverLogic()
	{
		if (this.deliveryBuilding == null)
		{
			// deliveryReady was cleared when Deliver was chosen, so each failure sets it back to
			// keep the load for a later attempt.
			if (this.quarry != null) this.quarry.status.deliveryReady = true;
			this.ResetJobState();
		}
		else
		{
			MoveToBuildingsResult moveToBuildingsResult = this.villager.MoveToBuilding(this.deliveryBuilding);
			if (!moveToBuildingsResult.hasPath)
			{
				if (this.quarry != null) this.quarry.status.deliveryReady = true;
				this.ResetJobState();
			}
			else
			{
				if (!moveToBuildingsResult.reached)
					return;
				this.DeliverResources(this.deliveryBuilding);
				this.ResetJobState();
			}
		}
	}

	public override void DecideAction()
	{
		if (this.quarry == null || this.quarry.status.isDisabled)
		{
			this.ResetJobState();
		}
		else
		{
			if (this.quarry.status.deliveryReady)
			{
				this.deliveryBuilding = Building.GetClosestDepositBuilding(this.character.myTransform.position);
				if (this.deliveryBuilding != null)
				{
					this.jobState = StoneMinerJobState.Deliver;
					// The flag is cleared on taking the job, and DeliverLogic sets it again if the
					// trip fails.
					this.quarry.status.deliveryReady = false;
				}
				else
					this.jobState = StoneMinerJobState.Idle;
			}
			else if (this.quarry.status.craftingReady)
			{
				this.jobState = StoneMinerJobState.Chisel;
				this.jobProgress = 0f;
			}
			else
			{
				// With no flag set the worker harvests; if no stone deposit is around, it resets
				// to Idle and tries again after the delay.
				this.targetDeposit = this.GetTargetDeposit();
				if (this.targetDeposit)
				{
					this.jobState = StoneMinerJobState.Harvest;
					this.jobProgress = 0f;
				}
				else
					this.ResetJobState();
			}
		}
	}

	private ResourceDeposit GetTargetDeposit()
	{
		List<ResourceDeposit> stoneDeposits = new List<ResourceDeposit>();
		if (this.quarry == null || this.quarry.surroundingTiles.Count <= 0)
			return null;

		//collect every stone deposit around the quarry
		foreach (WorldMapTile tile in this.quarry.surroundingTiles)
		{
			if (tile.resourceDeposit != null && tile.resourceDeposit.depositType == ResourceDepositType.Stone)
			{
				ResourceDeposit deposit = tile.resourceDeposit;
				// Several surrounding tiles can hold the same deposit, so duplicates are skipped
				// to give each deposit an equal chance.
				if (!stoneDeposits.Contains(deposit))
					stoneDeposits.Add(deposit);
			}
		}

		if (stoneDeposits.Count > 0)
			return stoneDeposits[Random.Range(0, stoneDeposits.Count)];
		return null;
	}

	public void ResetJobState()
	{
		this.jobState = StoneMinerJobState.Idle;
		this.jobProgress = 0f;
		// Reloading decideActionTimer delays the next decision by decideActionDelay.
		this.decideActionTimer = this.decideActionDelay;
		this.animChiselStone = false;
		this.animMineStone = false;
		this.RefreshNavAgent();
	}

	private void ModelLogic()
	{
		// While attacking or dead the props keep whatever visibility they had.
		if (this.character.status.isAttacking || !this.character.status.isAlive)
			return;
		if (this.pickAxeModel)
		{
			if (this.jobState == StoneMinerJobState.Harvest)
				this.pickAxeModel.SetActive(true);
			else
				this.pickAxeModel.SetActive(false);
		}
		if (this.hammerModel)
		{
			if (this.jobState == StoneMinerJobState.Chisel)
				this.hammerModel.SetActive(true);
			else
				this.hammerModel.SetActive(false);
		}
		if (this.chiselModel)
		{
			if (this.jobState == StoneMinerJobState.Chisel)
				this.chiselModel.SetActive(true);
			else
				this.chiselModel.SetActive(false);
		}
		if (this.stoneLoadModel)
		{
			if (this.jobState == StoneMinerJobState.StoreStone)
				this.stoneLoadModel.SetActive(true);
			else
				this.stoneLoadModel.SetActive(false);
		}
		if (this.deliveryLoadModel)
		{
			if (this.jobState == StoneMinerJobState.Deliver)
				this.deliveryLoadModel.SetActive(true);
			else
				this.deliveryLoadModel.SetActive(false);
		}
	}

	private void AnimatorLogic()
	{
		if (!this.character.status.isAlive)
		{
			// Clearing the flags on death stops the work animations even if the state is mid-task.
			this.animMineStone = false;
			this.animChiselStone = false;
		}
		this.character.animator.SetBool("MineStone", this.animMineStone);
		this.character.animator.SetBool("ChiselStone", this.animChiselStone);
		// Layer 1 is the carrying pose, used for both StoreStone and Deliver.
		if (this.jobState == StoneMinerJobState.Deliver || this.jobState == StoneMinerJobState.StoreStone)
			this.character.animator.SetLayerWeight(1, 1f);
		else
			this.character.animator.SetLayerWeight(1, 0f);
	}

	public void PlayStoneHitSound()
	{
		// Heard only when workSoundPos is set and within 60 units of the camera.
		if (this.workSoundPos == null || Vector3.Distance(this.workSoundPos.position, CameraControl.instance.myTransform.position) > 60f)
			return;
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("StoneMinerHitStone", this.workSoundPos.position, 1f);
	}

	public void PlayStoneChiselSound()
	{
		if (this.workSoundPos == null || Vector3.Distance(this.workSoundPos.position, CameraControl.instance.myTransform.position) > 60f)
			return;
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("StoneMinerChiselStone", this.workSoundPos.position, 1f);
	}

	private void DisableLogic()
	{
		// Idle is skipped because ResetJobState reloads decideActionTimer, which would otherwise
		// restart every frame while the quarry stays disabled.
		if (this.quarry == null || !this.quarry.status.isDisabled || this.jobState == StoneMinerJobState.Idle)
			return;
		this.ResetJobState();
	}

	public override VillagerJobData GetData()
	{
		VillagerJobData data = base.GetData();
		if (data == null)
			return null;
		data.jobState = (int) this.jobState;
		// The deposit tile is saved only while harvesting, the only state that needs it.
		if (this.jobState == StoneMinerJobState.Harvest && this.targetDeposit != null)
			data.targetWorkTile = TileCoord.GetCoord(this.targetDeposit.tile);
		return data;
	}

	public override void ApplyData(VillagerJobData data)
	{
		if (data == null)
			return;
		base.ApplyData(data);
		// Values above the number of enum members are ignored, and jobState keeps its current
		// value.
		if (System.Enum.GetValues(typeof (StoneMinerJobState)).Length >= data.jobState)
			this.jobState = (StoneMinerJobState) data.jobState;
		if (this.jobState != StoneMinerJobState.Harvest || data.targetWorkTile == null)
			return;
		WorldMapTile tile = data.targetWorkTile.GetTile();
		// Only a stone deposit still on that tile is taken; otherwise targetDeposit is left
		// unchanged, and HarvestLogic resets to Idle if it is null.
		if (tile.resourceDeposit == null || tile.resourceDeposit.depositType != ResourceDepositType.Stone)
			return;
		this.targetDeposit = tile.resourceDeposit;
	}
}
