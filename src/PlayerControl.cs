/*
 * Turns keyboard and mouse input into movement, attacks, blocks, dashes and ability casts for
 * whichever character EntityManager holds as the player, driving the Animator through triggers and
 * bools. Update first runs timers and state checks for every instance (vulnerability, dash state,
 * special attacks, poise, stun act, block animation), then resets and stops for any character that
 * isn't the player. For the player, ControlLogic runs only in action mode and while time isn't
 * paused, calling each handler in a fixed order. The Can* gates combine character flags with this
 * class's own flags, so each handler sees state left by earlier ones and by the previous frame.
 * Executing an attack clears combo, queue and poise state and, after a short delay, opens a window
 * in which the next press is queued.
 */
using UnityEngine;
using System.Collections;

public class PlayerControl : MonoBehaviour{	
	PlayerScript player;
	Animator animator;
	Character character;
	CharacterAI charAI;
	CharacterMovement charMove;
	CharacterAction charAct;
	
	/// <summary>
	/// True only on the frame the left mouse button goes down; pressAttack2 is the same for the
	/// right button.
	/// </summary>
	bool pressAttack1{
		get { return Input.GetMouseButtonDown(0); }
	}
	
	bool pressAttack2{
		get { return Input.GetMouseButtonDown(1); }
	}
	
	public bool isMoving;
	
	/// <summary>
	/// A basic attack pressed during the queue window, fired later by AttackQueueExecutionLogic;
	/// cleared whenever the character isn't attacking or any attack executes.
	/// </summary>
	public PlayerAttackType queuedAttack;
	/// <summary>
	/// Set by EnableAttackCombo; lets CanAttack and CanDash pass mid-attack and is required before
	/// a stored dash attack fires.
	/// </summary>
	public bool allowCombo;
	public bool allowAttackQueue;
	SpecialAttack queuedSpecialAttack;
	public SpecialAttack specialAttack1;
	public SpecialAttack specialAttack2;
	
	/// <summary>
	/// Rebuilt by BlockControls each pass; PlayerScript reads it to drive the IsBlocking animator
	/// parameter.
	/// </summary>
	public bool isBlocking;
	public bool allowBlockCombo;
	/// <summary>
	/// True while the current or next animator state is tagged Block; stops moving, attacking and
	/// dashing.
	/// </summary>
	public bool inBlockAnim;
	
	public bool isDashing;
	/// <summary>
	/// The attack pressed during a dash, held until allowCombo lets it fire as a dash attack.
	/// </summary>
	public PlayerAttackType dashAttack;
	float dashCooldownTimer = 0;
	const float dashCooldownDuration = 0.25f;
	
	/// <summary>
	/// Set by EnableStunAct; lets CanDash pass while stunned until StunActLogic clears it.
	/// </summary>
	public bool allowStunAct;
	
	/// <summary>
	/// True while ControlManager has an ability being cast; it is set at the end of Update, after
	/// the handlers ran, so it gates them from the next frame.
	/// </summary>
	public bool preventAct;
	
	/// <summary>
	/// Cleared at the end of every ControlLogic pass; while set, CanAttack and CanDash fail and a
	/// queued basic attack is dropped.
	/// </summary>
	public bool abilityCasted;
	
	public bool isVulnerable = false;
	float vulnerabilityTimer = 0;
	const float vulnerabilityDuration = 20;
	
	/// <summary>
	/// Set to 0.15 seconds by a dash; VulnerabilityLogic keeps invincible true while it stays above
	/// zero.
	/// </summary>
	float invincibilityTimer;
	public bool invincible;
	
	Transform myTransform;
	
	
	void Awake(){
		myTransform = transform;
		player = gameObject.GetComponent<PlayerScript>();
		animator = gameObject.GetComponent<Animator>();
		character = gameObject.GetComponent<Character>();
		charAI = gameObject.GetComponent<CharacterAI>();
		charMove = gameObject.GetComponent<CharacterMovement>();
		charAct = gameObject.GetComponent<CharacterAction>();
	}
	
	void Start(){
		Init();
	}
	
