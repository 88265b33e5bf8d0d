/*
 * Drives a temporary townsperson through a state machine. Each frame Update sets animator layers,
 * held props and move speed from jobState. While the resident is alive and out of combat, it also
 * plays timed random animations and voice lines, then runs the handler for the current state.
 * Every return state calls ReturnHome, which walks to the housing entrance and destroys the object
 * on arrival or when no path exists; ResetJobState switches to Return for this. marketShopPos is
 * the shared roam target for market, tavern and house idling, with Vector3.zero meaning none, and
 * decideActionTimer doubles as the model index and the voice split.
 */
using System.Collections.Generic;
using UnityEngine;

public class VillagerJobResident : VillagerJob
{

	/// <summary>
	/// Home whose entrance ReturnHome walks to; while it is null ReturnHome does nothing and the
	/// house idle roam target stays Vector3.zero.
	/// </summary>
	public BuildingHousing housing;
	public ResidentJobState jobState;
	//RANDOM CHARACTERS=============================

	//models
	public List<GameObject> characterModels = new List<GameObject>();
	public GameObject bucketEmptyModel;
	public GameObject bucketFullModel;
	public GameObject aleMugModel;
	public GameObject babyModel;
	/// <summary>
	/// True while decideActionTimer is at most 1, so model indices 0 and 1 use the male sounds;
	/// StartHouseIdle sets 2 to 4, so baby holders use the female sounds.
	/// </summary>
	bool isMale
	{
		get
		{
			if (decideActionTimer > 1f)
			{
				return false;
			}
			return true;
		}
	}
	//male character and female character, using decideActionTimer as the split point
	//=================================================

	//timers
	float playAnimationTimer;
	float playSoundTimer;
	/// <summary>
	/// Each read draws a new value, so every reload of the animation timer gets a fresh 8 to 16
	/// delay.
	/// </summary>
	float playAnimationDelay
	{
		get
		{
			return UnityEngine.Random.Range(8f, 16f);
		}
	}
	float playSoundDelay
	{
		get
		{
			return UnityEngine.Random.Range(8f, 16f);
		}
	}
	/// <summary>
	/// Shorter delay while fleeing an invasion, so screams repeat every 4 to 8 instead of 8 to 16.
	/// </summary>
	float playSoundDelayInvade
	{
		get
		{
			return UnityEngine.Random.Range(4f, 8f);
		}
	}
	/// <summary>
	/// Roam period for house idle and tavern drinking; a new spot is picked each time it runs out.
	/// </summary>
	float houseIdleRoamDelay
	{
		get
		{
			return UnityEngine.Random.Range(6f, 12f);
		}
	}
	//

	//misc
	Vector3 marketShopPos;
	/// <summary>
	/// Set by StartHouseIdle and saved in miscBool; it shows the baby model, weights animator layer
	/// 1, keeps layer 4 off and selects baby animations and sounds.
	/// </summary>
	public bool babyHolder;
	//

	//=========================
	public ResidentRandomAnimationData randomAnimData;
	//

	//=========================

	public override void Start()
	{
		base.Start();
		InitModel();
		// Timers start full, so the first random animation and sound do not fire on spawn.
		playAnimationTimer = playAnimationDelay;
		playSoundTimer = playSoundDelay;
	}

	public override void Update()
	{
		base.Update();

		ResidentDisableLogic();
		NullHomeCheck();
		// Visuals and speed run every frame, even in combat, so props and layers follow jobState
		// wherever it was changed.
		AnimatorLogic();
		ModelLogic();
		SpeedLogic();

		if (!character.status.isInCombat && character.status.isAlive)
		{
			JobLogic();
		}
	}

