/*
 * Runs a pig farm building that shows one pig model per stored pig and toggles markers for the
 * ready-to-process and ready-to-deliver states, plus a per-pig behaviour that plays random idle
 * animations and snorts. Each frame, after the base update, a disabled farm clears both ready
 * flags, the marker models then mirror those flags, and the pig models are refreshed only when
 * pigAmount differs from the count seen last time. When the base worker check yields a worker with
 * a pig farmer job, that job is pointed at this farm and reset. pigAmount is saved and loaded
 * through the save data's itemAmount.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingPigFarm : Building
{
	public int pigAmount = 0;
	public List<PigFarmPig> pigModels = new List<PigFarmPig>();
	int prevPigAmount;
	public GameObject deliveryReadyModel;
	public GameObject processReadyModel;
	public Transform pigPosition;
	public Transform processPosition;
	public Transform skinPosition;

	public int maxPigs
	{
		get
		{
			return 4;
		}
	}

	public override void Start()
	{
		base.Start();

		// Seeding prevPigAmount before the direct refresh shows the starting count at once and
		// keeps PigModelLogic from redoing the same refresh on the first Update.
		prevPigAmount = pigAmount;
		UpdatePigModels();
	}

	public override void Update()
	{
		base.Update();

		// DisableLogic runs before UpdateModels, so a disabled farm's markers are hidden in the
		// same frame its flags are cleared.
		DisableLogic();
		UpdateModels();
		PigModelLogic();
	}

	public override Character WorkerCheck()
	{
		Character worker = base.WorkerCheck();
		//If we have a worker now, notify them of this farm
		if (worker != null)
		{
			// Workers without a pig farmer job are returned unchanged and never learn about this
			// farm.
			VillagerJobPigFarmer pigFarmerJob = worker.GetComponent<VillagerJobPigFarmer>();
			if (pigFarmerJob)
			{
				pigFarmerJob.farm = this;
				pigFarmerJob.ResetJobState();
			}
		}

		return worker;
	}

	void UpdateModels()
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

		if (processReadyModel)
		{
			if (status.craftingReady == true)
			{
				processReadyModel.SetActive(true);
			}
			else
			{
				processReadyModel.SetActive(false);
			}
		}
	}

	void PigModelLogic()
	{
		// Models are touched only on a change: a pigAmount going from 2 to 3 causes one refresh,
		// and an unchanged count costs nothing.
		if (prevPigAmount != pigAmount)
		{
			UpdatePigModels();
			prevPigAmount = pigAmount;
		}
	}

	void UpdatePigModels()
	{
		//Do nothing if list is empty
		if (pigModels.Count <= 0)
		{
			return;
		}

		//Loop through and toggle them based on pig amount
		for (int i = 0; i < pigModels.Count; i++)
		{
			PigFarmPig pig = pigModels[i];
			if (pig == null)
			{
				continue;
			}
			// For example, pigAmount 2 with four models shows indices 0 and 1 and hides 2 and 3. A
			// pigAmount above the list count shows every model, and null entries are skipped.
			if (i >= pigAmount)
			{
				pig.gameObject.SetActive(false);
			}
			else
			{
				pig.gameObject.SetActive(true);
			}
		}
	}

	void DisableLogic()
	{
		//If this farm is disabled, stop crafting
		if (status.isDisabled == false)
		{
			return;
		}

		//Halt processing of items
		status.deliveryReady = false;
		status.craftingReady = false;
	}

	public override void AppendSaveData(BuildingSaveData data)
	{
		if (data == null)
		{
			return;
		}

		//Save stored pigs
		data.itemAmount = pigAmount;
	}

	public override void AppendLoadData(BuildingSaveData data)
	{
		if (data == null)
		{
			return;
		}

		// If the loaded value differs from prevPigAmount, the next PigModelLogic pass redraws the
		// pig models.
		pigAmount = data.itemAmount;
	}
}

/// <summary>
/// Idle behaviour for a single pig. A countdown timer fires a random animation trigger and a
/// possible snort, then rearms with a fresh random delay.
/// </summary>
public class PigFarmPig : MonoBehaviour
{
	public Animator animator;
	List<string> animations = new List<string> { "Rand1", "Rand2", "Rand3", "Rand4" };
	[SerializeField]
	float animTimer;
	/// <summary>
	/// Each read draws a new value between 3 and 8 seconds, so pigs drift out of step with one
	/// another.
	/// </summary>
	float animDelay
	{
		get
		{
			return Random.Range(3f, 8f);
		}
	}
	const float pigSoundChance = 50f;

	void Awake()
	{
		if (!animator)
		{
			animator = gameObject.GetComponent<Animator>();
		}
	}

	void Start()
	{
		animTimer = animDelay;
	}

	void Update()
	{
		AnimationLogic();
	}

	void PlayRandomAnim()
	{
		if (!animator || animations.Count <= 0)
		{
			return;
		}

		// The integer Random.Range excludes its upper bound, so any of the four trigger names can
		// be picked.
		animator.SetTrigger(animations[Random.Range(0, animations.Count)]);
	}

	void AnimationLogic()
	{
		if (animTimer > 0)
		{
			// Counts down with Unity's Time.deltaTime rather than TimeManager.deltaTime.
			animTimer -= Time.deltaTime;
		}
		else
		{
			PlayRandomAnim();
			PigSoundCheck();
			animTimer = animDelay;
		}
	}

	void PigSoundCheck()
	{
		if (RandomChance.ChanceCheck(pigSoundChance))
		{
			// The snort is skipped when the pig is more than 60 units from the camera transform.
			Transform effectTrans = transform;

			//Sound, only if near the camera
			if (Vector3.Distance(effectTrans.position, CameraControl.instance.myTransform.position) > 60)
			{
				return;
			}

			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("PigSnort", effectTrans.position);
		}
	}
}
