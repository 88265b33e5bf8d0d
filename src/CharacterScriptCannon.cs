/*
 * FireArtillery logs a message and returns early if there is no cannonball prefab, no target
 * position or the owning character is in combat. Otherwise it scatters the aim point and spawns a
 * cannonball projectile aimed at it. The projectile is owned by the Character found on this
 * GameObject in Awake.
 */
using UnityEngine;

public class CharacterScriptCannon : MonoBehaviour
{

	public Character character;
	public Transform firePosition;
	public Projectile cannonBall;




	void Awake ()
	{

		//Get Parent Character
		character = gameObject.GetComponent<Character>();

	}

	void Start ()
	{

	}


	
	void Update ()
	{

	}
	
	
	public void FireArtillery ()
	{
		Debug.Log("FIRE!!!");

		Vector3 targetPosition = Vector3.zero;

		//Return if no cannon ball # Return if no target position
		if(cannonBall == null || targetPosition == Vector3.zero)
		{ return; }

		//Return if character in combat
		if(character != null && character.status.isInCombat)
		{ return; }

		//Randomize target position
		float targetDistance = Vector3.Distance(transform.position, targetPosition);

		// The scatter radius is a quarter of the distance, kept within 5 to 50. For example, a
		// target 40 away gives radius 10 and a vertical allowance of 1.
		float randomRadius = Mathf.Clamp(targetDistance * 0.25f, 5.0f, 50.0f);
		float randomYOffset = Mathf.Clamp(randomRadius * 0.1f, 0.0f, 5.0f);


		Vector3 randomizedTargetPosition = targetPosition + Random.insideUnitSphere * randomRadius;

		// Height stays between the target's y minus at most 2 and the target's y plus the
		// allowance.
		targetPosition = new Vector3(randomizedTargetPosition.x, Mathf.Clamp(randomizedTargetPosition.y, targetPosition.y - Mathf.Clamp(randomYOffset, 0.0f, 2.0f), targetPosition.y + randomYOffset), randomizedTargetPosition.z);


		//Instantiate Cannon Ball
		GameObject cannonBallObject = Instantiate(cannonBall.gameObject, transform.position + new Vector3(0.0f, 2.5f, 0.0f), transform.rotation) as GameObject;

		//Set Fire Position
		if(firePosition != null)
		{ cannonBallObject.transform.position = firePosition.position; }


		Projectile projectileScript = cannonBallObject.gameObject.GetComponent<Projectile>();
		projectileScript.target = targetPosition;

		projectileScript.character = character;
	}



}


//END