	void JobLogic()
	{
		//Utility logic
		RandomAnimationLogic();
		RandomSoundLogic();
		// Checked before the dispatch, so an invasion overrides any active errand in the same
		// frame and keeps overriding it while the attack lasts.
		if (InvasionManager.instance.attackInProgress)
		{
			jobState = ResidentJobState.InvadeRunHome;
		}


		//job states
		if (jobState == ResidentJobState.Return)
		{
			ReturnLogic();
		}
		else if (jobState == ResidentJobState.InvadeRunHome)
		{
			InvadeRunHomeLogic();
		}
		else if (jobState == ResidentJobState.HouseIdle)
		{
			HouseIdleLogic();
		}
		else if (jobState == ResidentJobState.BuildingGo)
		{
			BuildingGoLogic();
		}
		else if (jobState == ResidentJobState.MarketGo)
		{
			MarketGoLogic();
		}
		else if (jobState == ResidentJobState.MarketShop)
		{
			MarketShopLogic();
		}
		else if (jobState == ResidentJobState.MarketReturn)
		{
			MarketReturnLogic();
		}
		else if (jobState == ResidentJobState.WellGo)
		{
			WellGoLogic();
		}
		else if (jobState == ResidentJobState.WellReturn)
		{
			WellReturnLogic();
		}
		else if (jobState == ResidentJobState.TavernDrink)
		{
			TavernDrinkLogic();
		}
		else if (jobState == ResidentJobState.TavernReturn)
		{
			TavernReturnLogic();
		}
	}

	void InitModel()
	{
		// Floors decideActionTimer to pick the model, so a value from InitRandomValues only counts
		// if it is set before Start runs this; e.g. 2 keeps characterModels[2] and destroys the
		// rest.
		int modelIndex = Mathf.FloorToInt(decideActionTimer);        
		if (characterModels.Count > 0)
		{
			for (int i = 0; i < characterModels.Count; i++)
			{
				if (i != modelIndex && characterModels[i] != null)
				{
					// Unused models are destroyed rather than hidden; their list entries then
					// compare equal to null in Unity and are skipped.
					Destroy(characterModels[i]);
				}
				else if (i == modelIndex && characterModels[i] != null)
				{
					characterModels[i].SetActive(true);
				}
			}
		}
	}

	public void InitRandomValues()
	{
		//Get a random number between zero and the characterModels.Count, we can use an int cast for this
		decideActionTimer = UnityEngine.Random.Range(0, characterModels.Count);
        
		//set pitch
		if (character.charSound)
		{
			if (isMale)
			{
				character.charSound.voicePitch = UnityEngine.Random.Range(0.9f, 1.1f);
			}
			else
			{   
				character.charSound.voicePitch = UnityEngine.Random.Range(0.9f, 1.2f);
			}
		}
	}

	//RETURN(home)===========================

	private void ReturnLogic()
	{
		ReturnHome();
	}

	private void ReturnHome()
	{
		if(housing == null)
		{
			return;
		}

		// Distance is measured before the move request, so arrival is judged on this frame's
		// position.
		float dist = character.DistanceFromPosition(housing.entrancePosition);
		Vector3 pos = housing.entrancePosition;
		bool pathValid = character.charAI.MoveToPosition(housing.entrancePosition);
        
		//no path, or done!
		if (!pathValid || dist <= 0.5f)
		{
			Destroy(this.gameObject);
		}
	}

	//BUILDING GO====================

	//moves to an assigned building
	private void GoToBuilding(Building building)
	{
		// A missing target or path sends the resident home through Return instead of destroying it
		// on the spot.
		if (building == null)
		{
			ResetJobState();
			return;
		}

		Vector3 pos = building.entrancePosition;
		float dist = character.DistanceFromPosition(pos);
		bool pathValid = character.charAI.MoveToPosition(pos);
        
		//no path
		if (!pathValid)
		{
			ResetJobState();
			return;
		}
        
		//done!
		if (dist <= 0.5f)
		{
			//special logic for chance to go into a bar
			//as a dude
			if (building.typeReference == BuildingType.Tavern && isMale && RandomChance.ChanceCheck(80f))
			{
				// At a tavern a male passing ChanceCheck(80f) stays to drink; otherwise
				// ChanceCheck(20f) decides between walking home through Return and vanishing at
				// the door.
				TransitionToTavernDrink();
			}
			//random chance to go back home
			else if (RandomChance.ChanceCheck(20f))
			{
				ResetJobState();
			}
			//done
			else
			{
				Destroy(this.gameObject);
			}
		}
	}

	private void BuildingGoLogic()
	{
		// pickUpBuilding comes from the base job; if it is null, GoToBuilding resets to Return.
		GoToBuilding(pickUpBuilding);
	}

	//INVASION=======================

	private void InvadeRunHomeLogic()
	{
		// Normal delays run 8 to 16, so any timer above 8 is cut into the 4 to 8 invasion range,
		// bringing the first scream forward; e.g. 14 left becomes at most 8.
		if (playSoundTimer > 8f)
		{
			playSoundTimer = playSoundDelayInvade;
		}
		ReturnHome();
	}