	void Update(){
		VulnerabilityLogic();
		IsDashingLogic();
		UpdateSpecialAttacks();
		
		PoiseLogic();
		StunActLogic();
		
		// Checking the next state too keeps the block in force across a transition into a Block
		// state.
		if(character.charAnim.animState.IsTag("Block") || character.charAnim.nextAnimState.IsTag("Block")){
			inBlockAnim = true;
		}else{
			inBlockAnim = false;
		}
		
		animator.SetBool("InBlockAnimation", inBlockAnim);
		
		// A non-player instance has still run the shared timers above, but its flags are cleared
		// and input is skipped.
		if(EntityManager.instance.player != character){
			Reset();
			return;
		}
		
		TurnLogic();
		
		if(charAI && !charAI.enabled){
			charAI.UpdateNavAgent();
		}
		
		// The nav agent is stopped every frame here, so navigation doesn't move a character under
		// input control.
		if(charAI){
			charAI.StopNavAgent();
		}
		
		if(ControlManager.instance.controlMode == ControlMode.ActionMode && character.isPlayer){
			ControlLogic();
			
		}else{ 
			Reset();
		}
		
		// Read by CanAttack, CanDash and CanBlock on the next frame, since this frame's handlers
		// already ran.
		if(ControlManager.instance.castAbility != null){
			preventAct = true;
		}else{
			preventAct = false;
		}
	}
	
	void Init(){
	}
	
	
	void ControlLogic(){
		// With a zero or negative timescale all handlers are skipped, and target and abilityCasted
		// are left untouched this frame.
		if(TimeManager.instance.timeScale <= 0){
			return;
		}
		
		// Order matters: BlockControls recomputes isBlocking after the attack handlers, so
		// CanAttack sees the previous frame's block state.
		MoveControl();
		AbilityControls();
		AttackControls();
		AttackGroundControls();
		BlockControls();
		DashControls();
		
		if(character){
			character.target = null;
		}
		
		abilityCasted = false;
	}
	
	/// <summary>
	/// true hands the character to input by disabling and resetting its AI and resetting a led
	/// squad's command; false re-enables the AI and clears input flags, and with no AI component it
	/// changes nothing.
	/// </summary>
	public void EnableControl(bool enable){
		if(enable){
			if(charAI){
				charAI.enabled = false;
				charAI.StopNavAgent();
				charAI.Reset();
			}
			if(character.isSquadLeader){
				character.squad.command.Reset();
			}
			
		}else if(charAI){
			charAI.enabled = true;
			Reset();
		}
	}
	
	/// <summary>
	/// Returns a world point one unit from the character along the camera-relative pressed
	/// direction (or away from it), not a direction; returns Vector3.zero with no main camera or no
	/// keys held. Example: camera facing +Z, Up and Right held gives camDir (0.707, 0, 0.707), so a
	/// character at (5,0,5) gets (5.707, 0, 5.707). Right wins over Left and Down over Up when both
	/// are held.
	/// </summary>
	public Vector3 GetPressDirection(bool opposite = false){
		
		if(Camera.main == null){
			return Vector3.zero;
		}
		
		Vector3 camFwd = Camera.main.transform.TransformDirection(Vector3.forward);
		camFwd.y = 0;
		camFwd = camFwd.normalized;
		// Rotates the flattened forward 90 degrees clockwise about Y, giving the camera's right on
		// the ground plane: forward (0,0,1) becomes (1,0,0).
		Vector3 camRight = new Vector3(camFwd.z, 0, -camFwd.x); 
		
		float hInput = 0;
		float vInput = 0;
		
		if(InputManager.KeyHold(InputFunction.Left)){
			hInput = -1;
		}
		if(InputManager.KeyHold(InputFunction.Right)){
			hInput = 1;
		}
		if(InputManager.KeyHold(InputFunction.Up)){
			vInput = 1;
		}
		if(InputManager.KeyHold(InputFunction.Down)){
			vInput = -1;
		}
		
		Vector3 camDir = (hInput*camRight + vInput*camFwd).normalized;
		Vector3 vectorDir = myTransform.position + camDir;
		
		if(opposite){
			vectorDir = myTransform.position - camDir;
		}
		
		// Checked last, so with no input the opposite flag has no effect.
		if(vInput == 0 && hInput == 0){
			vectorDir = Vector3.zero;
		}
		
		return vectorDir;
	}
	
