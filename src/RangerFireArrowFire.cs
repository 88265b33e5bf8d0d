/*
 * A burning ground patch. Every applyFireDelay it applies 5 of Burning to enemies of its team
 * within fireRadius and explodes any RangerBomb whose trigger radius reaches the fire. After
 * duration it detaches and stops its particles, fades its sound and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class RangerFireArrowFire : MonoBehaviour
{

	public Team team;
	public ParticleSystem fireParticles;
	public LoopingSoundEffect fireSound;
	public float fireRadius;

	private float applyFireTimer = 0.0f;



	//Variables
	private Transform myTransform;
	
	public Explosion parentExplosion;



	//Public
	public float duration = 5.0f;
	private float applyFireDelay = 0.5f;




	void Awake()
	{
		myTransform = transform;


		// Snapped to ground height with no rotation, whatever the spawning explosion's pose.
		myTransform.rotation = Quaternion.identity;
		myTransform.position = new Vector3(myTransform.position.x, 0.0f, myTransform.position.z);

		if(parentExplosion != null)
		{ team = parentExplosion.team; }
	}
	
	void Update()
	{
		DurationLogic();

		ApplyFireLogic();
	}


	void DurationLogic()
	{
		if(duration > 0.0f)
		{ duration -= TimeManager.deltaTime; }
		else
		{
			//Detach effect
			if(fireParticles != null)
			{
				fireParticles.transform.parent = null;
				
				fireParticles.Stop();
			}


			if(fireSound)
			{ fireSound.fade = true; }
			
			
			//Destroy Gameobject
			Destroy(gameObject);
		}
		
	}




	void ApplyFireLogic()
	{
		if(applyFireTimer > 0.0f)
		{ applyFireTimer -= TimeManager.deltaTime; }
		else
		{
			// The timer starts at 0, so the first Update applies fire at once, then again every
			// 0.5.
			ApplyFire();

			applyFireTimer = applyFireDelay;
		}
	}


	void ApplyFire()
	{
		List<Character> fireTargets = EntityManager.instance.GetEnemyCharacters(team);
		
		fireTargets.RemoveAll( obj => obj == null || !obj.canHit || VectorTools.FlatDistance(myTransform.position, obj.myTransform.position) > fireRadius );
		

		foreach(Character target in fireTargets)
		{
			if(target == null)
			{ continue; }


			//Apply burning 5s
			target.ApplyStatusEffect(StatusEffectType.Burning, 5.0f);
			
		}


		//World Objects Logic # Trigger Bomb
		foreach(GameObject worldObject in EntityManager.instance.worldObjects)
		{
			RangerBomb rangerBomb = worldObject.GetComponent<RangerBomb>();
			// The radii add up. At distance 6 with trigger radius 2 and fire radius 4, the check
			// is 4 <= 4, so the bomb explodes.
			if(rangerBomb != null)
			{
				//Explode when within fire radius
				if((VectorTools.FlatDistance(myTransform.position, rangerBomb.transform.position) - rangerBomb.triggerRadius) <= fireRadius)
				{ rangerBomb.Explode(); }
			}
		}


	}





}


//END
