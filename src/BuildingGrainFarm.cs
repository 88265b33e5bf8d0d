using UnityEngine;

public class BuildingGrainFarm : Building
{
	public GameObject deliveryReadyModel;

	public override void Update()
	{
		base.Update();

		DisableLogic();
		ModelLogic();
	}

	public override Character WorkerCheck()
	{
		Character worker = base.WorkerCheck();
		//If we have a worker now, notify them of this farm
		if (worker != null)
		{
			VillagerJobGrainFarmer grainFarmerJob = worker.GetComponent<VillagerJobGrainFarmer>();
			if (grainFarmerJob)
			{
				grainFarmerJob.farm = this;
				grainFarmerJob.ResetJobState();
			}
		}

		return worker;
	}

	void ModelLogic()
	{
		if (deliveryReadyModel)
		{
			deliveryReadyModel.SetActive(status.deliveryReady);
		}
	}

	void DisableLogic()
	{
		//If this farm is disabled, stop crafting
		if (status.isDisabled == false)
		{
			return;
		}

		// Only delivery is halted here; this farm has no crafting flag to clear.
		status.deliveryReady = false;
	}
}