	/// <summary>
	/// Moves forward at moveSpeed and turns toward the pressed point at twice that speed; isMoving
	/// stays false when movement is blocked or no key is held.
	/// </summary>
	void MoveControl(){
		if(character == null || !CanMove()){
			isMoving = false;
			return;
		}
		
		bool doMove = false;
		
		Vector3 vectorDir = GetPressDirection();
		
		if(vectorDir != Vector3.zero){
			doMove = true;
			
			charMove.MoveForward(character.stats.moveSpeed);
			charMove.TurnTowardsPosition(vectorDir, character.stats.moveSpeed*2, false);
		}
		
		isMoving = doMove;
	}
	
	/// <summary>
	/// Only while attacking and allowed to turn, rotates toward a point one unit along the camera's
	/// facing at turnSpeed.
	/// </summary>
	void TurnLogic(){
		if(character.status.isAttacking){
			float spd = character.stats.turnSpeed*2;
			
			if(character.status.isAttacking){
				spd = character.stats.turnSpeed;
			}
			
			if(character.canTurn){
				charMove.TurnTowardsPosition(myTransform.position + CameraControl.GetCameraFacingDirection() * 1, spd, false);
			}
		}
	}
	
	/// <summary>
	/// Priority each frame is Skill1, then Skill2 (each only if usable), then left click, then
	/// right click, so at most one attack starts. When the character isn't attacking, combo and
	/// queue state is cleared before the queue handlers run, so nothing carries over past an
	/// attack.
	/// </summary>
	void AttackControls(){
		if(animator){
			animator.SetBool("IsAttacking", character.status.isAttacking);
		}
		
		if(CanAttack() && animator){
			PlayerAttackType attackType = PlayerAttackType.None;
			SpecialAttack specialAttack = null;
			
			if(InputManager.KeyDown(InputFunction.Skill1) && specialAttack1.canUse){
				specialAttack = specialAttack1;
				
			}else if(InputManager.KeyDown(InputFunction.Skill2) && specialAttack2.canUse){
				specialAttack = specialAttack2;
				
			}else if(pressAttack1){
				attackType = PlayerAttackType.Attack1;
				
			}else if(pressAttack2){
				attackType = PlayerAttackType.Attack2;
			}
			
			if(attackType != PlayerAttackType.None){
				BasicAttack(attackType);
			}
			
			if(specialAttack != null){
				if(animator){
					animator.SetTrigger(specialAttack.animation);
				}
				specialAttack.ExecuteAttack();
				AttackExecutedLogic();
			}
			
		}
		
		if(!character.status.isAttacking){
			allowCombo = false;
			allowAttackQueue = false;
			allowBlockCombo = false;
			queuedAttack = PlayerAttackType.None;
			queuedSpecialAttack = null;
		}
		
		AttackQueueControls();
		AttackQueueExecutionLogic();
	}
	
	/// <summary>
	/// Inside the queue window the latest press replaces any earlier choice, with the same priority
	/// as AttackControls; a special and a basic attack are never queued together.
	/// </summary>
	void AttackQueueControls(){
		if(!allowAttackQueue){
			return;
		}
		
		if(InputManager.KeyDown(InputFunction.Skill1) && specialAttack1.canUse){
			queuedSpecialAttack = specialAttack1;
			queuedAttack = PlayerAttackType.None;
			
		}else if(InputManager.KeyDown(InputFunction.Skill2) && specialAttack2.canUse){
			queuedSpecialAttack = specialAttack2;
			queuedAttack = PlayerAttackType.None;
			
		}else if(pressAttack1){
			queuedAttack = PlayerAttackType.Attack1;
			queuedSpecialAttack = null;
			
		}else if(pressAttack2){
			queuedAttack = PlayerAttackType.Attack2;
			queuedSpecialAttack = null;
		}
	}
	
	void AttackGroundControls(){
		if(InputManager.KeyDown(InputFunction.AttackGround) && CanAttack()){
			animator.SetTrigger("AttackGround");
			AttackExecutedLogic();
			
			if(player){
				player.attackGroundEffectType = BloodEffectType.None;
			}
		}
	}
	
