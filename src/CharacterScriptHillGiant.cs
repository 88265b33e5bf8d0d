/*
 * Adds rock-throwing and ground-impact visuals to the base character script. Its private handlers
 * show or hide the held rock, spawn a rock projectile aimed at the current target, and play large
 * ground-hit effects at the throw point, the weapon head or the fall point. Each frame after the
 * base update, the rock is forced hidden whenever the character is not attacking, so an
 * interrupted throw never leaves it in the hand.
 */
using UnityEngine;

public class CharacterScriptHillGiant : CharacterScript {

	public GameObject rockModel;
	public Projectile rockProjectile;
	public Transform throwPos;
	public GameObject rockPullEffect;
	public GameObject groundHitEffectPrefab;
	public Transform weaponHeadPos;
	public Transform groundFallEffectPos;

	// Use this for initialization
	public override void Start () {
		base.Start();

	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();	

		ModelLogic();
	}

	//======================================================================================================================================================
	//	ANIMATION EVENTS
	//======================================================================================================================================================
	//Instantiate new projectile
	private void ThrowRock(){
		// A stunned giant or one with no target throws nothing.
		if(rockProjectile == null || throwPos == null || character.status.isStunned || character.target == null){
			return;
		}

		Character target = character.target;

		Projectile p = GameObject.Instantiate(rockProjectile, throwPos.position, transform.rotation) as Projectile;
		// The target's position is copied as a Vector3 at release time, not a reference to the
		// target.
		p.target = target.transform.position;
		p.character = character;
		p.team = character.team;
	}

	//Play rock pull effect
	private void RockPullEffect(){
		if(throwPos == null){
			return;
		}

		GlobalEffects.PlayGroundHitEffect(GroundHitEffectType.Large, throwPos.position, true);
	}

	//Show rock
	private void ShowRock(int show){
		if(rockModel == null){
			return;
		}

		// Any positive value shows the rock; zero or a negative value hides it.
		if(show > 0){
			rockModel.gameObject.SetActive(true);
		}else{
			rockModel.gameObject.SetActive(false);
		}
	}

	//Ground hit effect
	private void GroundHitEffect(){
		if(weaponHeadPos == null || character.status.isStunned){
			return;
		}

		GlobalEffects.PlayGroundHitEffect(GroundHitEffectType.Large, weaponHeadPos.position, true);
	}

	//Play ground fall effect
	private void GroundFallEffect(){
		if(groundFallEffectPos == null){
			return;
		}

		// Unlike the rock pull and weapon hit effects, this one passes false as the final flag.
		GlobalEffects.PlayGroundHitEffect(GroundHitEffectType.Large, groundFallEffectPos.position, false);
	}

	//======================================================================================================================================================
	//	MODEL
	//======================================================================================================================================================
	//Model logic
	private void ModelLogic(){
		// The Unity object check means an unassigned or destroyed rock model skips the reset.
		if(rockModel && !character.status.isAttacking){
			rockModel.gameObject.SetActive(false);
		}
	}

}