	//HOUSE IDLE=======================

	private void HouseIdleLogic()
	{
		// jobProgress counts down the current roam period before a new choice is made.
		if (jobProgress > 0f)
		{
			jobProgress -= TimeManager.deltaTime;
		}
		else
		{
			//random chance to go back home
			if (RandomChance.ChanceCheck(30f))
			{
				// Ending the idle goes through Return, which walks to the entrance and destroys
				// the object.
				ResetJobState();
				return;
			}
			else
			{
				marketShopPos = GetRandomHouseIdlePos();
				jobProgress = houseIdleRoamDelay;
			}
		}
        
		//roam to location
		if (marketShopPos != Vector3.zero)
		{
			// A failed position lookup leaves Vector3.zero, so the resident stands still until the
			// next pick.
			character.charAI.MoveToPosition(marketShopPos);
            
			//done
			if (character.DistanceFromPosition(marketShopPos) <= 0.5f)
			{
				// Clearing the target stops further move requests until the timer expires and a
				// new spot is drawn.
				marketShopPos = Vector3.zero;
			}
		}
	}

	private Vector3 GetRandomHouseIdlePos()
	{
		if(housing == null)
		{
			return Vector3.zero;
		}

		//house idle IS the building so you can just grab the targets
		if (housing.harvestPositions.Count > 0)
		{
			// Only the first harvest position serves as the idle area, unlike the market, which
			// picks one at random.
			Transform target = housing.harvestPositions[0];
            
			if (target != null)
			{
				Vector3 randPos = VectorTools.GetRandomPosInTransform(target);
				// Height is zeroed before snapping the point onto the navigation mesh.
				return CharacterAI.GetNavPos(new Vector3(randPos.x,0,randPos.z));
			}
		}
        
		return Vector3.zero;
	}

	public void StartHouseIdle()
	{
		// Sets the roam timer and first target at once; jobState is not changed here.
		jobProgress = houseIdleRoamDelay;
		marketShopPos = GetRandomHouseIdlePos();
		decideActionTimer = UnityEngine.Random.Range(2f, 4f);
		babyHolder = true;
	}

	//WELL GO=======================

	private void WellGoLogic()
	{
		if (pickUpBuilding == null)
		{
			ResetJobState();
			return;
		}

		// Target is 1.7 units from the well center on the resident's side, recomputed every frame
		// as it walks.
		Vector3 pos = GetClosestWellPosition(pickUpBuilding);
        
		//no valid position
		if (pos == Vector3.zero)
		{
			ResetJobState();
			return;
		}

		float dist = character.DistanceFromPosition(pos);
		bool pathValid = character.charAI.MoveToPosition(pos);
        
		//no path
		if (!pathValid)
		{
			ResetJobState();
			return;
		}

		//done!
		if (dist <= 0.5f)
		{
			// ResetJobState zeroes progress and refreshes the nav agent; its Return state is then
			// replaced by WellReturn, which shows the full bucket and walks home.
			ResetJobState();

			// Instant turn, so the fill animation plays facing the well.
			character.charMove.TurnTowardsPositionInstant(pos);

			if (character.animator)
			{
				character.animator.SetTrigger("FillBucket");
			}

			jobState = ResidentJobState.WellReturn;
		}
	}

	//WELL RETURN=======================

	private void WellReturnLogic()
	{
		ReturnHome();
	}

	//UTILITY====================

	Vector3 GetClosestWellPosition(Building well)
	{
		if (well == null)
		{
			return Vector3.zero;
		}

		// Example: resident at (5,0,0) and well center at (0,0,0) give direction (1,0,0) and a
		// result of (1.7,0,0).
		Vector3 directionFromBuilding = (character.myTransform.position - well.centerPosition).normalized;
		Vector3 multipliedDirection = directionFromBuilding * 1.7f;
		return well.centerPosition + multipliedDirection;
	}

	//MARKET GO=======================

