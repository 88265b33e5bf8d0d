/*
 * Upgrades captain royal guards at start: it shows the captain model, appends a cleave attack to
 * the attack list and to the first combo list, swaps in the captain ground attack and raises the
 * AI combo chance. Non-captains only get the captain model hidden. A separate handler plays a
 * large swing sound for cleaves.
 */
using UnityEngine;

public class ChracterScriptRoyalGuard : CharacterScript {

	public GameObject captainModel;
	public AttackData cleaveSkill;
	public AttackData cleaveSkillCombo;
	public AttackData captainGroundAttack;
	
	// Use this for initialization
	public override void Start () {
		Init();
	}
	
	//======================================================================================================================================================
	//	INIT
	//======================================================================================================================================================
	private void Init(){
		// Without a character nothing is configured, not even the captain model.
		if(character == null){
			return;
		}

		if(captainModel != null){
			captainModel.SetActive(character.traits.isCaptain);
		}

		if(character.traits.isCaptain){
			//Set captain cleave attack
			character.charAct.Attacks.Add(cleaveSkill);
			
			//Set combo cleave attack
			if(character.charAct.comboAttackLists.Count > 0){
				// Only the first combo list gets the cleave combo, and it is skipped when there
				// are no combo lists.
				character.charAct.comboAttackLists[0].attackList.Add(cleaveSkillCombo);
			}
			
			//Set ground attack
			character.charAI.groundAttack = captainGroundAttack;

			// Adds to the existing chance rather than setting it, so 20 becomes 30.
			character.charAI.aiWeights.comboChance += 10f;
		}

	}

	//======================================================================================================================================================
	//	SOUND
	//======================================================================================================================================================

	//Play swing cleave sound
	private void PlayCleaveSwingSound(){
		if(!character.status.isAttacking || character.status.isStunned || character.distanceFromCamera > 60f){
			return;
		}
		
		// An empty name from the sound manager plays nothing.
		string sound = SoundManager.GetWeaponSwingSound(WeaponSwingSoundType.Large);
		if(sound != string.Empty){
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(sound, 
			                                                                 character.myTransform.position, 
			                                                                 1f, 
			                                                                 0.8f);
		}
	}
}
