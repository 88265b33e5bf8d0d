/*
 * Tints the minotaur's skinned mesh by team at start and offers a grunt sound that follows the
 * voice position.
 */
using UnityEngine;

public class CharacterScriptMinotaur : CharacterScript {

	public SkinnedMeshRenderer skinRend;
	public Color colorDefender;
	public Color colorAttacker;
	
	public override void Start () {
		if(skinRend){
			Color newColor = colorDefender;
			if(character.team == Team.Attacker){
				newColor = colorAttacker;
			}
			// Writes to this renderer's own material instance; attackers get colorAttacker and
			// every other team colorDefender.
			skinRend.material.SetColor("_NewColor", newColor);
		}
	}

	//======================================================================================================================================================
	//	SOUND
	//======================================================================================================================================================

	//Play grunt sound
	private void PlayGruntSound(){
		// Grunts farther than 60 units from the camera are skipped.
		if(character.distanceFromCamera > 60f){
			return;
		}

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("MinotaurGrunt", character.charSound._voicePosition);
	}

}
