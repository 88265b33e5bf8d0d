using UnityEngine;

public class RangerBomb : ImpactObject
{
	
	public Character character;
	public Explosion explosion;
	public float triggerRadius;

	public float duration = 40.0f;




	void Start ()
	{
		//Add to world objects for explosion to detect
		EntityManager.instance.worldObjects.Add(gameObject);


		//Check for character
		if(character && explosion)
		{
			//Set explosion team & character
			explosion.team = character.team;
			explosion.hitData.character = character;
		}

	}



	void Update ()
	{
		DurationLogic();
	}




	void DurationLogic()
	{
		// If left alone, the bomb detonates after 40 scaled seconds.
		if(duration > 0.0f)
		{ duration -= TimeManager.deltaTime; }
		else
		{ Explode(); }
	}



	public void Explode()
	{
		//Show Explosion
		if(explosion)
		{
			// The explosion is unparented before being activated, so it survives the bomb being
			// destroyed.
			explosion.transform.parent = null;
			
			explosion.gameObject.SetActive(true);
		}



		//Reset cooldown
		if(character && character.playerControl)
		{ character.playerControl.specialAttack2.ResetCooldown(); }
		
		
		
		//Destroy Bomb
		Destroy(gameObject);
	}



	public override void Impact()
	{
		Explode();
	}


}


//END
