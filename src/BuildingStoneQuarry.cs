/*
 * Quarry building that links a stone miner worker to itself and mirrors craftingReady and
 * deliveryReady onto the stone and delivery marker models each frame. A disabled quarry clears
 * both flags before the models read them, so its markers hide in the same frame. Placement is
 * allowed only next to a stone deposit.
 */
using UnityEngine;

public class BuildingStoneQuarry : Building
{
	public Transform chiselPosition;
	public GameObject hasStoneModel;
	public GameObject deliveryReadyModel;

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();

		DisableLogic();
		ModelLogic();
	}

	public override Character WorkerCheck()
	{
		Character worker = base.WorkerCheck();
		//If we have a worker now, notify them of this quarry
		if (worker != null)
		{
			VillagerJobStoneMiner quarryJob = worker.GetComponent<VillagerJobStoneMiner>();
			if (quarryJob)
			{
				quarryJob.quarry = this;
				quarryJob.ResetJobState();
			}
		}

		return worker;
	}

	void ModelLogic()
	{
		if (hasStoneModel)
		{
			if (status.craftingReady == true)
			{
				hasStoneModel.SetActive(true);
			}
			else
			{
				hasStoneModel.SetActive(false);
			}
		}

		if (deliveryReadyModel)
		{
			if (status.deliveryReady == true)
			{
				deliveryReadyModel.SetActive(true);
			}
			else
			{
				deliveryReadyModel.SetActive(false);
			}
		}
	}

	public override bool MeetsConstructionRequirements(bool showMessage = false)
	{
		// surroundingTiles is refreshed first so the scan reflects the current placement position;
		// one stone deposit tile anywhere around is enough.
		UpdateSurroundingTiles();
		foreach (WorldMapTile tile in surroundingTiles)
		{
			//Found a tile with stone?
			if (tile.resourceDeposit != null && tile.resourceDeposit.depositType == ResourceDepositType.Stone)
			{
				return true;
			}
		}

		if (showMessage)
		{
			GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_PLACE_STONEQUARRY"), true, 4f, true);
		}

		// If no stone is found, placement is refused, and the localized warning appears only when
		// showMessage is set.
		return false;
	}

	void DisableLogic()
	{
		//If this quarry is disabled, stop crafting
		if (status.isDisabled == false)
		{
			return;
		}

		//Halt crafting of items
		status.deliveryReady = false;
		status.craftingReady = false;
	}
}
