/*
 * Adds the paladin's infuse buff, holy sword and holy strength explosion. Infuse starts a 10-unit
 * timer that Update counts down. While it runs, incoming damage is halved, outgoing damage is
 * raised, the Infused animator bool is set, and the infuse particles and looping sound play.
 * SpawnHolySword and SpawnHolyExplosion instantiate prefabs and give them this character so their
 * hits are credited to it. The sound methods skip playback when the character is more than 60 from
 * the camera.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterScriptPaladin : CharacterScript
{

	public float infuseTimer = 0;
	public bool infused = false;
	public ParticleSystem infuseEffect;
	public Transform infuseEffectFollowPos;
	private Transform infuseEffectTrans;
	public ParticleSystem infuseHitEffect;

	public PaladinHolySword holySword;

	public ParticleSystem holySwordEffect;

	public Explosion holyStrengthExplosion;
	public GameObject holyStrengthExplosionEffect;
	public Transform holyStrengthEffectPos;


	public LoopingSoundEffect infuseSoundLoop;
	public WeaponTrail swordTrail;




	void Awake ()
	{
		infuseEffectTrans = infuseEffect.transform;
	}


	public override void Update ()
	{
		base.Update();


		InfuseLogic();
		

		if(swordTrail)
		{ swordTrail.ShowColliderLogic(); }


		SoundLogic();
	}


	public void SpawnHolySword ()
	{
		if(character == null || character.equipment.ability == null || holySword == null)
		{ return; }


		// Placed at the equipped ability's targetPosition with this character's rotation.
		PaladinHolySword paladinSword = Instantiate(holySword, character.equipment.ability.targetPosition, transform.rotation) as PaladinHolySword;

		paladinSword.character = character;
	}


	public void SpawnHolyExplosion ()
	{
		if(holyStrengthExplosion == null || character == null)
		{ return; }
		
		
		Explosion explosion = Instantiate(holyStrengthExplosion, transform.position, transform.rotation) as Explosion;
		
		explosion.hitData.character = character;


		if(holyStrengthEffectPos && holyStrengthExplosionEffect)
		{ Instantiate(holyStrengthExplosionEffect, holyStrengthEffectPos.position, transform.rotation); }
	}



	public void HolySwordEffect ()
	{
		if(holySwordEffect)
		{ holySwordEffect.Play(); }
	}




	public void Infuse ()
	{
		// Only the timer is set here, and InfuseLogic re-derives infused from it each frame.
		// Calling again refreshes the buff to a full 10 instead of stacking.
		infuseTimer = 10.0f;
		infused = true;
	}


	void InfuseLogic ()
	{
		//Infuse logic
		if(infuseTimer > 0.0f)
		{
			infuseTimer -= TimeManager.deltaTime;

			infused = true;
		}
		else
		{ infused = false; }


		//Set animator bool to show shield particle
		if(character && character.animator)
		{ character.animator.SetBool("Infused", infused); }



		//Show infuse effect
		if(infuseEffect != null)
		{
			//Follow position
			if(infuseEffectFollowPos && infuseEffectTrans)
			{ infuseEffectTrans.position = infuseEffectFollowPos.position; }



			//Play effect when infused
			if(infused)
			{
				if(!infuseEffect.isPlaying)
				{ infuseEffect.Play(); }
			}
			//Stop effect when not infused
			else
			{
				if(infuseEffect.isPlaying)
				{ infuseEffect.Stop(); }
			}
			
			
		}


	}


	/// <summary>
	/// Halves incoming damage while infused, so 20 becomes 10. Always returns true.
	/// </summary>
	public override bool OnHit (HitResult hitResult = null)
	{
		//50% Resist when infused
		if(hitResult != null && infused)
		{ hitResult.damage.damage *= 0.5f; }
		

		return true;
	}


	public override void OnDoHit (HitData hitData, Character hitChar = null)
	{		
		if(character == null || hitData == null)
		{ return; }
		

		//1.5x Damage 
		if(infused)
		{
			//2.5x Shield Bash knockback
			if(hitData.weaponCollider != null && hitData.weaponCollider == character.equipment.weaponColliders[1])
			{
				// weaponColliders[1] is treated as the shield bash collider. Its knockback and
				// poise rise 2.5x, so knockback 4 becomes 10.
				hitData.hitDamage.knockback *= 2.5f;
				hitData.hitDamage.poise *= 2.5f;
			}


			// Every infused hit deals 1.5x damage, so 10 becomes 15, on top of any shield bash
			// boost.
			hitData.hitDamage.damage *= 1.5f;

			
			//Spawn Infuse hit effect
			if(infuseHitEffect != null && hitData.hitPosition != Vector3.zero)
			{ Instantiate(infuseHitEffect, hitData.hitPosition, Quaternion.identity); }
		}


	}




	void PlayHolySwordStartSound()
	{
		if(character.distanceFromCamera > 60.0f)
		{ return; }
		
		
		MasterAudio.PlaySound3DFollowTransformAndForget("PaladinHolySwordStart", character.myTransform);
	}


	void PlayInfuseStartSound()
	{
		if(character.distanceFromCamera > 60.0f)
		{ return; }


		MasterAudio.PlaySound3DFollowTransformAndForget("PaladinInfuseStart", character.myTransform);
	}


	void PlayInfuseExplosionSound()
	{
		if(character.distanceFromCamera > 60.0f)
		{ return; }
		
		
		MasterAudio.PlaySound3DFollowTransformAndForget("PaladinInfuseExplosion", character.myTransform);
	}




	void SoundLogic()
	{
		//Loop infuse sound
		if(infuseSoundLoop)
		{
			// Once infused is false, the loop's fade flag is set rather than calling Stop.
			if(infused)
			{
				if(!infuseSoundLoop.isPlaying)
				{ infuseSoundLoop.Play(); }
			}
			else
			{ infuseSoundLoop.fade = true; }
		}


	}



}


//END
