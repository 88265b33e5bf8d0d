/*
 * Drives the ranger's bow and bomb skills. Update hides the arrow model and its charge particles
 * whenever the animator is not in one of the listed arrow animations. It also rewrites the second
 * special attack's icon, cooldown and animation depending on whether a bomb is placed, and lets
 * the player detonate that bomb with Skill2. The Shoot methods spawn arrow projectiles from their
 * muzzle transforms, the Show methods attach charge particles to the arrow model, and PlaceBomb
 * records the spawned bomb. Bow sounds are skipped beyond 30 or 60 from the camera.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class CharacterScriptRanger : CharacterScript
{

	public List<string> arrowAnimations = new List<string>();

	public GameObject arrowModel;


	public Projectile basicArrow;
	public Transform arrowShootPos;


	public Projectile fireArrow;
	public Transform fireArrowPos;
	public ParticleSystem fireArrowParticlePrefab;
	/// <summary>
	/// The fire charge particle, parented to the arrow model and destroyed whenever the model is
	/// hidden.
	/// </summary>
	private ParticleSystem spawnedFireArrowParticle;


	public Projectile powerArrow;
	public ParticleSystem powerArrowParticlePrefab;
	private ParticleSystem spawnedPowerArrowParticle;



	public RangerBomb bombPrefab;
	public Transform bombPos;
	/// <summary>
	/// Non-null while a placed bomb exists. BombSkillLogic switches the skill to detonate mode on
	/// it and clears it after detonating.
	/// </summary>
	public RangerBomb currentBomb;

	public Sprite bombSkillIcon;
	public Sprite bombSkillIconDetonate;


	public WeaponTrail weaponTrail;




	public override void Update ()
	{
		base.Update();

		ArrowModelLogic();


		BombSkillLogic();


		if(weaponTrail)
		{ weaponTrail.ShowColliderLogic(); }
	}



	/// <summary>
	/// Any positive value shows the model. Zero or less hides it and destroys the fire charge
	/// particle.
	/// </summary>
	public void ShowArrowModel (int show)
	{
		if(arrowModel == null)
		{ return; }
		
		
		//Show Model
		if(show > 0)
		{ arrowModel.SetActive(true); }
		//Destroy ParticleSystem # Hide Model
		else
		{
			arrowModel.SetActive(false);

			if(spawnedFireArrowParticle != null)
			{ Destroy(spawnedFireArrowParticle.gameObject); }
		}
		
		
	}


	/// <summary>
	/// Runs every frame, so the arrow shows only during the listed states even after ShowArrowModel
	/// turned it on.
	/// </summary>
	void ArrowModelLogic ()
	{
		if(arrowModel == null)
		{ return; }
		

		//Check character animation state
		bool isOnValidAnimation = false;
		
		// With an empty list no state can match, so the arrow model stays hidden.
		if(arrowAnimations.Count > 0)
		{
			foreach(string animationName in arrowAnimations)
			{
				if(character.charAnim.animState.IsName(animationName))
				{
					isOnValidAnimation = true;
					break;
				}
				
			}
		}
		
		
		//Invalid # Hide arrow model # Destroy ParticleSystem
		if(!isOnValidAnimation)
		{
			arrowModel.SetActive(false);
			
			if(spawnedFireArrowParticle != null)
			{ Destroy(spawnedFireArrowParticle.gameObject); }

			if(spawnedPowerArrowParticle != null)
			{ Destroy(spawnedPowerArrowParticle.gameObject); }
		}
		

	}




	//Basic Shot
	public void ShootBasicArrow ()
	{
		if(basicArrow == null || arrowShootPos == null)
		{ return; }
		
		
		Projectile projectile = Instantiate(basicArrow, arrowShootPos.position, arrowShootPos.rotation) as Projectile;
		
		projectile.character = character;
	}


	//Fire Shot
	public void ShootFireArrow ()
	{
		// A nonzero ability targetPosition is required as the aim point.
		if(character == null || fireArrow == null || fireArrowPos == null || character.equipment.ability == null || character.equipment.ability.targetPosition == Vector3.zero)
		{ return; }


		Projectile projectile = Instantiate(fireArrow, fireArrowPos.position, fireArrowPos.rotation) as Projectile;
		
		// The fire arrow takes the character's team and aims at the cast point flattened to y = 0.
		projectile.team = character.team;


		Vector3 castPos = character.equipment.ability.targetPosition;
		projectile.target = new Vector3(castPos.x, 0.0f, castPos.z);
	}


	public void ShowFireArrowParticle ()
	{
		if(fireArrowParticlePrefab == null || arrowModel == null)
		{ return; }
		
		
		if(spawnedFireArrowParticle != null)
		{ Destroy(spawnedFireArrowParticle); }
		
		spawnedFireArrowParticle = Instantiate(fireArrowParticlePrefab, fireArrowParticlePrefab.transform.position, fireArrowParticlePrefab.transform.rotation) as ParticleSystem;
		
		// Parented to the arrow model so it moves with it.
		spawnedFireArrowParticle.transform.parent = arrowModel.transform;

		spawnedFireArrowParticle.gameObject.SetActive(true);
	}




	//Power Shot
	public void ShootPowerArrow ()
	{
		if(character == null || powerArrow == null || arrowShootPos == null)
		{ return; }
		
		
		Projectile projectile = Instantiate(powerArrow, arrowShootPos.position, arrowShootPos.rotation) as Projectile;
		
		projectile.character = character;
	}


	public void ShowPowerArrowParticle ()
	{
		if(powerArrowParticlePrefab == null || arrowModel == null)
		{ return; }
		
		
		if(spawnedPowerArrowParticle != null)
		{ Destroy(spawnedPowerArrowParticle); }
		
		spawnedPowerArrowParticle = Instantiate(powerArrowParticlePrefab, powerArrowParticlePrefab.transform.position, powerArrowParticlePrefab.transform.rotation) as ParticleSystem;
		
		spawnedPowerArrowParticle.transform.parent = arrowModel.transform;
		
		spawnedPowerArrowParticle.gameObject.SetActive(true);
	}




	//Detonate Bomb
	void BombSkillLogic()
	{
		if(character.playerControl == null)
		{ return; }


		//Set special attack 2 details
		SpecialAttack bombAttack = character.playerControl.specialAttack2;
		
		
		// With a bomb out, the skill becomes a detonate. It gets the detonate icon, a cooldown
		// capped at 1 (8 drops to 1, 0.4 stays) and an empty animation name.
		if(currentBomb != null)
		{
			//Set icon to detonate
			bombAttack.icon = bombSkillIconDetonate;
			
			//Set cooldown to 1s
			if(bombAttack.cooldown > 1.0f)
			{ bombAttack.cooldown = 1.0f; }
			
			//Set animation to none
			bombAttack.animation = string.Empty;
		}
		else
		{
			//Set skill icon
			bombAttack.icon = bombSkillIcon;
			
			//Set animation to place bomb
			bombAttack.animation = "PlaceBomb";
		}
		



		//Bomb detonate logic
		if(currentBomb != null && character.status.isAlive)
		{
			//Must be player
			if(EntityManager.instance.player == character)
			{
				//Check for cooldown
				if(!bombAttack.onCooldown)
				{
					//Check for input
					if(InputManager.KeyDown(InputFunction.Skill2))
					{
						// RangerBomb.Explode also resets this skill's cooldown and destroys the
						// bomb. The reference is cleared so the skill returns to placing mode on
						// the next Update.
						currentBomb.Explode();
						
						currentBomb = null;
					}

				}
				
			}
		}
	}


	public void PlaceBomb ()
	{
		if(bombPrefab == null || bombPos == null)
		{ return; }

		
		// Random yaw of 0 to 359 whole degrees, since integer Random.Range excludes the maximum.
		RangerBomb newBomb = Instantiate(bombPrefab, bombPos.position, Quaternion.Euler(0, Random.Range(0, 360), 0)) as RangerBomb;
		
		
		newBomb.character = character;
		
		
		// Storing the bomb here is what switches the skill into detonate mode on the next Update.
		currentBomb = newBomb;
	}





	//SOUNDS
	void PlayBowArrowDrawSound(int fire = 0)
	{
		if(character.distanceFromCamera > 30.0f)
		{ return; }

		
		string sound = "BowArrowDraw";
		
		// A positive fire value picks the fire variant of the draw sound.
		if(fire > 0)
		{ sound = "BowArrowDrawFire"; }
		
		
		MasterAudio.PlaySound3DAtVector3AndForget(sound, character.myTransform.position);
	}


	void PlayBowDrawSound(int longVer = 0)
	{
		if(character.distanceFromCamera > 30.0f)
		{ return; }
		
		
		string sound = "BowDraw";
		
		// A positive longVer value picks the long draw sound.
		if(longVer > 0)
		{ sound = "BowDrawLong"; }
		
		
		MasterAudio.PlaySound3DAtVector3AndForget(sound, character.myTransform.position);
	}


	void PlayBowShootSound()
	{
		if(character.distanceFromCamera > 60.0f)
		{ return; }
		
		
		MasterAudio.PlaySound3DAtVector3AndForget("BowShoot", character.myTransform.position);
	}


	void PlayBowShootFireSound()
	{
		if(character.distanceFromCamera > 60.0f)
		{ return; }
		
		
		MasterAudio.PlaySound3DAtVector3AndForget("BowShootFire", character.myTransform.position);
	}






	void PlayPowerArrowChargeSound()
	{
		if(character.distanceFromCamera > 60.0f)
		{ return; }
		
		
		MasterAudio.PlaySound3DAtVector3AndForget("RangerPowerArrowCharge", character.myTransform.position);
	}


	void PlayPowerArrowShootSound()
	{
		if(character.distanceFromCamera > 60.0f)
		{ return; }


		MasterAudio.PlaySound3DAtVector3AndForget("RangerPowerArrowShoot", character.myTransform.position);
	}


	void PlayPlaceBombSound()
	{
		if(character.distanceFromCamera > 30.0f)
		{ return; }

		
		MasterAudio.PlaySound3DAtVector3AndForget("RangerPlaceBomb", character.myTransform.position);
	}




}


//END