	void BasicAttack(PlayerAttackType attackType){
		if(animator == null || attackType == PlayerAttackType.None){
			return;
		}
		
		if(attackType == PlayerAttackType.Attack1){
			animator.SetTrigger("Attack1");
		}else if(attackType == PlayerAttackType.Attack2){
			animator.SetTrigger("Attack2");
		}
		
		AttackExecutedLogic();
	}
	
	/// <summary>
	/// Fires the queued attack once CanAttack passes mid-attack; a queued special that is no longer
	/// usable is skipped.
	/// </summary>
	void AttackQueueExecutionLogic(){
		if(abilityCasted){
			queuedAttack = PlayerAttackType.None;
		}
		
		if(character.status.isAttacking && CanAttack()){
			if(queuedSpecialAttack != null && queuedSpecialAttack.canUse){
				if(animator){
					animator.SetTrigger(queuedSpecialAttack.animation);
				}
				queuedSpecialAttack.ExecuteAttack();
				AttackExecutedLogic();
				
			}else if(queuedAttack != PlayerAttackType.None){
				BasicAttack(queuedAttack);
			}
		}
	}
	
	/// <summary>
	/// Waits dashCooldownDuration (0.25 s) after an attack executes, then opens the queue window
	/// only if the character is still attacking.
	/// </summary>
	IEnumerator EnableAttackQueue(){
		StopCoroutine(EnableAttackQueue());
		yield return new WaitForSeconds(dashCooldownDuration);
		if(character.status.isAttacking){
			allowAttackQueue = true;
		}
	}
	
	/// <summary>
	/// Any value above zero opens the queue window and zero or less closes it; either way, queued
	/// attacks are cleared.
	/// </summary>
	public void EnableAttackQueueInstant(int enable){
		queuedAttack = PlayerAttackType.None;
		queuedSpecialAttack = null;
		if(enable <= 0){
			allowAttackQueue = false;
		}else{
			allowAttackQueue = true;
		}
	}
	
	/// <summary>
	/// Shared bookkeeping for every attack start: marks the character attacking, clears combo,
	/// queue, dash attack and stun act flags, resets per-attack modifiers such as damageModifier to
	/// 1 and poise to zero, and schedules the queue window unless attackQueue is false.
	/// </summary>
	public void AttackExecutedLogic(bool attackQueue = true){
		allowCombo = false;
		allowBlockCombo = false;
		
		character.status.isAttacking = true;
		queuedAttack = PlayerAttackType.None;
		queuedSpecialAttack = null;
		dashAttack = PlayerAttackType.None;
		
		allowStunAct = false;
		
		character.status.attackTurn = true;
		
		character.status.isGroundAttacking = false;
		character.status.isKnockingDown = false;
		character.status.isSmashingDown = false;
		
		character.stats.useCustomKnockback = false;
		
		character.stats.damageModifier = 1;
		
		ResetPoise();
		
		if(attackQueue){
			StartCoroutine(EnableAttackQueue());
		}
	}
	
	/// <summary>
	/// Opening the combo closes the queue window; anything already queued fires through CanAttack
	/// in AttackQueueExecutionLogic.
	/// </summary>
	public void EnableAttackCombo(){
		allowCombo = true;
		allowAttackQueue = false;
	}
	
	/// <summary>
	/// Active special attacks tick whether or not this character is the player.
	/// </summary>
	void UpdateSpecialAttacks(){
		if(specialAttack1 != null && specialAttack1.isActive){
			specialAttack1.Update();
		}
		
		if(specialAttack2 != null && specialAttack2.isActive){
			specialAttack2.Update();
		}
	}
	
	/// <summary>
	/// Rebuilt every pass rather than latched, so releasing the key ends the block in the same
	/// frame.
	/// </summary>
	void BlockControls(){
		isBlocking = false;
		if(InputManager.KeyHold(InputFunction.Block) && CanBlock()){
			isBlocking = true;
		}
	}
	
