using UnityEngine;
using UnityEngine.Audio;

public class CharacterSound : MonoBehaviour {

	private Character character;

	public float voicePitch = 1f;
	public bool forcePlaySounds;
	public Transform voicePosition; //Position to play voice sounds

	public string customArmorHitSound; //Custom armor hit sound from chainmail

	//Block sound
	public CharacterBlockSoundType blockSoundType;
	public string customBlockSound; //Custom block sound

	//Footstep
	public FootstepSoundType footstepSoundType; //Type of sound for footsteps
	public PlaySoundData customFootstepSoundData; //Custom footstep sound data

	public float footstepTimer;
	private const float footstepDelay = 0.1f;
	/// <summary>
	/// Each read draws a fresh random delay between 5 and 30 seconds.
	/// </summary>
	private float idleRandomDelay{ get{return Random.Range(5f, 30f);}}
	
	//Armor movement
	public ArmorMovementSoundType armorMovementSoundType;
	public PlaySoundData customArmorMovementSound; //Custom armor movement sound data

	//Custom body fall armor sound
	public string customBodyFallArmorSound; 

	public GenericDeathSoundType genericDeathSoundType;
	public string deathSound; //Custom death sound

	public CharacterConfirmationSoundData confirmationData; //Confirmation data

	//Idle random logic
	public bool idleRandomLogic;
	public string idleRandomSound; //Custom sound for idle random logic
	private float idleRandomTimer;

	public SoundEffect bossEntranceSound;
	
	//Cached variables
	private Transform myTransform;

	//Properties
	public Transform  _voicePosition{
		// Falls back to the character's own transform when no voice position is assigned.
		get{
			if(voicePosition != null){
				return voicePosition;
			}

			return myTransform;
			}
	}

	//Awake
	private void Awake () {
		myTransform = transform;
		character = gameObject.GetComponent<Character>();
	}

	//Use this for initialization
	private void Start () {		
		//Init
		idleRandomTimer = idleRandomDelay;
	}
	
	// Update is called once per frame
	private void Update () {
		IdleRandomLogic(); //Play random sounds

		FootstepLogic(); //Footstep timer
	}

	//play weapon swing sound
	public void PlayWeaponSwingSound(WeaponSwingSoundType sType){
		//Cache variables
		bool doPlaySound = false;
		// Swing sounds play only for heroes, bosses, forced characters, or anyone targeting the
		// player, which keeps crowd fights quiet.
		if(character.traits.isHero || character.traits.isBoss || forcePlaySounds){
			doPlaySound = true;
		}

		if(EntityManager.instance.player != null && character.target == EntityManager.instance.player){
			doPlaySound = true;
		}

		if(!doPlaySound){ //Bail sound
			return;
		}

		// Even chosen characters need to be mid-attack, not stunned, and within 60 units of the
		// camera.
		if(!character.status.isAttacking || character.status.isStunned || character.distanceFromCamera > 60f){
			return;
		}

		//Play weapon swing sound
		SoundManager.PlayWeaponSwingSound(myTransform.position, sType, true);
	}

	//Play footstep sound
	public void PlayFootstepSound(){
		// Footsteps are throttled to one per 0.1 seconds; calls inside that window are dropped.
		if(footstepTimer > 0f){
			return;
		}
		SoundManager.PlayFootstepSound(footstepSoundType, character, true);

		ResetFootstepTimer();
	}

	//Main footstep timer
	private void FootstepLogic(){
		if(footstepTimer > 0f){
			// Counts down with TimeManager.deltaTime, while the idle timer below uses
			// Time.deltaTime.
			footstepTimer -= TimeManager.deltaTime;
		}
	}

	//Reset footstep timer
	public void ResetFootstepTimer(){
		footstepTimer = footstepDelay;
	}

	//Play jump sound
	public void PlayJumpSound(JumpSoundType sType){
		string sound = "JumpSmall";
		if(sType == JumpSoundType.Large){
			sound = "JumpLarge";
		}else if(sType == JumpSoundType.Huge){
			sound = "JumpHuge";
		}

		if(character.distanceFromCamera <= 60f){		
			// The armor rustle plays only if the jump sound actually started; passing 1 skips a
			// distance check already done here.
			if(DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(sound, myTransform)){
				PlayArmorMovementSound(1);
			}
		}
	}

	//Play jump land sound
	public void PlayJumpLandSound(JumpSoundType sType){
		string sound = "JumpLandSmall";
		if(sType == JumpSoundType.Large){
			sound = "JumpLandLarge";
		}else if(sType == JumpSoundType.Huge){
			sound = "JumpLandHuge";
		}

		if(character.distanceFromCamera <= 60f){
			if(DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(sound, myTransform)){
				PlayArmorMovementSound(1);
			}
		}
	}

