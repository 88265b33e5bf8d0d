/*
 * Each frame, resets the character's hit-stop strength to Weak while it isn't attacking, and
 * mirrors state into the Animator: whether this character is the player, and blocking only when
 * PlayerControl reports a block and the character isn't stunned. It also stores the blood effect
 * the ground-attack weapon plays, which PlayerControl resets to None on each ground attack.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour{
	public Character character;
	public PlayerControl playerControl;
	Animator animator;
	
	public PlayerStatus status;
	
	public WeaponCollider groundAttackWeapon;
	public BloodEffectType attackGroundEffectType;
	public Transform startCamPos;
	
	
	void Awake(){
		character = gameObject.GetComponent<Character>();
		playerControl = gameObject.GetComponent<PlayerControl>();
		animator = gameObject.GetComponent<Animator>();
		
	}
	
	void Start(){
		Init();
	}
	
	void Update(){
		HitStopLogic();
		AnimatorLogic();
	}
	
	void Init(){
		
	}
	
	void HitStopLogic(){
		if(!character){
			return;
		}
		
		if(!character.status.isAttacking){
			character.stats.damage.hitStopStrength = HitStopStrength.Weak;
		}
	}
	
	void AnimatorLogic(){
		if(!animator){
			return;
		}
		animator.SetBool("PlayerControl", character.isPlayer);
		
		bool doBlock = false;
		if(!character.status.isStunned && playerControl.isBlocking){
			doBlock = true;
		}
		
		animator.SetBool("IsBlocking", doBlock);
	}
	
	public void GroundAttackBloodEffect(){
		if(groundAttackWeapon == null){
			return;
		}
		
		groundAttackWeapon.BloodHitTrail(attackGroundEffectType);
	}
	
	public void SetGroundPulloutEffect(BloodEffectType effectType){
		// None is ignored, so this call can't clear an effect already chosen.
		if(effectType == BloodEffectType.None){
			return;
		}
		
		attackGroundEffectType = effectType;
	}
	
}
