/*
 * Tannery building that links a tanner worker to itself and shows its models by state. The skin
 * model appears at job stage 1, the crafting model at stage 2, and the delivery marker while
 * deliveryReady is set. Disabling clears deliveryReady and resets jobStage to 0, which hides both
 * stage models in that same frame because ModelLogic runs after DisableLogic.
 */
using UnityEngine;

public class BuildingTannery : Building
{
	public Transform craftPosition;
	public Transform processSkinPosition;
	public Transform deliveryIdlePos;
	public GameObject deliveryReadyModel;
	public GameObject skinModel;
	public GameObject craftingModel;

	public override void Update()
	{
		base.Update();

		DisableLogic();
		ModelLogic();
	}

	public override Character WorkerCheck()
	{
		Character worker = base.WorkerCheck();
		//If we have a worker now, notify them of this tannery
		if (worker != null)
		{
			VillagerJobTanner tannerJob = worker.GetComponent<VillagerJobTanner>();
			if (tannerJob)
			{
				tannerJob.tannery = this;
				tannerJob.ResetJobState();
			}
		}

		return worker;
	}

	void ModelLogic()
	{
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

		if (skinModel)
		{
			// Every other stage, including 0 and anything above 2, hides the skin model.
			if (stats.jobStage == 1)
			{
				skinModel.SetActive(true);
			}
			else {
				skinModel.SetActive(false);
			}
		}

		if (craftingModel)
		{
			if (stats.jobStage == 2)
			{
				craftingModel.SetActive(true);
			}
			else {
				craftingModel.SetActive(false);
			}
		}
	}

	void DisableLogic()
	{
		//If this tannery is disabled, stop crafting
		if (status.isDisabled == false)
		{
			return;
		}

		//Halt crafting of items & resetting job state
		status.deliveryReady = false;
		stats.jobStage = 0;
	}
}