	/// <summary>
	/// Ignored while layer 0 is in a transition.
	/// </summary>
	public void EnableBlockCombo(){
		if(animator.IsInTransition(0)){
			return;
		}
		allowBlockCombo = true;
	}
	
	
	/// <summary>
	/// Starts a dash on key press when allowed, not already dashing and the cooldown is done,
	/// giving 0.15 s of invincibility and disabling weapon colliders. Attack presses during the
	/// dash are stored and fire as dash attacks once allowCombo is set.
	/// </summary>
	void DashControls(){
		bool resetToDash = false;
		if(InputManager.KeyDown(InputFunction.Dash) && CanDash() && !isDashing && dashCooldownTimer <= 0){
			
			// A dash started from a stun act keeps its Dash trigger even though the character is
			// still stunned.
			if(allowStunAct){
				resetToDash = true;
			}
			
			Dash();
			character.equipment.DisableAllWeaponColliders();
			
			invincibilityTimer = 0.15f;
			invincible = true;
		}
		
		if(character.status.isStunned || !character.status.isAlive){
			if(!resetToDash){
				animator.ResetTrigger("Dash");
			}
		}
		
		if(!isDashing){
			dashAttack = PlayerAttackType.None;
			animator.ResetTrigger("DashAttack1");
			animator.ResetTrigger("DashAttack2");
		}
		
		if(isDashing && !character.isExhausted){
			if(pressAttack1){
				dashAttack = PlayerAttackType.Attack1;
			}else if(pressAttack2){
				dashAttack = PlayerAttackType.Attack2;
			}
		}
		
		if(isDashing && dashAttack != PlayerAttackType.None && allowCombo){
			if(dashAttack == PlayerAttackType.Attack1){
				animator.SetTrigger("DashAttack1");
			}else if(dashAttack == PlayerAttackType.Attack2){
				animator.SetTrigger("DashAttack2");
			}
			AttackExecutedLogic();
		}
		
		if(dashCooldownTimer > 0){
			dashCooldownTimer -= TimeManager.deltaTime;
		}
		
		// Holding the timer at full duration while dashing makes the 0.25 s cooldown count from
		// the end of the Dash state.
		if(isDashing){
			dashCooldownTimer = dashCooldownDuration;
		}
	}
	
	void IsDashingLogic(){
		if(!animator){
			isDashing = false;
			return;
		}
		// Follows the animator's current state, not the moment the Dash trigger is set.
		isDashing = character.charAnim.animState.IsName("Dash");
	}
	
	/// <summary>
	/// Snaps to face the pressed direction, clears combo and queue flags, triggers Dash and costs
	/// stamina equal to vulnerabilityDuration (20).
	/// </summary>
	void Dash(){
		if(!animator){
			return;
		}
		
		Vector3 targetPos = GetPressDirection();
		if(targetPos != Vector3.zero){
			charMove.TurnTowardsPositionInstant(targetPos*1);
		}
		
		allowCombo = false;
		allowBlockCombo = false;
		
		allowStunAct = false;
		
		queuedAttack = PlayerAttackType.None;
		
		dashCooldownTimer = dashCooldownDuration;
		
		character.status.attackTurn = false;
		
		animator.SetTrigger("Dash");
		
		character.ConsumeStamina(vulnerabilityDuration);
	}
	
	/// <summary>
	/// Poise exists only during attacks; any frame without an attack zeroes it.
	/// </summary>
	void PoiseLogic(){
		if(character == null){
			return;
		}
		
		if(!character.status.isAttacking){
			ResetPoise();
		}
	}
	
	/// <summary>
	/// Sets current and maximum poise together; ResetPoise and AttackExecutedLogic zero both.
	/// </summary>
	public void SetPoise(float amount){
		if(character == null){
			return;
		}
		character.stats.maxPoise = amount;
		character.stats.poise = amount;
	}
	
	public void ResetPoise(){
		if(character == null){
			return;
		}
		character.stats.poise = 0;
		character.stats.maxPoise = 0;
	}
	
	public void EnableStunAct(){
		allowStunAct = true;
	}
	
	/// <summary>
	/// Clears allowStunAct once the character is no longer stunned, is dead or has left the GetHit
	/// state, but waits out a transition so the flag survives entering GetHit.
	/// </summary>
	void StunActLogic(){
		if(!allowStunAct){
			return;
		}
		
		bool isTransit = false;
		if(animator){
			isTransit = animator.IsInTransition(0);
		}
		
		if(!character.status.isStunned || !character.status.isAlive || !character.charAnim.animState.IsName("GetHit")){ 
			if(!isTransit){
				allowStunAct = false;
			}
		}
	}
	