	//Play armor movement sound
	public void PlayArmorMovementSound(int skipDistanceCheck = 0){
		// Nothing to play when there is neither an armor type nor a custom sound.
		if(armorMovementSoundType == ArmorMovementSoundType.None && customArmorMovementSound.sound == string.Empty){
			return;
		}

		// Plate movement sounds are kept to the player character only.
		if(armorMovementSoundType == ArmorMovementSoundType.Plate && !character.isPlayer){
			return;
		}

		if(skipDistanceCheck <= 0){
			float maxDist = SoundManager.GetArmorMovementDistance(armorMovementSoundType);
			// A custom sound's own camera distance replaces the distance for the armor type.
			if(customArmorMovementSound.sound != string.Empty){
				maxDist = customArmorMovementSound.cameraDistance;
			}

			if(character.distanceFromCamera > maxDist){
				return;
			}
		}

		if(customArmorMovementSound.sound != string.Empty){ //Custom sound
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(customArmorMovementSound.sound, myTransform.position);
		}else{ //Normal logic
			SoundManager.PlayArmorMovementSound(armorMovementSoundType, myTransform.position);
		}
	}

	//Play weapon drop sound
	public void PlayWeaponDropSound(WeaponDropSoundType sType){
		//Cache variables
		float distance = character.distanceFromCamera;
		bool doPlaySound = false;
		// Drop sounds play for heroes, bosses, forced characters, or anyone within 10 units; never
		// beyond 60.
		if(character.traits.isHero || character.traits.isBoss || forcePlaySounds || distance < 10f){
			doPlaySound = true;
		}

		if(!doPlaySound || distance > 60f){ //Bail sound
			return;
		}
		
		SoundManager.PlayWeaponDropSound(sType, myTransform.position);
	}

	//Play body fall sound
	public void PlayBodyFallSound(BodyFallSoundType sType){
		//Cache variables
		float distance = character.distanceFromCamera;
		bool doPlaySound = false;
		// Same rule as weapon drops but with a 20 unit close range.
		if(character.traits.isHero || character.traits.isBoss || forcePlaySounds || distance < 20f){
			doPlaySound = true;
		}

		if(!doPlaySound || distance > 60f){ //Bail sound
			return;
		}

		//Get volume
		float vol = 0.6f;
		// The player, bosses and forced characters fall at full volume; everyone else at 0.6.
		if(character.isPlayer || character.traits.isBoss || forcePlaySounds){
			vol = 1f;
		}

		//Play body fall sound
		string sound = string.Empty;
		if(sType == BodyFallSoundType.Small){
			sound = "BodyFallSmall";
		}else if(sType == BodyFallSoundType.Large){
			sound = "BodyFallLarge";
		}else if(sType == BodyFallSoundType.Huge){
			sound = "BodyFallHuge";
		}

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(sound, myTransform.position, vol);

		//Play armor fall sound
		if(armorMovementSoundType != ArmorMovementSoundType.None || customBodyFallArmorSound != string.Empty){
			string armorSound = string.Empty;
			// A custom armor fall sound overrides the plate sounds.
			if(customBodyFallArmorSound != string.Empty){
				armorSound = customBodyFallArmorSound;
			}else if(armorMovementSoundType == ArmorMovementSoundType.Plate){
				armorSound = "BodyFallArmorPlate";
			}else if(armorMovementSoundType == ArmorMovementSoundType.PlateLarge){
				armorSound = "BodyFallArmorPlateLarge";
			}

			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(armorSound, myTransform.position, vol);
		}
	}

	//Play ground stab sound
	public void PlayGroundStabSound(){	
		if(character.distanceFromCamera > 60f){
			return;
		}

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("GroundStab", myTransform.position);
	}

	//Play ground stab pull sound
	public void PlayGroundStabPullSound(){	
		if(character.distanceFromCamera > 60f){
			return;
		}

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("GroundStabPull", myTransform.position);
	}

	//Play death sound
	public void PlayDeathSound(){
		// Boss deaths play at any distance; other deaths only within 60 units.
		if(!character.traits.isBoss && character.distanceFromCamera > 60f){
			return;
		}

		//Bail sound
		if(_voicePosition == null){
			return;
		}

		//Play sound
		string sound = string.Empty;

		// A custom death sound takes priority over the generic type.
		if(deathSound != string.Empty){
			sound = deathSound;
		}else if(genericDeathSoundType == GenericDeathSoundType.Male){
			sound = "DeathMale";
		}else if(genericDeathSoundType == GenericDeathSoundType.Female){
			sound = "DeathFemale";
		}else if(genericDeathSoundType == GenericDeathSoundType.Horse){
			sound = "DeathHorse";
		}

		if(sound != string.Empty){
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(sound, _voicePosition);
		}
	}

	//Idle random logic
	private void IdleRandomLogic(){
		// The timer is frozen, not reset, while disabled, paused, in combat or dead.
		if(!idleRandomLogic || idleRandomSound == string.Empty || TimeManager.instance.timeScale <= 0f || character.status.isInCombat || !character.status.isAlive){
			return;
		}

		if(idleRandomTimer > 0f){
			idleRandomTimer -= Time.deltaTime;
		}else{
			PlayIdleRandomSound();
			// A new random delay is drawn after every idle sound.
			idleRandomTimer = idleRandomDelay;
		}
	}

	//Play idle random sound
	public void PlayIdleRandomSound(){
		// Idle sounds use a shorter 30 unit range than other unit sounds.
		if(character.distanceFromCamera > 30f || idleRandomSound == string.Empty || _voicePosition == null){
			return;
		}

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(idleRandomSound, _voicePosition);
	}

}
