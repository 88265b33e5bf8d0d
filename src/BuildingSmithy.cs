using UnityEngine;

public class BuildingSmithy : Building
{
	public SmithyType smithyType = SmithyType.Weapon;
	public Transform craftPosition;
	public GameObject deliveryReadyModel;
	public GameObject craftingModel;
	public LoopingSoundEffect fireSoundLoop;

	/// <summary>
	/// DisableLogic runs before the model and sound logic, so a disabled smithy hides its models
	/// and fades its fire in the same frame.
	/// </summary>
	public override void Update()
	{
		base.Update();

		DisableLogic();
		ModelLogic();
		SoundLogic();
	}

	/// <summary>
	/// Binds the worker's blacksmith job to this smithy and resets it, so the job starts fresh
	/// here.
	/// </summary>
	public override Character WorkerCheck()
	{
		Character worker = base.WorkerCheck();
		//If we have a worker now, notify them of this smithy
		if (worker != null)
		{
			VillagerJobBlacksmith blacksmithJob = worker.GetComponent<VillagerJobBlacksmith>();
			if (blacksmithJob)
			{
				blacksmithJob.smithy = this;
				blacksmithJob.ResetJobState();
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
		if (craftingModel)
		{
			craftingModel.gameObject.SetActive(status.craftingReady);
		}
	}

	void SoundLogic()
	{
		//Is crafting stuff?
		if (fireSoundLoop)
		{
			if (status.craftingReady == true)
			{
				//Resume playing
				if (!fireSoundLoop.isPlaying)
				{
					// Play is only called when the loop has stopped; while crafting continues it
					// is left alone.
					fireSoundLoop.Play();
				}
			}
			//No longer crafting? Fade out
			else
			{
				// Fade is set every frame while not crafting.
				fireSoundLoop.fade = true;
			}
		}
	}

	/// <summary>
	/// Maps the smithy type to the resource it produces; any other type gives ResourceType.None.
	/// </summary>
	public ResourceType SmithyResourceType()
	{
		if (smithyType == SmithyType.Weapon)
		{
			return ResourceType.Weapons;
		}
		else if (smithyType == SmithyType.Armor)
		{
			return ResourceType.HeavyArmor;
		}

		//Just a fail-safe, shouldn't get called
		return ResourceType.None;
	}

	void DisableLogic()
	{
		//If this smithy is disabled, stop crafting
		if (status.isDisabled == false)
		{
			return;
		}

		//Halt crafting of items
		status.deliveryReady = false;
		status.craftingReady = false;
	}
}