	private void MarketGoLogic()
	{
		if (pickUpBuilding == null)
		{
			ResetJobState();
			return;
		}
		bool foundPath = character.charAI.MoveToPosition(pickUpBuilding.entrancePosition);
        
		//no path
		if (!foundPath)
		{
			ResetJobState();
			return;
		}
        
		//done!
		if (character.tile != null && character.tile.building == pickUpBuilding)
		{
			// Arrival means standing on a tile of the market building, not a distance check; the
			// reset clears jobProgress before MarketShop begins.
			ResetJobState();
			jobState = ResidentJobState.MarketShop;
			//do tick immediately
			MarketShopTick(true);
		}
	}

	//MARKET SHOP=======================

	private void MarketShopLogic()
	{
		if(pickUpBuilding == null)
		{
			ResetJobState();
			return;
		}

		// When the countdown ends, MarketShopTick either draws a new roam or switches to
		// MarketReturn, and in that case the rest of this frame is skipped.
		if (jobProgress > 0f)
		{
			jobProgress -= TimeManager.deltaTime;
		}
		else
		{
			MarketShopTick();

			if(jobState != ResidentJobState.MarketShop)
			{
				return;
			}
		}
        
        
        
		//roam to location
		if (marketShopPos != Vector3.zero)
		{
			character.charAI.MoveToPosition(marketShopPos);
            
			//done
			if (character.DistanceFromPosition(marketShopPos) <= 0.5f)
			{
				marketShopPos = Vector3.zero;
			}
		}
		else
		{
			// With no roam target the resident faces the market center until the next tick.
			character.charMove.TurnTowardsPosition(pickUpBuilding.centerPosition, character.stats.turnSpeed);
		}
	}

	//MARKET RETURN=======================

	private void MarketReturnLogic()
	{
		ReturnHome();
	}

	//Called from MarketShopLogic
	private void MarketShopTick(bool start = false)
	{
		//alter state, has a chance to go back home
		if (!start && RandomChance.ChanceCheck(30f))
		{
			// The start flag skips this roll, so the first tick on arrival always roams; later
			// ticks leave when ChanceCheck(30f) passes.
			ResetJobState();
			jobState = ResidentJobState.MarketReturn;
		}
		//do another roam around
		else
		{
			// Each roam lasts 10 to 20 before the next tick.
			jobProgress = UnityEngine.Random.Range(10f, 20f);
			marketShopPos = GetRandomMarketShopPos();
		}
	}

	private Vector3 GetRandomMarketShopPos()
	{
		if (pickUpBuilding == null)
		{
			return Vector3.zero;
		}

		if (pickUpBuilding.harvestPositions.Count > 0)
		{
			// The int Range excludes its upper bound, so any harvest position can be chosen and
			// the index stays valid.
			Transform target = pickUpBuilding.harvestPositions[UnityEngine.Random.Range(0, pickUpBuilding.harvestPositions.Count)];
            
			if(target != null)
			{
				Vector3 randPos = VectorTools.GetRandomPosInTransform(target);
				return CharacterAI.GetNavPos(new Vector3(randPos.x,0,randPos.z));
			}
		}
        
		return Vector3.zero;
	}

	//TAVERN DRINK=======================

	private void TavernDrinkLogic()
	{
		// Same countdown as house idle, but leaving goes to TavernReturn, so the mug and tavern
		// layer stay on for the walk home.
		if (jobProgress > 0f)
		{
			jobProgress -= TimeManager.deltaTime;
		}
		else
		{
			//random chance to go back home
			if (RandomChance.ChanceCheck(30f))
			{
				ResetJobState();
				jobState = ResidentJobState.TavernReturn;
				return;
			}
			else
			{
				marketShopPos = GetRandomTavernPos();
				jobProgress = houseIdleRoamDelay;
			}
		}
        
		//roam to location
		if (marketShopPos != Vector3.zero)
		{
			character.charAI.MoveToPosition(marketShopPos);
            
			//done
			if (character.DistanceFromPosition(marketShopPos) <= 0.5f)
			{
				marketShopPos = Vector3.zero;
			}
		}
	}

	private void TransitionToTavernDrink()
	{
		ResetJobState();
		jobState = ResidentJobState.TavernDrink;
		// Timer and first spot are set together, so drinking starts with a target instead of
		// waiting for the countdown.
		jobProgress = houseIdleRoamDelay;
		marketShopPos = GetRandomTavernPos();
	}

	//TAVERN RETURN========================

	private void TavernReturnLogic()
	{
		ReturnHome();
	}

