/*
 * Tints the character mesh with the player colour every frame. For non-player characters it may
 * also queue a ground attack against a living, grounded target.
 */
using UnityEngine;

public class CharacterScriptBerserker : CharacterScript
{
	
	public AttackData groundAttack;

	public SkinnedMeshRenderer characterMesh;


	public override void Update ()
	{
		UpdateColors();
	}



	void UpdateColors()
	{
		if(characterMesh == null)
		{ return; }

		// Using .material means the colour is set on this renderer's own material instance.
		characterMesh.material.SetColor("_NewColor", PlayerManager.instance.playerColor);
	}



	public void GroundAttackCheck()
	{
		if(character == null || character.isPlayer)
		{ return; }

		if(character.target != null && character.target.status.isAlive && character.target.status.isGrounded && RandomChance.ChanceCheck(80.0f))
		{
			character.charAI.queuedAttack = groundAttack;
		}
	}


}


//END
