using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An entity within the game that can exist in the world, move around and interact with things. Unless its a ProxyEntity...
/// </summary>
[RequireComponent(typeof(CharacterAI))]
[RequireComponent(typeof(CharacterMovement))]
[RequireComponent(typeof(CharacterAnimation))]
[RequireComponent(typeof(CharacterAction))]
[RequireComponent(typeof(CharacterSound))]
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Rigidbody))]

public class Character : MonoBehaviour {

    public string charTypeID;                       // The unique number id of this unit type from the CharacterManager
    public string uniqueID;                         // This entities unique id incase there multiples of the same unit type spawned
    public string characterName;                    // The name of this character
    public string description;
    public Sprite icon;
    public Team team;
    public Sprite heroIcon;                         // An icon for displaying over this characters health bar as a Hero. Leave it blank for normal characters.
    public bool isLoaded;

    public Building home;
    public Villager villager;
    public Squad squad;                            // The squad that this unit is in (squads are used for groups of heroes and monsters)
    public NeutralCamp neutralCamp;

    // Timers for out of battle out events
    float avoidingCombatTimer;
    const float avoidingCombatThreshhold = 15f;

    float knockdownTimer;                       // A timer for being knocked down.
    const float knockdownDuration = 4f;
    float hitStopTimer;
    public HitStopStrength hitStopStrength;     // If a hit can trigger a hit stop this is the level of strength of this characters "hit stop".
    public CharacterSummonData summonData;      // for entities with summoning abilities
    public CharacterStats stats; 
    public CharacterTraits traits; 
    public CharacterStatus status;
    public CharacterEquipment equipment;
    public CharacterEffect effects;

    float poiseRegenTimer;                      // After recieving damage the players poise is refeshed to full after a set amount of time
    const float poiseRegenDelay = 10f;          // The amount of seconds after recieveing hit the poise is refeshed
    
    // Camera
    public Transform camPosition;           // A position the camera can follow this character from

    // Physics
    public CapsuleCollider charCollider;    // The main character body collider/hitbox
  	public CharacterHitBox groundedHitBox;	// A hitbox that sometimes gets enabled when the character is grounded and deals extra damage to groundable enemies
    public bool customCollider;             // If this character has a custom collider that does not use the charCollider

    // Graphics
    public float targetWeight;              // If using DI (Decal Importer) for this characters meshes, this float can be used to control the weight of the disintegration effet decals.
    public SkinnedMeshRenderer rigReference; // A mesh on this character with a rig attached that we can use for DBS (Dynamic Bone Simulator) targets
    CharacterSelectionIndicator selectionIndicator;
    public GUICharacterHealthBar healthBar;  // The health bar GUI that is spammend once this character takes damage
    MinimapMarker minimapMarker;

    // Body disable for dead units
    bool delayDisable;
    float delayDisableTimer;

    // ------ COMPONENTS -------------
    [HideInInspector] public SkinnedMeshRenderer skinnedMesh;
    [HideInInspector]  public CharacterAI charAI;           // The added Character Ai component that does Ai Logic
    [HideInInspector]  public CharacterAnimation charAnim;  // The added Character Animation component that manages aniations
    [HideInInspector]  public CharacterMovement charMove;   // The added Character Movement component that moves the character
    [HideInInspector]  public CharacterAction charAct;           // The added Character Equip component that equips weapons and shields
    [HideInInspector]  public CharacterSound charSound;     // THe added Character Sound component that controlls sound logic
    [HideInInspector]  public CharacterScript charScript;   // The added Character Script component that runs special options for this character
    [HideInInspector]  public Animator animator;            // The animation component from the Character's model object
    [HideInInspector]  public NavMeshAgent navAgent;         // The NavMeshAgent component that enables movement on the Unity Navmesh
    [HideInInspector]  public Rigidbody rigBody;            // The rigidbody for the character
    [HideInInspector]  public PlayerControl playerControl;
    [HideInInspector]  public PlayerScript playerScript;

    // Data holders
    [HideInInspector]  public List<StatusEffect> statusEffects = new List<StatusEffect>(); // Status ememcts afflcting this character
    [HideInInspector]  public List<Collider> hitColliders = new List<Collider>();
    [HideInInspector]  public Transform myTransform;    // The cached transform of this character

    public int navCollisionPriority = 50;               // If the character is using a NavMeshObstacle component
    
    // ----------------------------------- Components / Data -------------------------------------
    public string localizedName {
        get {
            return LanguageManager.GetLocalization(characterName);
        }
    }

    public string localizedDescription {
        get {
            return LanguageManager.GetLocalization(description);
        }
    }

    public WorldMapTile tile {
        get {
            return WorldMapManager.instance.mapNav.NodeAtWorldPosition<WorldMapTile>(myTransform.position);
        }
    }


    // ------------- Properties ------------------
    public bool isPlayer {
        get {
            if (EntityManager.instance != null && EntityManager.instance.player == this) {
                return true;
            }
            return false;
        }
    }

    public bool isSquadLeader {
        get {
            if (squad && squad.leader == this) {
                return true;
            }
            return false;
        }
    }

