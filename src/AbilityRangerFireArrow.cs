/*
 * Runs the fire arrow ability. Once the base Cast succeeds, it turns the character toward the
 * target, clears pending animator triggers before setting FireArrow and ends the enemy attack
 * turn. Each Update places a target indicator at the aim point while ControlManager's castAbility
 * is this ability.
 */
using UnityEngine;

public class AbilityRangerFireArrow : AbilityScript
{
	
	public Transform targetIndicator;




	public override void Update ()
	{
		base.Update();

		IndicatorLogic();
	}


	public override bool Cast ()
	{
		if(!base.Cast())
		{ return false; }

		
		//Turn towards position
		character.charMove.TurnTowardsPositionInstant (targetPosition);
		
		//Reset all triggers
		character.charAnim.ResetAllTriggers();
		
		//Play animation
		if(character.animator)
		{ character.animator.SetTrigger("FireArrow"); }
		

		//Player only # AttackExecutedLogic
		if(character.playerControl)
		{ character.playerControl.AttackExecutedLogic(false); }


		//Reset attack turn for enemies
		character.status.attackTurn = false;
		

		return true;
	}


	void IndicatorLogic()
	{
		if(targetIndicator == null || abilityScript == null)
		{ return; }

		if(ControlManager.instance.castAbility == abilityScript)
		{
			// The indicator is unparented so it stays at the world cast point instead of following
			// the character. It is parented back under this object when hidden.
			targetIndicator.transform.parent = null;
			targetIndicator.position = ControlManager.instance.targetCastPosition;
			
			targetIndicator.gameObject.SetActive(true);
		}
		else
		{
			targetIndicator.gameObject.SetActive(false);
			targetIndicator.transform.parent = transform;
		}
	}


}


//END