	private Vector3 GetRandomTavernPos()
	{
		//still inside a building so it uses the same method as the market
		return GetRandomMarketShopPos();
	}

	//RANDOM ANIMATION LOGIC===============

	private void RandomAnimationLogic()
	{
		// Counts down with TimeManager.deltaTime, whereas the sound timer uses Time.deltaTime
		// gated on timeScale.
		if (playAnimationTimer > 0f)
		{
			playAnimationTimer -= TimeManager.deltaTime;
		}
		else
		{
			PlayRandomAnimation();
			playAnimationTimer = playAnimationDelay;
		}
	}

	private void PlayRandomAnimation()
	{
		string toPlay = string.Empty;
		List<string> possibleAnims = new List<string>();
		// babyHolder takes priority over the job state; states without a list leave possibleAnims
		// empty and nothing plays.
		if(babyHolder)
		{
			possibleAnims.AddRange(randomAnimData.babyHolder);
		}
		else if(jobState == ResidentJobState.TavernDrink || jobState == ResidentJobState.TavernReturn)
		{
			possibleAnims.AddRange(randomAnimData.tavern);
		}
		else if(jobState == ResidentJobState.MarketShop)
		{
			possibleAnims.AddRange(randomAnimData.marketShop);
		}

		//pick a final one
		if(possibleAnims.Count > 0)
		{
			toPlay = possibleAnims[Random.Range(0,possibleAnims.Count)];
		}

		//play it
		if(toPlay != string.Empty && !character.status.isAttacking && character.animator)
		{
			// Skipped while attacking, so a random trigger never starts during an attack.
			character.animator.SetTrigger(toPlay);
		}
	}

	//RANDOM SOUND LOGIC==================

	private void RandomSoundLogic()
	{
		if (playSoundTimer > 0f)
		{
			// Uses Unity's Time.deltaTime, but only while TimeManager.instance.timeScale is above
			// zero, so a paused game freezes the countdown.
			if (TimeManager.instance.timeScale > 0f)
			{
				playSoundTimer -= Time.deltaTime;
			}
		}
		else
		{
			PlayRandomSound();
			// The delay is chosen after playing, so during an invasion screams repeat every 4 to 8
			// and other states every 8 to 16.
			if(jobState == ResidentJobState.InvadeRunHome)
			{
				playSoundTimer = playSoundDelayInvade;
			}
			else
			{
				playSoundTimer = playSoundDelay;
			}
		}
	}

