/*
 * Shows the plume only on a captain; with no character the plume is hidden.
 */
using UnityEngine;

public class CharacterScriptPlayerCavalry : CharacterScript {

	public GameObject captainPlumeModel;

	public override void Start () {
		if(captainPlumeModel != null){
			if(character != null && character.traits.isCaptain){
				captainPlumeModel.gameObject.SetActive(true);		
			}else{
				captainPlumeModel.gameObject.SetActive(false);
			}
		}
	}
	
}
