/*
 * Maps a confirmation type to a sound name: with useGeneric set it returns fixed shared captain
 * names, otherwise this character's select, move or attack string.
 */
using UnityEngine;

[System.Serializable]
public class CharacterConfirmationSoundData{
	public bool useGeneric;
	
	public string select; 
	public string move;
	public string attack;

	//Get sound by type
	public string GetSound(ConfirmationSoundType cType){
		if(cType == ConfirmationSoundType.Select){
			if(useGeneric){
				return "ConfirmationCaptainSelect";
			}else{
				return select;
			}
		}else if(cType == ConfirmationSoundType.Move){
			if(useGeneric){
				return "ConfirmationCaptainMove";
			}else{
				return move;
			}
		}else if(cType == ConfirmationSoundType.Attack){
			if(useGeneric){
				return "ConfirmationCaptainAttack";
			}else{
				return attack;
			}
		}

		// Reached only for a type other than Select, Move or Attack.
		return string.Empty;
	}
}