	/// <summary>
	/// Casts the equipped ability on the CastAbility key; a missing ability does nothing.
	/// </summary>
	void AbilityControls(){
		if(!CanCastAbility()){
			return;
		}
		
		AbilityScript ability = null;
		
		if(InputManager.KeyDown(InputFunction.CastAbility)){
			ability = character.equipment.ability;
		}
		
		if(ability != null){
			ability.StartCast();
		}
	}
	
	void InteractionControls(){
		if(charAct != null && charAct.currentInteraction != null){
			if(pressAttack1 || Input.GetMouseButtonDown(1)){
				charAct.CancelInteraction();
			}
		}
	}
	
	
	/// <summary>
	/// While the character is the player, the timer is refilled to 20 every frame, so isVulnerable
	/// is true from the second frame on and only counts down after it stops being the player.
	/// invincible follows invincibilityTimer the same way.
	/// </summary>
	void VulnerabilityLogic(){
		if(vulnerabilityTimer > 0){
			isVulnerable = true;
			vulnerabilityTimer -= TimeManager.deltaTime;
		}else{
			isVulnerable = false;
		}
		
		if(character != null && character.isPlayer){
			vulnerabilityTimer = vulnerabilityDuration;
		}
		
		if(invincibilityTimer > 0){
			invincible = true;
			invincibilityTimer -= TimeManager.deltaTime;
		}else{
			invincible = false;
		}
	}
	
	
	/// <summary>
	/// Starts from character.canAttack, mid-attack allowCombo forces true, then any block, dash,
	/// exhaustion, cast or abilityCasted condition forces false; later checks win.
	/// </summary>
	bool CanAttack(){
		bool doAttack = character.canAttack;
		
		if(character.status.isAttacking && allowCombo){
			doAttack = true;
		}
		if(isBlocking || inBlockAnim){
			doAttack = false;
		}
		if(isDashing){
			doAttack = false;
		}
		if(character.isExhausted){
			doAttack = false;
		}
		if(preventAct){
			doAttack = false;
		}
		if(abilityCasted){
			doAttack = false;
		}
		
		return doAttack;
	}
	
	/// <summary>
	/// Like CanAttack, except a stunned character with allowStunAct may dash, which exhaustion,
	/// preventAct and abilityCasted still override.
	/// </summary>
	bool CanDash(){
		bool doDash = character.canAttack;
		
		if(character.status.isAttacking && allowCombo){
			doDash = true;
		}
		if(isBlocking || inBlockAnim){
			doDash = false;
		}
		if(isDashing){
			doDash = false;
		}
		if(character.status.isStunned && allowStunAct){
			doDash = true;
		}
		if(character.isExhausted){
			doDash = false;
		}
		if(preventAct){
			doDash = false;
		}
		if(abilityCasted){
			doDash = false;
		}
		
		return doDash;
	}
	
	bool CanMove(){
		bool doMove = character.canMove;
		
		if(isBlocking || inBlockAnim){
			doMove = false;
		}
		
		return doMove;
	}
	
	/// <summary>
	/// Mid-attack, allowBlockCombo lets a block start; dashing, exhaustion and preventAct stop it,
	/// but the block animation and abilityCasted do not.
	/// </summary>
	bool CanBlock(){
		bool doBlock = character.canAttack;
		
		if(character.status.isAttacking && allowBlockCombo){
			doBlock = true;
		}
		if(isDashing){
			doBlock = false;
		}
		if(character.isExhausted){
			doBlock = false;
		}
		if(preventAct){
			doBlock = false;
		}
		return doBlock;
	}
	
	
	public bool CanCastAbility(){
		if(character == null){
			return false;
		}
		if(!character.status.isAlive || character.status.isGrounded){
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Clears input flags and invincibility but leaves the dash cooldown and vulnerability timers
	/// as they are.
	/// </summary>
	public void Reset(){
		isMoving = false;
		isBlocking = false;
		queuedAttack = PlayerAttackType.None;
		queuedSpecialAttack = null;
		allowCombo = false;
		allowAttackQueue = false;
		allowStunAct = false;
		
		invincible = false;
		invincibilityTimer = 0;
	}
}
