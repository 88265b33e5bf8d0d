/*
 * Woodcutter hut building whose two toggle tasks flip disablePlant and disableCut and swap each
 * task's icon to match. Each frame a disabled hut clears craftingReady and deliveryReady, and then
 * the log and delivery models mirror those flags. When the base worker check yields a worker with
 * a woodcutter job, that job is pointed at this hut and reset.
 */
using UnityEngine;

public class BuildingWoodcutterHut : Building
{
	public GameObject logModel;
	public GameObject deliveryModel;
	public Transform sawPosition;
	public bool disablePlant;
	public bool disableCut;
	public BuildingTask togglePlantTask;
	public BuildingTask toggleCutTask;
	public Sprite taskIconPlantOn;
	public Sprite taskIconPlantOff;
	public Sprite taskIconCutOn;
	public Sprite taskIconCutOff;

	public override void Start()
	{
		base.Start();
		// Syncs the icons with the starting flag values, so a hut that begins with planting or
		// cutting off shows the off icons from the first frame.
		UpdateTaskIcons();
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
		//If we have a worker now, notify them of this lumber camp
		if (worker != null)
		{
			VillagerJobWoodcutter woodJob = worker.GetComponent<VillagerJobWoodcutter>();
			if (woodJob)
			{
				woodJob.lumberCamp = this;
				woodJob.ResetJobState();
			}
		}

		return worker;
	}

	void ModelLogic()
	{
		if (logModel)
		{
			if (status.craftingReady == true)
			{
				logModel.gameObject.SetActive(true);
			}
			else
			{
				logModel.gameObject.SetActive(false);
			}
		}

		if (deliveryModel)
		{
			if (status.deliveryReady == true)
			{
				deliveryModel.gameObject.SetActive(true);
			}
			else
			{
				deliveryModel.gameObject.SetActive(false);
			}
		}
	}

	public override void ExecuteTask(BuildingTask task)
	{
		if (task == null)
		{
			return;
		}

		//Toggle tasks
		if (task == togglePlantTask)
		{
			TogglePlant();
		}
		else if (task == toggleCutTask)
		{
			ToggleCut();
		}

		// Icons are refreshed after every executed task so the task UI shows the new on or off
		// state right away.
		UpdateTaskIcons();
	}

	public void TogglePlant()
	{
		disablePlant = !disablePlant;
	}

	public void ToggleCut()
	{
		disableCut = !disableCut;
	}

	void UpdateTaskIcons()
	{
		if (togglePlantTask)
		{
			// The off icon is shown while planting is disabled, and the on icon otherwise.
			if (disablePlant)
			{
				togglePlantTask.icon = taskIconPlantOff;
			}
			else {
				togglePlantTask.icon = taskIconPlantOn;
			}
		}
		if (toggleCutTask)
		{
			if (disableCut)
			{
				toggleCutTask.icon = taskIconCutOff;
			}
			else {
				toggleCutTask.icon = taskIconCutOn;
			}
		}
	}

	void DisableLogic()
	{
		//If this lumbar camp is disabled, stop crafting
		if (status.isDisabled == false)
		{
			return;
		}

		// Clearing both flags here makes ModelLogic hide the log and delivery models in the same
		// frame.
		status.deliveryReady = false;
		status.craftingReady = false;
	}
}
