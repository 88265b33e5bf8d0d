/*
 * Reads the Animator's current and next state on layer 0 each frame, turns state names and tags
 * into flags on the character's status (attacking, stunned, staggered, grounded, prevent move,
 * prevent turn, prevent stun) and pushes movement speeds back into animator parameters. Update
 * runs in a fixed order: state info first, then animator speed and culling, then the status
 * checks, then parameter values, so every check sees this frame's states. Root motion is switched
 * on per state; while it is on, the NavMeshAgent takes the animator's velocity and stops rotating
 * the character itself. It also picks death and idle-random animations, and can rebuild the
 * animator after bones are removed while keeping its playback point and parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.AI;

/// <summary>
/// Animation logic for character.
/// Handles updating animator parameters.
/// </summary>
public class CharacterAnimation : MonoBehaviour {

    /// <summary>
    /// Names or tags that count as attacking in addition to the built-in Attack tag; they are
    /// matched against both the current and the next state, so the flag is already set while
    /// blending into such a state.
    /// </summary>
    public List<string> attackStates = new List<string>();
    /// <summary>
    /// When true, any state flagged as attacking drives root motion even if it is not listed in
    /// rootMotionStates.
    /// </summary>
    public bool allAttackStateRootMotion = true;
    public List<string> stunStates = new List<string>();
    public bool allStunStateRootMotion = true;
    public List<string> preventStunStates = new List<string>();

    public List<string> rootMotionStates = new List<string>(); //Root motion is applied if the animator is in this state

    public List<string> preventActStates = new List<string>();
    /// <summary>
    /// Matched by state name only, like preventTurnStates, while the other lists here also accept
    /// tags.
    /// </summary>
    public List<string> preventMoveStates = new List<string>();
    public List<string> preventTurnStates = new List<string>();

    public List<string> preventTransitionStates = new List<string>();

    public List<string> deathAnimationList = new List<string>();
    public bool preventStun = false;

    public List<string> idleRandomAnimations = new List<string>();
    public bool idleRandomLogic = false; //Toggle to play random animations while in idle
    /// <summary>
    /// Seconds left before the next random idle animation; it counts down only while the character
    /// can attack and is not moving.
    /// </summary>
    float idleRandomTimer = 0f;

    /// <summary>
    /// When true, the animator runs at speed 1 regardless of hit stop and the time manager's scale.
    /// </summary>
    public bool noTimeScale = false; //Ignore time scale

    public Animator animator;
    /// <summary>
    /// Cached from layer 0 at the start of each Update; every check below reads these copies
    /// instead of querying the animator again.
    /// </summary>
    public AnimatorStateInfo animState;
    public AnimatorStateInfo nextAnimState;

    NavMeshAgent navAgent;
    Character character;

    Transform myTransform;

    public string deathAnimation { //Animation to play for death
        get {
            return GetRandomDeathAnimation();
        }
    }

    /// <summary>
    /// True while either the current or the upcoming state is named Knockdown, so it already holds
    /// during the transition into that state.
    /// </summary>
    public bool beingKnockedDown {
        get {
            if ((animState.IsName("Knockdown") || nextAnimState.IsName("Knockdown"))) {
                return true;
            }
            else {
                return false;
            }
        }
    }

    /// <summary>
    /// Gap of 5 to 30 seconds used after each random idle animation.
    /// </summary>
    float idleRandomDelay {
        get {
            return UnityEngine.Random.Range(5f, 30f);
        }
    }

    private void Awake() {
        myTransform = transform;
        character = gameObject.GetComponent<Character>();
        animator = gameObject.GetComponent<Animator>();
        navAgent = gameObject.GetComponent<NavMeshAgent>();
    }

    private void Start() {
        InitAnimator();
        // The first gap is drawn from 0 to 30 seconds, so the first idle animation can come sooner
        // than the later 5 to 30 second gaps.
        idleRandomTimer = UnityEngine.Random.Range(0f, 30f);
    }

    private void Update() {

        if (animator != null) {
            animState = animator.GetCurrentAnimatorStateInfo(0);
        }
        if (animator != null) {
            nextAnimState = animator.GetNextAnimatorStateInfo(0);
        }

        if (!noTimeScale && animator != null && character != null) {
            // Hit stop and global time scale multiply, so a time scale of 0 freezes the animator;
            // e.g. if GetHitStopSpeed returns 0.5 at time scale 1, animations play at half speed.
            animator.speed = Character.GetHitStopSpeed(character.hitStopStrength) * TimeManager.instance.timeScale;
        }
        else if (animator != null) {
            animator.speed = 1f;
        }

        UpdateAnimatorCulling();
        UpdateStatuses();
        UpdateAnimatorValues();
    }

    //Animator settings init
    void InitAnimator() {
        if (animator == null)
            return;

        // Root motion starts off; CheckRootMotion turns it on frame by frame only for matching
        // states.
        animator.applyRootMotion = false;
        animator.logWarnings = false;
    }

    void UpdateAnimatorCulling() {
        if (animator == null)
            return;

        // Living characters skip transform updates while culled; dead ones always animate, so
        // death animations keep playing off screen.
        if (character.status.isAlive) {
            animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        }
        else {
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
    }

    //Update animator tag/name states
    void UpdateStatuses() {
        // Order matters: grounded is set before the stun check, which treats grounded as stunned,
        // and the attack and stun flags are set before CheckRootMotion reads them.
        CheckGroundedState();
        CheckAttackState();
        CheckPreventStates();
        CheckPreventTransition();
        CheckStunState();
        CheckPreventStun();
        CheckRootMotion();
        IdleRandomLogic();
    }

    //Used in character for info
    void CheckAttackState() {
        if (animator == null)
            return;

        bool value = false;
        //Main attack tag
        if (animState.IsTag("Attack") || nextAnimState.IsTag("Attack")) {
            value = true;
        }
        if (!value) {
            //Check attack states defined, set attacking bool 
            foreach (string s in attackStates) {
                if (animState.IsName(s) || nextAnimState.IsName(s) || animState.IsTag(s) || nextAnimState.IsTag(s)) {
                    value = true;
                    break;
                }
            }
        }
        if (character != null) {
            character.status.isAttacking = value;
        }
    }

    //Used in character for info
    void CheckStunState() {
        if (animator == null)
            return;

        bool value = false;
        bool staggerVal = false;
        //Main stun tag
        if (animState.IsTag("Stun") || nextAnimState.IsTag("Stun")) {
            value = true;
        }
        //Main stagger tag
        if (animState.IsTag("Stagger") || nextAnimState.IsTag("Stagger")) {
            // Stagger sets both stunned and staggered, while the Stun tag or a listed stun state
            // sets only stunned.
            value = true;
            staggerVal = true;
        }
        if (!value) {
            foreach (string s in stunStates) {
                if (animState.IsName(s) || nextAnimState.IsName(s) || animState.IsTag(s) || nextAnimState.IsTag(s)) {
                    value = true;
                    break;
                }
            }
        }

        // Interacting or lying grounded also counts as stunned, even without any stun tag;
        // staggered stays false in these cases.
        if (character.status.isInteracting || character.status.isGrounded) {
            value = true;
        }

        character.status.isStunned = value;
        character.status.isStaggered = staggerVal;
    }

    //Used in character for info
    void CheckPreventStun() {
        if (animator == null)
            return;

        bool value = false;
        if (preventStunStates.Count > 0) { 
            foreach (string s in preventStunStates) {
                if (animState.IsName(s) || nextAnimState.IsName(s) || animState.IsTag(s) || nextAnimState.IsTag(s)) {
                    value = true;
                    break;
                }
            }
        }
        // Recomputed from scratch each frame, so preventStun holds only while a listed state is
        // current or next.
        preventStun = value;
    }

    //Used in character for info
    void CheckGroundedState() {
        if (animator == null)
            return;

        bool value = false;
        //Main grounded tag
        if (animState.IsTag("Grounded") || nextAnimState.IsTag("Grounded")) {
            value = true;
        }

        if (character != null) {
            character.status.isGrounded = value;
        }
    }

    //Used in character for info
    void CheckPreventStates() {
        if (animator == null)
            return;

        bool value = false;
        //Ignore movement
        if (preventMoveStates.Count > 0) {
            foreach (string s in preventMoveStates) {
                if (animState.IsName(s) || nextAnimState.IsName(s)) {
                    value = true;
                    break;
                }
            }
        }
        // Written every frame, so the flag clears as soon as neither the current nor the next
        // state matches.
        character.status.preventMove = value;

        bool turnValue = false;
        //Ignore turn
        if (preventTurnStates.Count > 0) {
            foreach (string s in preventTurnStates) {
                if (animState.IsName(s) || nextAnimState.IsName(s)) {
                    turnValue = true;
                    break;
                }
            }
        }
        character.status.preventTurn = turnValue;
    }

    //Update animator root motion
    void CheckRootMotion() {
        if (animator == null)
            return;

        bool canApply = false;
        //Check if animator state requires root motion
        if (rootMotionStates.Count > 0) {
            foreach (string s in rootMotionStates) {
                if (animState.IsName(s) || nextAnimState.IsName(s) || animState.IsTag(s) || nextAnimState.IsTag(s)) {
                    canApply = true;
                    break;
                }
            }
        }
        //Check if all attack state uses root motion
        if (allAttackStateRootMotion && character != null && character.status.isAttacking) {
            canApply = true;
        }
        //Check if all stun state uses root motion
        if (allStunStateRootMotion && character != null && character.status.isStunned) {
            canApply = true;
        }

        // While paused (time scale 0 or below) root motion is never applied, overriding every
        // match above.
        if (TimeManager.instance.timeScale <= 0f) {
            canApply = false;
        }

        animator.applyRootMotion = canApply;
        if (animator.applyRootMotion) {
            // While root motion moves the character, the agent no longer rotates it, and the
            // agent's velocity is copied from the animator.
            navAgent.updateRotation = false;

            Vector3 velo = animator.velocity;
            if (TimeManager.instance.timeScale <= 0f) { //Velocity not correct when game is paused, use Vector3 0
                velo = Vector3.zero;
            }
            navAgent.velocity = velo;
        }
        else {
            navAgent.updateRotation = true;
        }
    }

    void CheckPreventTransition() {
        if (animator == null)
            return;

        bool value = false;
        //Stay in a state to finish animation
        if (preventTransitionStates.Count > 0) {
            foreach (string s in preventTransitionStates) {
                if (animState.IsName(s) || nextAnimState.IsName(s) || animState.IsTag(s) || nextAnimState.IsTag(s)) {
                    value = true;
                    break;
                }
            }
        }
        // Published to the controller as the PreventTransition bool, true while a listed state is
        // current or next.
        animator.SetBool("PreventTransition", value);
    }

    //Update animator parameter values
    void UpdateAnimatorValues() {
        if (animator == null)
            return;

        // No parameters change while paused, so the blend values hold where they were.
        if (TimeManager.instance.timeScale > 0f) {

            //Update animator movement values
            if (character.isPlayer && character.playerControl != null) {
                // Players feed only a 0 or 1 forward value and a zero side value; AI characters
                // below get speeds scaled by their stats.
                float forwardSpeed = 0f;
                if (character.playerControl.isMoving) {
                    forwardSpeed = 1f;
                }
                // Lerp with factor 10 × deltaTime eases toward the target; e.g. at deltaTime 0.016
                // a value of 0 moves to 0.16 in the first frame toward 1.
                animator.SetFloat("ForwardMoveSpeed", Mathf.Lerp(animator.GetFloat("ForwardMoveSpeed"), forwardSpeed, 10f * TimeManager.deltaTime));
                animator.SetFloat("SideMoveSpeed", 0f);
            }
            else if (character.charMove) {
                // Speeds are divided by the character's stats: forward by moveSpeed, backward and
                // sideways by sideSpeed, keeping the sign; e.g. currentForwardSpeed 3 with
                // moveSpeed 6 gives 0.5, and currentSideSpeed -2 with sideSpeed 4 gives -0.5.
                float forwardSpeed = character.charMove.currentForwardSpeed;
                if (forwardSpeed < 0) {
                    forwardSpeed = -forwardSpeed / character.stats.sideSpeed * -1f;
                }
                else if (forwardSpeed > 0) {
                    forwardSpeed = forwardSpeed / character.stats.moveSpeed;
                }

                float sideSpeed = character.charMove.currentSideSpeed;
                if (sideSpeed < 0) {
                    sideSpeed = -sideSpeed / character.stats.sideSpeed * -1f;
                }
                else if (sideSpeed > 0) {
                    sideSpeed = sideSpeed / character.stats.sideSpeed;
                }

                animator.SetFloat("ForwardMoveSpeed", Mathf.Lerp(animator.GetFloat("ForwardMoveSpeed"), forwardSpeed, 10f * TimeManager.deltaTime));
                animator.SetFloat("SideMoveSpeed", Mathf.Lerp(animator.GetFloat("SideMoveSpeed"), sideSpeed, 10f * TimeManager.deltaTime));

                if (character.charMove.calculateTurnSpeed) {
                    float turnSpeed = character.charMove.currentTurnSpeed;
                    if (!character.status.isInCombat) { //No turning while not in combat
                        turnSpeed = 0f;
                    }
                    // Turn speed blends at half the rate of the move values (factor 5 instead of
                    // 10).
                    animator.SetFloat("TurnSpeed", Mathf.Lerp(animator.GetFloat("TurnSpeed"), turnSpeed, 5f * TimeManager.deltaTime));
                }
            }
        }
    }

    //Goes through deathAnimationList and randomly picks an animation
    string GetRandomDeathAnimation() {
        string value = "Die";
        if (deathAnimationList.Count > 0) {
            // With int arguments Random.Range excludes the upper bound, so any index from 0 to
            // Count-1 can be picked; a blank entry falls back to Die below.
            value = deathAnimationList[UnityEngine.Random.Range(0, deathAnimationList.Count)];
        }

        if (value == string.Empty) {
            value = "Die";
        }

        return value;
    }

    //When not attacking or moving, plays random animations based on list
    void IdleRandomLogic() {
        // Skipped entirely while paused, so the idle timer does not count down then.
        if (!idleRandomLogic || TimeManager.instance.timeScale <= 0f)
            return;

        bool isMoving = character.charMove.isMoving;
        if (animator) {
            bool exitRandom = false;
            if (isMoving || character.status.isInCombat) {
                exitRandom = true;
            }
            // Set every frame, true once the character moves or is in combat, so the controller
            // can leave a random idle animation.
            animator.SetBool("ExitRandom", exitRandom);
        }
        if (idleRandomTimer > 0f) {
            // Moving or being unable to attack pauses the countdown rather than resetting it.
            if (character.canAttack && !isMoving) {
                idleRandomTimer -= Time.deltaTime;
            }
        }
        else {
            // On expiry the sound plays and the timer resets even when PlayIdleRandomAnimation
            // returns early, e.g. because the list is empty.
            PlayIdleRandomAnimation();
            character.charSound.PlayIdleRandomSound();
            idleRandomTimer = idleRandomDelay;
        }
    }

    //Play a random animation of idle list
    void PlayIdleRandomAnimation() {
        if (idleRandomAnimations.Count <= 0 || animator == null || !character.canAttack || character.charMove.isMoving) {
            return;
        }

        // Each list entry is the name of a trigger parameter fired on the animator.
        animator.SetTrigger(idleRandomAnimations[UnityEngine.Random.Range(0,idleRandomAnimations.Count)]);
    }

    //Avoid animator bugging out on trigger, cause animations to play suddenly
    public void ResetAllTriggers() {
        if (animator == null)
            return;

        // Only trigger parameters are touched; bools, floats and ints keep their values.
        List<AnimatorControllerParameter> paramList = animator.parameters.ToList();
        foreach (AnimatorControllerParameter para in paramList) {
            if (para.type == AnimatorControllerParameterType.Trigger) {
                animator.ResetTrigger(para.name);
            }
        }
    }

    //Used for dismemberment
    public void RemoveBonesFromAnimator(List<GameObject> bones) {
        if (bones == null || animator == null || bones.Count <= 0)
            return;

        //Unparent
        foreach (GameObject g in bones) {
            // Bones are detached from the hierarchy before Rebind, so the rebuilt animator no
            // longer binds to them.
            if (g) {
                g.transform.parent = null;
            }
        }

        //Store original animation state info
        float currentPlayback = animator.playbackTime;
        // Captured before Rebind, which resets the animator, so the same state can be resumed at
        // the same point afterwards.
        float normalizedTime = animState.normalizedTime;
        int clipHash = animState.shortNameHash;
        Vector3 originalPosition = myTransform.position;
        Quaternion originalRotation = myTransform.rotation;
        bool rootMotionState = animator.applyRootMotion;

        //Store Parameters
        List<AnimatorParameterData> paramData = SaveAnimatorParameters();

        //Force Restart Animation
        animator.Rebind();
        // Plays the saved state on layer 0 from its normalised time; e.g. 0.4 resumes 40% of the
        // way through the clip.
        animator.Play(clipHash, 0, normalizedTime);

        //Reset transform
        myTransform.position = originalPosition;
        // Position and rotation are put back in case rebinding moved the character.
        myTransform.rotation = originalRotation;

        //Restore playback pos
        animator.playbackTime = currentPlayback;
        animator.applyRootMotion = rootMotionState;

        // Parameters are restored last, after Play, so saved values apply to the rebuilt animator.
        LoadAnimatorParameters(paramData);
    }

    //Store current Animator Params
    public List<AnimatorParameterData> SaveAnimatorParameters() {
        List<AnimatorControllerParameter> paramList = animator.parameters.ToList();
        List<AnimatorParameterData> dataList = new List<AnimatorParameterData>();

        foreach (AnimatorControllerParameter para in paramList) {
            if (para.type == AnimatorControllerParameterType.Trigger) {
                AnimatorParameterData data = new AnimatorParameterData();
                data.paramType = para.type;
                data.paramName = para.name;

                if (para.type == AnimatorControllerParameterType.Bool || para.type == AnimatorControllerParameterType.Trigger) {
                    data.boolValue = animator.GetBool(para.name);
                }
                else if (para.type == AnimatorControllerParameterType.Float) {
                    data.floatValue = animator.GetFloat(para.name);
                }
                else if (para.type == AnimatorControllerParameterType.Int) {
                    data.intValue = animator.GetInteger(para.name);
                }

                dataList.Add(data);
            }
        }

        return dataList;
    }

    //Loaded stored animator param
    public void LoadAnimatorParameters(List<AnimatorParameterData> data) {
        if (animator == null || data == null || data.Count <= 0) {
            return;
        }

        // Triggers are set or reset according to their saved bool; the other types are written
        // back directly.
        foreach (AnimatorParameterData d in data) {
            if (d.paramType == AnimatorControllerParameterType.Trigger) {
                if (d.boolValue) {
                    animator.SetTrigger(d.paramName);
                }
                else {
                    animator.ResetTrigger(d.paramName);
                }
            }
            else if (d.paramType == AnimatorControllerParameterType.Bool) {
                animator.SetBool(d.paramName, d.boolValue);
            }
            else if (d.paramType == AnimatorControllerParameterType.Float) {
                animator.SetFloat(d.paramName, d.floatValue);
            }
            else if (d.paramType == AnimatorControllerParameterType.Int) {
                animator.SetInteger(d.paramName, d.intValue);
            }
        }
    }
}

//Used to store Animator Parameter Data
public class AnimatorParameterData {
    /// <summary>
    /// One saved animator parameter; only the value field matching paramType carries meaning.
    /// </summary>
    public AnimatorControllerParameterType paramType;
    public string paramName;
    public bool boolValue;
    public float floatValue;
    public int intValue;
}