    public Character squadLeader {
        get {
            if (squad != null) {
                return squad.leader;
            }
            return null;
        }
    }

    public bool isInvader {
        get {
            if (squad && squad.isInvader) {
                return true;
            }
            return false;
        }
    }

    // ----------------- Getters ---------------------

    public float characterRadius  {
        // Without a collider the radius defaults to 1 and the height falls back to the radius.
        get  {
            if (charCollider == null) {
                return 1f;
            }
            return charCollider.radius * myTransform.lossyScale.x;
        }
    }

    public float characterHeight  {
        get {
            if (charCollider == null) {
                return characterRadius;
            }
            return charCollider.height * myTransform.localScale.y;
        }
    }

    /// <summary>
    /// Returns the distance of this character from the Camera
    /// </summary>
    public float distanceFromCamera {
        get {
            if (myTransform == null) {
                return 0;
            }
            return Vector3.Distance(myTransform.position, CameraControl.instance.myTransform.position);
        }
    }

    // Can move
    public bool canMove {
        get {
            if (status.isStunned || !status.isAlive || status.isAttacking || status.preventMove) {
                return false;
            }
            return true;
        }
    }

    public bool canTurn {
        get {
            return _CanTurn();
        }
    }

    bool _CanTurn() {
        bool canTurn = true;
        if (status.isStunned || !status.isAlive || status.preventMove || status.preventTurn) {
            return false;
        }
        if (status.isAttacking && !status.attackTurn) {
            canTurn = false;
        }
        return canTurn;
    }

    public bool canAttack {
        get {
            if (status.isStunned || !status.isAlive || status.isAttacking || status.isGrounded) {
                return false;
            }
            return true;
        }
    }


    public Character target {
        get {
            if (charAI != null) {
                return charAI.target;
            }
            return null;
        } set {
            if (charAI) {
                charAI.target = value;
            }
        }
    }

    public float targetDistance  {
        get  {
            if (target == null) {
                return 0f;
            }
            return DistanceFromCharacter(target);
        }
    }

