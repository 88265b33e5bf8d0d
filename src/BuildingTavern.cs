using UnityEngine;

public class BuildingTavern : Building
{
	public float aleStock = 0;
	public Transform storeAlePosition;

	public override void Update()
	{
		base.Update();

	}

	/// <summary>
	/// Binds the worker's innkeeper job to this tavern and resets it, so the job starts fresh here.
	/// </summary>
	public override Character WorkerCheck()
	{
		Character worker = base.WorkerCheck();
		//If we have a worker now, notify them of this tavern
		if (worker != null)
		{
			VillagerJobInnkeeper innkeeperJob = worker.GetComponent<VillagerJobInnkeeper>();
			if (innkeeperJob)
			{
				innkeeperJob.tavern = this;
				innkeeperJob.ResetJobState();
			}
		}

		return worker;
	}

}
