/*
 * Swaps between sword and poop models and launches a poop projectile during attacks, along with
 * throw and fart sounds played only within 60 units of the camera. Each frame after the base
 * update, a knight that is not attacking is reset to sword shown and poop hidden.
 */
using UnityEngine;

public class CharacterScriptSmellyKnight : CharacterScript {

	public GameObject swordModel;
	public GameObject poopModel;
	public Transform poopShootPos;
	public Projectile poopProjectile;
	public Transform fartSoundPos;

	// Update is called once per frame
	public override void Update () {
		base.Update();	

		ModelLogic();
	}

	//======================================================================================================================================================
	//	MODEL
	//======================================================================================================================================================
	//Model logic
	private void ModelLogic(){
		if(!character.status.isAttacking){
			if(swordModel){
				swordModel.SetActive(true);			
			}

			if(poopModel){
				poopModel.SetActive(false);			
			}
		}
	}
	
	//Show sword
	private void ShowSword(int show){
		if(swordModel == null){
			return;
		}
		
		if(show > 0){
			swordModel.SetActive(true);
		}else{
			swordModel.SetActive(false);
		}
	}
	
	//Show poop
	private void ShowPoop(int show){
		if(poopModel == null){
			return;
		}
		
		if(show > 0){
			poopModel.SetActive(true);
		}else{
			poopModel.SetActive(false);
		}
	}
	
	//Shoot poop
	private void ShootPoop(){
		// A shot requested outside an attack spawns nothing.
		if(!character.status.isAttacking || poopProjectile == null || poopShootPos == null){
			return;
		}

		Projectile p = GameObject.Instantiate(poopProjectile, poopShootPos.position, poopShootPos.rotation) as Projectile;
		p.character = character;
		p.team = character.team;
		// The target lies 10 units straight ahead, flattened to height 0; a knight at (2, 5, 0)
		// facing +z aims at (2, 0, 10).
		float dist = 10f;
		Vector3 targetPos = (character.myTransform.position + (character.myTransform.forward * dist));
		p.target = new Vector3(targetPos.x, 0f, targetPos.z);
	}

	//Play poop throw sound
	private void PlayPoopThrowSound(){	
		if(character.distanceFromCamera > 60f){
			return;
		}
		
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("SmellyKnightThrowPoop", character.myTransform.position);
	}

	//Play fart sound
	private void PlayFartSound(){	
		// Needs fartSoundPos set and plays at that transform rather than at the knight's position.
		if(fartSoundPos && character.distanceFromCamera <= 60f){
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("SmellyKnightFart", fartSoundPos);
		}
	}
}