	private void PlayRandomSound()
	{
		// Without a voice transform no voice sound plays at all.
		if (character.charSound.voicePosition == null)
		{
			return;
		}

		bool useMale = isMale;
		string soundName = string.Empty;
		float pitch = character.charSound.voicePitch;
		float distanceNeeded = 30f;

		// Priority order: invasion scream, then tavern sounds, then baby, then gibberish by
		// isMale; screams carry to 60 units from the camera, everything else to 30.
		if(jobState == ResidentJobState.InvadeRunHome)
		{
			distanceNeeded = 60f;
			if (useMale)
			{
				soundName = "ResidentScreamMale";
			}
			else
			{
				soundName = "ResidentScreamFemale";
			}
		}
		else if(jobState == ResidentJobState.TavernDrink || jobState == ResidentJobState.TavernReturn)
		{
			if (RandomChance.ChanceCheck(60f))
			{
				soundName = "ResidentGibberishDrunk";
			}
			else
			{
				soundName = "ResidentBurp";
				pitch = 1f;//normalize pitch
			}
		}
		else if (babyHolder)
		{
			soundName = "ResidentBaby";
			pitch = 1f;//normalize pitch
		}
		else if (useMale)
		{
			soundName = "ResidentGibberishMale";
		}
		else
		{   
			soundName = "ResidentGibberishFemale";
		}

		//is valid sound
		if(soundName != string.Empty)
		{
			// Sounds beyond the distance limit are skipped rather than played quietly.
			if(character.distanceFromCamera <= distanceNeeded)
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(soundName, character.charSound.voicePosition, 1f, pitch);
			}
		}
	}
	/// <summary>
	/// Plays on the voice transform and follows it; skipped beyond 30 units from the camera.
	/// </summary>
	private void PlayDrinkSound()
	{
		if (character.charSound.voicePosition == null || character.distanceFromCamera > 30f)
		{
			return;
		}
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("ResidentDrink", character.charSound.voicePosition, 1f);
	}

	private void PlayFillBucketSound()
	{
		if (bucketFullModel == null || character.distanceFromCamera > 30f)
		{
			return;
		}
		// The splash is placed at the full bucket's position at the moment of the call and does
		// not follow it.
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("TannerSplash", bucketFullModel.transform.position, 1f);
	}

	//ANIMATOR LOGIC===============

	private void AnimatorLogic()
	{
		// Layers: 1 is baby holding, 2 is the bucket, 3 is the tavern and 4 is running home; each
		// weight is set to 1 or 0 every frame, so no layer lingers after a state change.
		Animator animator = character.animator;
		if(animator == null)
		{
			return;
		}

		//baby
		if (babyHolder)
		{
			animator.SetLayerWeight(1,1f);
		}
		else
		{
			animator.SetLayerWeight(1,0f);
		}

		//fill empty bucket empty or holding full bucket
		//well
		if (jobState == ResidentJobState.WellGo || jobState == ResidentJobState.WellReturn)
		{
			animator.SetLayerWeight(2,1f);
		}
		else
		{
			animator.SetLayerWeight(2,0f);
		}

		//tavern
		if (jobState == ResidentJobState.TavernDrink || jobState == ResidentJobState.TavernReturn)
		{
			animator.SetLayerWeight(3,1f);
		}
		else
		{
			animator.SetLayerWeight(3,0f);
		}

		//invade (baby cant run fast)
		if (jobState == ResidentJobState.InvadeRunHome && !babyHolder)
		{
			// Baby holders keep layer 4 off, even during an invasion.
			animator.SetLayerWeight(4,1f);
		}
		else
		{
			animator.SetLayerWeight(4,0f);
		}
	}

	//MODEL LOGIC===============

	private void ModelLogic()
	{
		// Each prop is shown only in its own state and hidden otherwise, every frame.
		if (bucketEmptyModel)
		{
			if (jobState == ResidentJobState.WellGo)
			{
				bucketEmptyModel.SetActive(true);
			}
			else
			{
				bucketEmptyModel.SetActive(false);
			}
		}
		if (bucketFullModel)
		{
			if (jobState == ResidentJobState.WellReturn)
			{
				bucketFullModel.SetActive(true);
			}
			else
			{
				bucketFullModel.SetActive(false);
			}
		}
		if (babyModel)
		{
			if (babyHolder)
			{
				babyModel.SetActive(true);
			}
			else
			{
				babyModel.SetActive(false);
			}
		}
		if (aleMugModel)
		{
			if (jobState == ResidentJobState.TavernDrink || jobState == ResidentJobState.TavernReturn)
			{
				aleMugModel.SetActive(true);
			}
			else
			{
				aleMugModel.SetActive(false);
			}
		}
	}

	//SPEED LOGIC===============

	private void SpeedLogic()
	{
		if (jobState == ResidentJobState.InvadeRunHome)
		{
			// baseMoveSpeed is overwritten every frame: 5 while fleeing, 2 otherwise.
			character.stats.baseMoveSpeed = 5f;
		}
		else
		{
			character.stats.baseMoveSpeed = 2f;
		}
	}

	//STATE + GENERAL HELPERS

	public void ResetJobState()
	{
		jobProgress = 0f;
		// Return leads through ReturnHome to destruction, so resetting a resident ends its outing
		// rather than leaving it idle.
		jobState = ResidentJobState.Return;
		RefreshNavAgent();
	}

	//DATA===========================================

	public override VillagerJobData GetData()
	{
		VillagerJobData data = base.GetData();
        
		if (data == null)
		{
			return null;
		}

		// The state is stored as its int value, with babyHolder in miscBool.
		data.jobState = (int)jobState;

		//utility
		data.miscBool = babyHolder;

		return data;
	}

	public override void ApplyData(VillagerJobData data)
	{
		if (data == null)
		{
			return;
		}

		base.ApplyData(data);

		//utility
		babyHolder = data.miscBool;

		//job states
		int enumCount = System.Enum.GetValues(typeof(ResidentJobState)).Length;
		// Values above the number of enum members are ignored, and jobState keeps its current
		// value.
		if (enumCount >= data.jobState)
		{
			jobState = (ResidentJobState)data.jobState;
		}
	}
	//============================================
}