    /// <summary>
    /// Units that are dead, noFight, siege, or currently avoiding combat are skipped as targets.
    /// </summary>
    public bool canBeTargeted {
        get {
            if (!status.isAlive || traits.noFight || traits.isSiege) {
                return false;
            }
            if (status.isAvoidingCombat) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// charAnim.preventStun lets an animation finish before another stun can start.
    /// </summary>
    public bool canStun {
        get {
            if (traits.noStun || status.stunImmune || status.customStunImmune) {
                return false;
            }
            // else we can not stun if prevent stun is true (Some animations need to be finished before setting isStunned to false)
            if (charAnim && charAnim.preventStun) {
                return false;
            }
            return true;
        }
    }

    public bool canHit {
        get {
            if (!status.isAlive || status.isAttackDodging || traits.noFight) {
                return false;
            }
            if (playerControl && playerControl.invincible) {
                return false;
            }
            return true;
        }
    }

    public bool isExhausted {
        get {
            if (traits.useStamina && stats.stamina <= 0) {
                return true;
            }
            return false;
        }
    }

    // ---------------------------------- MonoBehaviour  ------------------------------
    void Awake () {
        myTransform = transform;
        // ------------ Components ---------
        // Components from scripts
        charAI = this.gameObject.GetComponent<CharacterAI>();
        charAnim = this.gameObject.GetComponent<CharacterAnimation>();
        charMove = this.gameObject.GetComponent<CharacterMovement>();
        charAct = this.gameObject.GetComponent<CharacterAction>();
        charSound = this.gameObject.GetComponent<CharacterSound>();
        charScript = this.gameObject.GetComponent<CharacterScript>();
        if (charScript) {
            charScript.character = this;
        }
        playerControl = this.gameObject.GetComponent<PlayerControl>();
        playerScript = this.gameObject.GetComponent<PlayerScript>();

        // Built in components
        animator = this.gameObject.GetComponent<Animator>();
        navAgent = this.gameObject.GetComponent<NavMeshAgent>();
        rigBody = this.gameObject.GetComponent<Rigidbody>();

        if (charCollider == null) {
            charCollider = this.gameObject.GetComponent<CapsuleCollider>();
        }

        // OPTIONALS
        if (villager == null) {
            villager = this.gameObject.GetComponent<Villager>();
        }

        stats.character = this;
        
        /////////////// Base Traits ------------
        status.isAlive = true;
    }

    void Start () {
        Init ();
    }

    /// <summary>
    /// Order matters. CheckStatuses runs before the AI so it sees the current isAlive. CaptainLogic
    /// only sets health to 0, so the death itself is processed by CheckStatuses on the next frame.
    /// </summary>
    void Update () {
        equipment.Update();
        DamageModifierLogic();
        HealingLogic();
        StaminaLogic();
        CheckStatuses();
        if (charAI) {
            charAI.InCombatLogic();
        }
        GroundedLogic ();
        PoiseLogic ();
       	CaptainLogic();
        HitStopLogic();
        if (summonData.hasSummons) {
            summonData.SummonLogic();
        }
        HealthBarLogic ();
        SelectionIndicatorLogic ();
        DelayDisableLogic();
    } 

    // -------------------- Initialise ----------------------------
    void Init () {
        // ---------- Add Character to Entity manager Lists ----------
        if (EntityManager.instance != null && !traits.isProxy && !EntityManager.instance.allCharacters.Contains(this)) {
            EntityManager.instance.allCharacters.Add(this);
        }
        equipment.Init(this);
        effects.character = this;
        InitBossHealth();
        InitDifficultyHealth();
        // Fill health / Stamina
        if (!isLoaded) {
            stats.health = stats.maxHealth;
            stats.stamina = stats.maxStamina;
            // Set Neutral Camp defender health
            if (neutralCamp && neutralCamp.saveDefenderHealth) {
                // Neutral camp defenders that save their health restart at the camp's stored
                // fraction of maxHealth, not at full.
                stats.health = stats.maxHealth * neutralCamp.stats.defenderHealthPercent;
            }
        }
        if (stats.health > stats.maxHealth) {
            stats.health = stats.maxHealth;
        }
        // ---------- Summoning ----------
        summonData.character = this;
        if (!isLoaded && summonData.hasSummons) {
            summonData.ResetSummonTimer();
        }
        // ---------- Rigidbody ----------
        if (rigBody) {
            rigBody.isKinematic = true;
            rigBody.freezeRotation = true;
        }
        // ---------- Character Collider -----------
        if (charCollider) {
            // The body collider is a trigger, so hits are detected by overlap rather than
            // collision response.
            charCollider.isTrigger = true;
        }
        // ----------- Character Hitboxes ---------
        List<CharacterHitBox> hitBoxes = GetComponentsInChildren<CharacterHitBox>().ToList();
        foreach (CharacterHitBox hitBox in hitBoxes) {
            hitBox.character = this;
        }
        delayDisable = false;
    }

    /// <summary>
    /// Out-of-combat regeneration as a fraction of maxHealth per second. Units without a squad,
    /// invaders, noFight units and dead units never heal here.
    /// </summary>
    void HealingLogic() {
    	if (GameManager.instance.battleTesterMode) {
    		return;
    	}
        if (!status.isAlive || squad == null || traits.noFight || isInvader || stats.health <= 0) {
            return;
        }
        if (stats.health >= stats.maxHealth) {
            return;
        }
        bool canHeal = true;
        float healSpeed = 0.01f;
        // Captains heal at 1% per second even in combat or during an attack. For example, 1000 max
        // health goes from empty to full in 100s.
        if (!traits.isCaptain) {
            if (InvasionManager.instance.attackInProgress || squad.status.isInCombat || status.isInCombat) {
                canHeal = false;
            }
            // Troops heal 0.2% per second (1000 max is 2 hp/s, 500s to full), and heroes heal 0.4%
            // per second (250s to full).
            if (!traits.isHero) {
                healSpeed = 0.002f;
            } else {
                healSpeed = 0.004f;
            }
        }
        if (canHeal) {
            // The clamp keeps health within 0 to maxHealth even when a large deltaTime overshoots.
            stats.health = Mathf.Clamp(stats.health + healSpeed * stats.maxHealth * TimeManager.deltaTime, 0f, stats.maxHealth);
        }
    }

    /// <summary>
    /// Only non-boss Attacker units are scaled. Easy gives x0.8 rounded up, so 101 becomes 81; Brutal
    /// gives x1.5. Medium and other levels are left unchanged.
    /// </summary>
    void InitDifficultyHealth() {
        if (!traits.isBoss) {
            if (team == Team.Attacker) {
                if (InvasionManager.instance.difficulty == DifficultyLevel.Easy) {
                    stats.maxHealth = Mathf.CeilToInt(stats.maxHealth * 0.8f);
                }
                else if (InvasionManager.instance.difficulty == DifficultyLevel.Brutal) {
                    stats.maxHealth = Mathf.CeilToInt(stats.maxHealth * 1.5f);
                }
            }
        }
    }

    /// <summary>
    /// Regenerates 40% of maxStamina per second. While stamina is below zero the rate is halved.
    /// </summary>
    void StaminaLogic() {
        if (!traits.useStamina || !status.isAlive) {
            return;
        }
        bool canRgenStamina = true;
        if (!status.isAlive || status.isAttacking) {
            canRgenStamina = false;
        }
        if (playerControl) {
            if (playerControl.isBlocking || playerControl.isDashing) {
                canRgenStamina = false;
            }
        }
        if (canRgenStamina) {
            // For example, with 100 max: from -50 it recovers at 20/s, crossing zero after 2.5s,
            // then refills at 40/s for another 2.5s.
            float staminaRegen = stats.maxStamina * 0.4f;
            if (stats.stamina < 0f) {
                staminaRegen *= 0.5f;
            }
            if (stats.stamina < stats.maxStamina) {
                stats.stamina += staminaRegen * TimeManager.deltaTime;
            }
        }
        if (stats.stamina > stats.maxStamina) {
            stats.stamina = stats.maxStamina;
        }
    }

    public void ConsumeStamina(float amout) {
        if (!traits.useStamina) {
            return;
        }
        stats.stamina -= amout;
        // Stamina may go as low as -50. This is a debt that isExhausted reports as exhausted, and
        // it refills at half rate until it is back above zero.
        stats.stamina = Mathf.Clamp(stats.stamina, -50f, stats.maxStamina);
    }

    // Random chance to randomly regain maxstamina, else we partially regen
    public void StaminaRegenCheck() {
        // 30% chance of a full refill. Otherwise it adds 25% to 100% of max. The clamp also lifts
        // negative stamina to at least zero.
        if (RandomChance.ChanceCheck(30)) {
            stats.stamina = stats.maxStamina;
        } else {
            stats.stamina += stats.maxStamina * Random.Range(0.25f, 1f);
            stats.stamina = Mathf.Clamp(stats.stamina, 0, stats.maxStamina);
        }
    }

    /// <summary>
    /// The knockdown timer stops while the unit is dead, so a dead unit stays in the knocked-down
    /// animation state.
    /// </summary>
    void GroundedLogic () {
        bool isKnockedDown = false;
        if (knockdownTimer > 0f) {
            if (status.isAlive) {
                knockdownTimer -= TimeManager.deltaTime;
            }
            isKnockedDown = true;
        }
        // Set animation
        if (animator) {
            animator.SetBool("IsKnockedDown", isKnockedDown);
        }
        // Reset attack knockdown state
        if (!status.isAttacking) {
            status.isKnockingDown = false;
            status.isSmashingDown = false;
            status.isGroundAttacking = false;
            stats.useCustomKnockback = false;
            stats.customKnockback = 0f;
        }
        // Grounded Hitbox
        if (groundedHitBox) {
            groundedHitBox.gameObject.SetActive(status.isGrounded);
        }
    }


    // When knocked down
    public void Knockdown (bool smash = false) {
        if (!animator || traits.noKnockdown) {
            return;
        }
        if (charAnim) {
            charAnim.ResetAllTriggers();
        }
        if (smash) {
            animator.SetTrigger("SmashDown");
            if (traits.isHero) {
                charSound.PlayBodyFallSound(BodyFallSoundType.Small);
            }
        } else {
            animator.SetTrigger("Knockdown");
        }
        float cooldown = knockdownDuration;
        if (isPlayer) {
            cooldown = 2f;
        }
        knockdownTimer = cooldown;
        status.isStunned = true;
        if (charAI) {
            charAI.queuedAttack = null;
        }
    }

    /// <summary>
    /// Any positive value also marks the attack as a smash-down. The int parameters on this and the
    /// Enable methods below treat a value of 1 or more as on and 0 or less as off.
    /// </summary>
    public void EnableKnockdown(int smash = 0) {
        status.isKnockingDown = true;
        if (smash > 0) {
            status.isSmashingDown = true;
        }
    }

    public void SetKnockback(float amount) {
        stats.useCustomKnockback = true;
        stats.customKnockback = amount;
    }

    public void EnableGroundAttack() {
        status.isGroundAttacking = true;
    }

    /// <summary>
    /// A maxPoise of zero or less turns poise off and pins it to 0.
    /// </summary>
    void PoiseLogic () {
        // Check if the character is using the Poise stat. Bosses and Heroes may ignore poise
        if (stats.maxPoise <= 0f) {
            stats.poise = 0f;
            return;
        }
        // Character recovers poise instantly after being stunned
        if (traits.maxPoiseWhenStunned && status.isStunned) {
            stats.poise = stats.maxPoise;
        }
        // Cap poise to max
        if (stats.poise > stats.maxPoise) {
            stats.poise = stats.maxPoise;
        }
        // If we are recovering from being hit then reset the poise
        if (poiseRegenTimer > 0) {
            poiseRegenTimer -= TimeManager.deltaTime;
        } else {
            stats.poise = stats.maxPoise;
        }
    }

    public void ResetPoiseRegen() {
        poiseRegenTimer = poiseRegenDelay;
    }

    /// <summary>
    /// Indices outside the weapon collider list are ignored instead of throwing.
    /// </summary>
    public void EnableWeaponCollider(int index) {
        if (equipment.weaponColliders.Count <= 0 || equipment.weaponColliders.Count <= index) {
            return;
        }
        WeaponCollider weaponCollider = equipment.weaponColliders[index];
        if (weaponCollider != null) {
            weaponCollider.EnableCollider(true);
        }
    }

    public void DisableWeaponCollider(int index) {
        if (equipment.weaponColliders.Count <= 0 || equipment.weaponColliders.Count <= index) {
            return;
        }
        WeaponCollider weaponCollider = equipment.weaponColliders[index];
        if (weaponCollider != null) {
            weaponCollider.EnableCollider(false);
        }
    }

    public void DisableAllWeaponColliders() {
        foreach(WeaponCollider wc in equipment.weaponColliders) {
            if (wc == null) {
                continue;
            }
            wc.EnableCollider(false);
        }
    }

    public void EnableAttackTurn(int enable) {
        if (enable <= 0) {
            status.attackTurn = false;
        } else {
            status.attackTurn = true;
        }
    }

    public void EnableAttackDodge(int enable) {
        if (enable <= 0) {
            status.isAttackDodging = false;
        } else {
            status.isAttackDodging = true;
        }
    }

    public void EnableAIAttackCombo(int enable) {
        if (enable > 0) {
            status.attackCombo = true;
        } else {
            status.attackCombo = false;
        }
    }

    public void EnableStunImmune(int enable) {
        if (enable <= 0) {
            status.stunImmune = false;
        } else {
            status.stunImmune = true;
        }
    }

    public void SetDamageModifier (float modifier) {
        stats.damageModifier = modifier;
    }

    /// <summary>
    /// The damage modifier set by SetDamageModifier only lasts while attacking. It falls back to 1
    /// as soon as the attack ends.
    /// </summary>
    void DamageModifierLogic () {
        if (!status.isAttacking) {
            stats.damageModifier = 1f;
        }
    }

    public bool IsEnemy(Character target) {
        if (target == null) {
            return false;
        }
        return IsEnemyTeam(team, target.team);       
    }

    /// <summary>
    /// Any two different teams count as enemies, and no pairs of teams are allied.
    /// </summary>
    public static bool IsEnemyTeam(Team forTeam, Team againstTeam) {
        if (forTeam == againstTeam) {
            return false;
        }
        return true; // For now if they are not the same team then they are enemies
    }

    // Checks the units current status conditions (is Dead, exhausted, etc)
    public void CheckStatuses (bool allowDeath = true) {
        // Dead check
        if (stats.health <= 0f) {
            status.isAlive = false;
            if (!status.hasDied && allowDeath) {
                charAct.Die();
            }
        }
        // Selection check
        bool isSelected = false;
        if (squad != null) {
            if (squad.status.isSelected || ControlManager.instance.hoverSquad == squad) {
                isSelected = true;
            }
        }
        if (home != null) {
            if (ControlManager.instance.selectedBuilding == home || ControlManager.instance.hoverBuilding == home) {
                isSelected = true;
            }
        }
        if (neutralCamp != null && ControlManager.instance.hoverNeutralCamp == neutralCamp) {
            isSelected = true;
        }
        status.isSelected = isSelected;

        // We cant turn if we are both stunned and attacking
        if (status.isStunned) {
            status.attackTurn = false;
        }
        // Attack Status - Reset states if we are not attacking
        if (!status.isAttacking) {
            // These per-attack flags are set by the Enable calls during an attack and are cleared
            // whenever no attack is running.
            status.isAttackDodging = false;
            status.stunImmune = false;
            status.attackCombo = false;
        }
        // if we are set to have a road travel speed bonus, check if we are on a road
        if (stats.bonusRoadSpeed) {
            // Looks up the world map tile every frame, but only for units with the road speed
            // bonus.
            WorldMapTile w = tile;
            if (w.hasRoad) {
                status.isOnRoad = true;
            } else {
                status.isOnRoad = false;
            }
        } else {
            status.isOnRoad = false;
        }
        // Avoiding combat checks for neutral squads
        if (!GameManager.instance.battleTesterMode && isSquadLeader && !squad.isInvader) {
            if (status.isInCombat) {
                avoidingCombatTimer += TimeManager.deltaTime;
                if (avoidingCombatTimer > avoidingCombatThreshhold) {
                    status.isAvoidingCombat = true;
                } else {
                    status.isAvoidingCombat = false;
                }
            } else {
                avoidingCombatTimer = 0;
                status.isAvoidingCombat = false;
            }
        }

    }

    public void ResetAvoidingCombat() {
        status.isAvoidingCombat = false;
        avoidingCombatTimer = 0;
    }

    // Is a position in front of the way we are facing? (positive = left when facing right)
    public bool PositionIsInFront(Vector3 position) {
        Vector3 inFront = myTransform.InverseTransformPoint(position).normalized;
        if (inFront.z > 0f) {
            return true;
        }
        return false;
    }

    // Are we facing the position enough?
    public bool IsFacingPosition(Vector3 position, float extent = 0.95f) {
        Vector3 dir = new Vector3(position.x, myTransform.position.y, position.z);
        float facingExtent = myTransform.InverseTransformPoint(dir).normalized.z;
        if (facingExtent >= extent) {
            return true;
        }
        return false;
    }

    // Makes our character stay inside a circle of radius provided with center
    public void StayInRadius(Vector3 center, float radius) {
        var v = myTransform.position - center;
        var d = v.magnitude;
        if (d > radius) {
            myTransform.position = center + (v / d) * radius;
        }
    }

    // The range from this characters center, to the position. Subtract characterRadius normally to get the range to actually attack
    public float DistanceFromPosition(Vector3 position, bool exact = false) {
        float distance = Vector2.Distance(new Vector2(myTransform.position.x, myTransform.position.z), new Vector2(position.x, position.z));
        if (!exact) {
            distance -= characterRadius;
        }
        return distance;
    }

    /// <summary>
    /// Subtracts both units' radii, so the result is the gap between their edges and may be
    /// negative when they overlap. Targets with a custom collider measure to their closest hit
    /// collider point instead. If that point comes back as zero the result is 0.
    /// </summary>
    public float DistanceFromCharacter(Character character) {
        if (character == null) {
            return 0f;
        }
        Vector3 hitColliderClose = Vector3.zero;
        if (character.customCollider) {
            hitColliderClose = character.GetClosestPositionOnHitCollider(myTransform.position);
            if (hitColliderClose != Vector3.zero) {
                return DistanceFromPosition(hitColliderClose);
            }
            return 0f;
        }
        return DistanceFromPosition(character.myTransform.position) - character.characterRadius;
    }

    /// <summary>
    /// An axis-aligned box test rather than a circle. Each axis passes when the offset, shrunk by
    /// our radius, is within the distance.
    /// </summary>
    public bool IsInSquareDistance(Vector3 position, float distance) {
        // Horizontal check
        float x = myTransform.position.x - position.x;
        float z = myTransform.position.z - position.z;
        bool isInHorizontalRangeOf = false;
        bool isInVerticalRangeOf = false;
        // Horizontal check
        if (x >= 0f && x - characterRadius <= distance) {
            isInHorizontalRangeOf = true;
        }
        if (x < 0f && x + characterRadius >= -distance) {
            isInHorizontalRangeOf = true;
        }
        // Vertical check
        if (z >= 0f && z - characterRadius <= distance) {
            isInVerticalRangeOf = true;
        }
        if (z < 0f && z + characterRadius >= -distance) {
            isInVerticalRangeOf = true;
        }
        if (isInHorizontalRangeOf && isInVerticalRangeOf) {
            return true;
        }
        return false;
    }

    // Gets the closest point on a characters collider. If no character collider then just returns the position. Used primarly for enemy attacking
    public Vector3 GetClosestPositionOnHitCollider(Vector3 from, bool navPos = false) {
        Vector3 closestPosition = myTransform.position;
        List<Vector3> allPoints = new List<Vector3>();
        if (from == Vector3.zero) {
            return closestPosition;
        }
        if (customCollider && hitColliders.Count > 0) {
            foreach (Collider c in hitColliders) {
                if (c == null) {
                    continue;
                }
                allPoints.Add(c.ClosestPointOnBounds(from));
            }
        } else if (charCollider != null) {
            allPoints.Add(charCollider.ClosestPointOnBounds(from));
        }
        List<Vector3> sortedPoints = allPoints.OrderBy(obj => Vector3.Distance(obj, from)).ToList();
        if (sortedPoints.Count > 0) {
            closestPosition = sortedPoints[0];
        }
        if (closestPosition == Vector3.zero) {
            closestPosition = myTransform.position;
        }
        // GetNavPos returns Vector3.zero when no NavMesh point is found within 100 units, and
        // callers receive that zero.
        if (navPos) {
            closestPosition = GetNavPos(closestPosition);
        }
        return closestPosition;
    }

    Vector3 GetNavPos(Vector3 pos) {
        NavMeshHit hit;
        bool blocked = NavMesh.SamplePosition(pos, out hit, 100f, -1);
        if (blocked) {
            return hit.position;
        }
        return Vector3.zero;
    }

    // A Function that activated whenever the character is hit BY THE PLAYER
    public void HitByPlayer () {
        ShowHealthBar(stats.healthPercentage);
    }

    void PlayerControlLogic () {
        if(!playerControl) {
            return;
        }
        if (EntityManager.instance.player == this) {
            playerControl.enabled = true;
        } else {
            playerControl.enabled = false;
        }
    }

    // If this character is a captain, and it is the last surviving mob in its squad, kill it off
    void CaptainLogic () {
        if (!traits.isCaptain) {
            return;
        }
        // Captain dies once all other squad members die
        if (!status.isAlive) {
            return;
        }
        bool killCaptain = false;
        if (squad == null) {
            killCaptain = true;
        }
        if (!killCaptain) {
            int troopCount = squad.troops.Count;
            if (squad.troops.Contains(this)) {
                troopCount--;
            }
            if (troopCount <= 0) {
                killCaptain = true;
            }
        }
        if (killCaptain) {
            stats.health = 0;
        }
    }

    // Called from animation when character shoots a ranged projectile
    void ShootRangedAttackProjectile () {
        Projectile ap = equipment.rangedAttackProjectile;
        if (ap == null || equipment.rangedAttackProjectilePos == null || charAI.rangedTarget == null) {
            return;
        }
        Character target = charAI.rangedTarget;
        Projectile projectile = (Projectile)Instantiate(ap, equipment.rangedAttackProjectilePos.position, equipment.rangedAttackProjectilePos.rotation);
        projectile.team = team;
        projectile.character = this;
        projectile.hitData.character = this;

        projectile.homingTarget = target;
        Vector3 targetPosition = target.myTransform.position;
        projectile.target = targetPosition;
        projectile.target += Random.insideUnitSphere * stats.rangedAttackInaccuracy;
        projectile.target = new Vector3(projectile.target.x, 0f, projectile.target.z);

    }

    /// <summary>
    /// Runs before InitDifficultyHealth, and both run before Init fills health, so the scaled
    /// maxHealth is what a fresh unit starts with. Bosses are skipped by InitDifficultyHealth, so
    /// they are never scaled twice.
    /// </summary>
    void InitBossHealth () {
        if (!traits.isBoss) {
            return;
        }
        if (traits.dynamicBossHealth) {
            int wave = InvasionManager.instance.currentWave;
            if (GameManager.instance.battleTesterMode) {
                // Battle tester mode always uses wave 6, which is a 300 bonus.
                wave = 6;
            }
            int bonusHealth = 0;
            if (wave > 3) {
                // Bonus is wave/3*300 - 300, applied only after wave 3 and capped at 6000. For
                // example, wave 4 gives 100, wave 6 gives 300, wave 9 gives 600, and the cap is
                // reached at wave 63.
                bonusHealth = Mathf.Clamp(Mathf.FloorToInt(((float)wave / 3) * 300 - 300), 0, 6000);
            }
            stats.maxHealth += bonusHealth;
        }
        float modifier = 1f;
        if (InvasionManager.instance.difficulty == DifficultyLevel.Medium) {
            modifier = 0.75f;
        }
        if (InvasionManager.instance.difficulty == DifficultyLevel.Easy) {
            modifier = 0.50f;
        }
        if (InvasionManager.instance.difficulty == DifficultyLevel.Brutal) {
            modifier = 1.5f;
        }
        // Applied after the wave bonus, so the bonus is scaled too. For example, 1000 base at wave
        // 6 is 1300, and Brutal makes it 1950.
        if (modifier != 1f) {
            stats.maxHealth = Mathf.CeilToInt(stats.maxHealth * modifier);
        } 
    }

    public SoundEffect PlayBossEntranceSound () {
        CharacterSound s = gameObject.GetComponent<CharacterSound>();
        if (s == null || s.bossEntranceSound == null) {
            return null;
        }
        SoundEffect sE = (SoundEffect)Instantiate(s.bossEntranceSound, Vector3.zero, Quaternion.identity);
        return sE;
    }

    public void SummonMinion () {
        summonData.SummonMinion();
    }

    void HealthBarLogic () {
        if (!healthBar) {
            return;
        }
    }

    /// <summary>
    /// A new bar is created inactive, filled and updated, then shown, so it never draws for a frame
    /// with default values. startingHealth sets the bottom fill that trails behind the current
    /// health. Calling again on an existing bar only restarts its timer.
    /// </summary>
    public void ShowHealthBar (float startingHealth = 1f, float duration = 3f) {
        if (ControlManager.instance.controlMode != ControlMode.TacticalMode || !status.isAlive) {
            return;
        }
        // Create a new healthbar for this character if it does not already have one
        if (healthBar == null && GameGUI.instance.characterHealthBarPrefab != null && GameGUI.instance.characterHealthBarHolder != null) {
            GUICharacterHealthBar b = (GUICharacterHealthBar)Instantiate(GameGUI.instance.characterHealthBarPrefab, GameGUI.instance.characterHealthBarHolder);
            if (b) {
                b.gameObject.SetActive(false);
                healthBar = b;
                b.character = this;
                b.durtionTimer = duration;
                b.transform.SetParent(GameGUI.instance.characterHealthBarHolder, false);
                if (b.healthBar) {
                    b.healthBar.fillBottomAmount = startingHealth;
                    b.healthBar.fillTopAmount = stats.healthPercentage;
                }
                // Copies the prefab's world scale so the bar keeps the same size under the holder.
                b.transform.localScale = GameGUI.instance.characterHealthBarPrefab.transform.lossyScale;
                b.Update();
                b.gameObject.SetActive(true);
            }
        }
        // Restart the duration if it already exists
        else if (healthBar) {
            healthBar.durtionTimer = duration;
        }
    }

    /// <summary>
    /// The ring is created once per selection, sized to three times the body radius, green for
    /// Defenders and red for Attackers. It is destroyed when the unit is deselected or dies.
    /// </summary>
    void SelectionIndicatorLogic () {
        // Create selection indicator, and set it to our current selection color
        if (status.isAlive && status.isSelected) {
            if (selectionIndicator == null && ControlManager.instance.characterSelectionIndicatorFab != null) {
                selectionIndicator = (CharacterSelectionIndicator)Instantiate(ControlManager.instance.characterSelectionIndicatorFab, myTransform.position, myTransform.rotation);
                selectionIndicator.transform.parent = transform;
                selectionIndicator.SetSize(characterRadius * 3);
                Color indicatorColor = Color.green;
                if (team == Team.Attacker) {
                    indicatorColor = Color.red;
                }
                selectionIndicator.SetColor(indicatorColor);
            }
        }
        // Remove indicator
        else if (selectionIndicator != null) {
            Destroy(selectionIndicator.gameObject);
            selectionIndicator = null;
        }
    }

    /// <summary>
    /// Counts down with Time.deltaTime, while the other timers in this class use
    /// TimeManager.deltaTime. The strength drops back to None only after the timer has run out.
    /// </summary>
    void HitStopLogic () {
        if (hitStopTimer > 0) {
            hitStopTimer -= Time.deltaTime;
        } else {
            hitStopStrength = HitStopStrength.None;
        }
    }

    /// <summary>
    /// Overlapping hits keep the longest stop and the strongest level. The strength comparison
    /// depends on the order of the HitStopStrength enum values.
    /// </summary>
    public void ApplyHitStop (HitStopStrength stopStrength) {
        float hitStopLength = GetHitStopLength(stopStrength);
        if (hitStopLength > hitStopTimer) {
            hitStopTimer = hitStopLength;
        }
        if(stopStrength > hitStopStrength) {
            hitStopStrength = stopStrength;
        }
    }

    /// <summary>
    /// Multiplier for the hit stop playback speed, where 1 means no slow-down. Weak and Medium both
    /// give 0.2; only Strong slows further, to 0.08.
    /// </summary>
    public static float GetHitStopSpeed (HitStopStrength stopStrength) {
        if (stopStrength == HitStopStrength.Weak) {
            return 0.2f;
        } else if (stopStrength == HitStopStrength.Medium) {
            return 0.2f;
        } else if (stopStrength == HitStopStrength.Strong) {
            return 0.08f;
        }
        return 1f;
    }

    /// <summary>
    /// Duration in seconds. For example, Medium and Strong both last 0.06s but differ in speed, so
    /// a Strong stop covers less animation in the same time.
    /// </summary>
    float GetHitStopLength (HitStopStrength stopStrength) {
        if (stopStrength == HitStopStrength.Weak) {
            return 0.03f;
        } else if (stopStrength == HitStopStrength.Medium) {
            return 0.06f;
        } else if (stopStrength == HitStopStrength.Strong) {
            return 0.06f;
        }
        return 0f;
    }

    public void SetHitStop (HitStopStrength stopStrength) {
        stats.damage.hitStopStrength = stopStrength;
    }

    /// <summary>
    /// Immunities block the effect outright. Fire weakness doubles burn duration, so a 3s burn
    /// lasts 6s. The effect instance comes from the global effects table, and nothing happens if
    /// none is defined for the type.
    /// </summary>
    public void ApplyStatusEffect (StatusEffectType statusType, float duration) {
        if (duration <= 0f || stats.statusEffectImmunities.Contains(statusType)) {
            return;
        }
        if (statusType == StatusEffectType.Burning && stats.attributes.Contains(CharacterAttribute.FireWeakness)) {
            duration *= 2;
        }
        StatusEffect ste = Global.instance.effects.GetStatusEffect(statusType);
        if (ste == null) {
            return;
        }
        ste.ApplyEffect(this, duration);
    }

    /// <summary>
    /// Passing 0 or less also stops the NavMeshAgent. A positive value leaves the agent running.
    /// </summary>
    public void BloodPool (int disableNavAgent = 0) {
        effects.DeathBloodPool();
        if (disableNavAgent <= 0) {
            DisableNavAgent();
        }
    }

    // Completely disable all compoents inside this character that would make it use memory
    public void DisableCharacter () {
        delayDisable = false;
        if (charScript) {
            charScript.OnCharacterDisable();
        }
        if (charAI != null) {
            charAI.enabled = false;
        }
        if (charAct != null) {
            charAct.Disable();
        }
        if (charAnim != null) {
            charAnim.enabled = false;
        }
        if (charMove != null) {
            charMove.enabled = false;
        }
        if (charSound != null) {
            charSound.enabled = false;
        }
        equipment.Disable();
        Animator a = this.gameObject.GetComponent<Animator>();
        if (a != null) {
            a.enabled = false;
        }
        DisableNavAgent();
        PlayerControl p = this.gameObject.GetComponent<PlayerControl>();
        if (p != null) {
            p.enabled = false;
        }
        if (playerScript) {
            playerScript.enabled = false;
        }
        if (charCollider != null) {
            charCollider.enabled = false;
        }
        if (groundedHitBox) {
            groundedHitBox.gameObject.SetActive(false);
        }
        if (effects.deathGib) {
            effects.deathGib.DisableAllGibs();
        }
        this.gameObject.AddComponent<BodyRemover>();
        this.enabled = false;
    }

    /// <summary>
    /// Schedules DisableCharacter after the delay in game time, 10s by default. A later call
    /// replaces the pending timer.
    /// </summary>
    public void DisableDelay (float delay = 10f) {
        delayDisable = true;
        delayDisableTimer = delay;
    }

    void DelayDisableLogic () {
        if (!delayDisable) {
            return;
        }
        if (delayDisableTimer > 0) {
            delayDisableTimer -= TimeManager.deltaTime;
        } else {
            DisableCharacter();
            delayDisable = false;
        }
    }

    /// <summary>
    /// Velocity is zeroed before the agent is switched off, so the body does not keep sliding.
    /// </summary>
    public void DisableNavAgent () {
        if (rigBody) {
            rigBody.velocity = Vector3.zero;
        }
        if (navAgent) {
            navAgent.enabled = false;
        }
    }

    void OnDestroy () {
    }

}
