/*
 * Drives one character's behaviour each frame: choosing melee, ranged and building targets,
 * queuing and firing attacks, dodging, strafing, and steering a NavMeshAgent toward squad
 * formation slots or command goals. Update first pushes speed and avoidance settings into the
 * agent, then MainLogic refreshes the target, drops invalid targets and copies the squad's
 * building target. Only non-player characters then run AILogic, a priority chain that picks one
 * behaviour per frame: ability casting, combat, move, attack or follow commands, building sieges,
 * camp exits or formation keeping. Most checks run on countdown timers ticked with
 * TimeManager.deltaTime, and Vector3.zero serves throughout as the marker for "no position".
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class CharacterAI : MonoBehaviour
{
    /// <summary>
    /// Counts down to the next roll on whether to pick a new random spot to shuffle to during
    /// combat; reset to aiWeights.relocationDelay after each roll.
    /// </summary>
    public float combatRelocationTimer;
    /// <summary>
    /// Vector3.zero means no relocation spot; CombatLogic only walks to it when it is non-zero.
    /// </summary>
    public Vector3 combatRelocationPos = Vector3.zero;
    public bool isCombatRelocating;
    /// <summary>
    /// Countdown to the next strafe-direction choice in CombatMoveLogic.
    /// </summary>
    private float decideMovementTimer;
    public AIMovementDirection movementDirection;
    /// <summary>
    /// Set false at the start of every AILogic pass and true once CombatLogic runs; UpdateNavAgent
    /// reads it on the next frame to zero the agent's own speed, so combat movement is driven by
    /// hand through MoveToSteeringTarget.
    /// </summary>
    private bool combatMoving;
    /// <summary>
    /// Characters currently attacking this one; other characters add themselves here through
    /// UpdateAttackers, and this character's own UpdateAttackers prunes it.
    /// </summary>
    public List<Character> attackers = new List<Character>();
    private AttackData _queuedAttack;
    [SerializeField]
    private float attackTimer;
    /// <summary>
    /// When true, MoveToSteeringTarget uses run speed while closing in for the queued attack;
    /// cleared once the attack fires or a new one is queued.
    /// </summary>
    public bool attackRun;
    private float attackRunTimer;
    public AttackData groundAttack;
    public float groundAttackChance;
    public float dodgeTimer;
    public List<string> dodgeAnimations;
    public float attackDashTimer;
    public List<string> attackDashAnimatons;

    public Character target;
    public float updateTargetTimer;
    /// <summary>
    /// Used both as the radius for finding enemies when there is no squad or camp, and as the
    /// default 20 percent chance for backing off and for relocating.
    /// </summary>
    private const float targettingRange = 20f;
    public List<Character> availableTargets = new List<Character>();
    public Character rangedTarget;
    public Building targetBuilding;
    public Vector3 buildingAttackPosition;
    /// <summary>
    /// Building attack position and line of sight are recomputed at most once per second.
    /// </summary>
    private float buildingAttackPositionTimer;
    public bool needLineOfSightToBuilding;
    public bool hasBuildingLineOfSight;
    [SerializeField]
    private float buildingAttackTimer;
    private UnityEngine.Object prevNavMeshOwner;
    private float movementUpdateTimer;
    /// <summary>
    /// Throttle for MoveToPosition, so a new destination is only sent to the agent every half
    /// second.
    /// </summary>
    private const float movementUpdateDelay = 0.5f;
    /// <summary>
    /// Reused as the squad distance past which a troop is warped, the NavMesh sampling radius, the
    /// angular speed multiplier and the base target weight.
    /// </summary>
    private const float maxSquadDistance = 100f;
    /// <summary>
    /// Countdown to the next check on whether this troop has strayed too far from its squad.
    /// </summary>
    private float squadWarpTimer;

    public AttackData queuedAttack {
        get { return _queuedAttack; }
        set { _queuedAttack = value; }
    }
    /// <summary>
    /// Returns a fresh random value on each read, so every attack-run roll is followed by a wait of
    /// 0.5 to 1 second.
    /// </summary>
    private float attackRunTimerDelay {
        get { return UnityEngine.Random.Range(0.5f, 1f); }
    }

    private LayerMask obstacleMask {
        get { return LayerMask.GetMask("Obstacle"); }
    }
    /// <summary>
    /// Random wait of 5 to 10 seconds between squad distance checks, so troops of one squad do not
    /// all check on the same frame.
    /// </summary>
    private float squadWarpDelay {
        get { return UnityEngine.Random.Range(5f, 10f); }
    }

    public AIWeights aiWeights;
    private NavMeshAgent navAgent;
    private Character character;
    private CharacterAction charAct;
    private CharacterMovement charMove;
    private Animator animator;
    private Transform myTransform;

    /// <summary>
    /// Caches sibling components once; later code assumes Character, CharacterMovement,
    /// CharacterAction and the AIWeights asset exist, while the agent and Animator are null-checked
    /// where they are used.
    /// </summary>
    private void Awake() {
        myTransform = transform;
        navAgent = gameObject.GetComponent<NavMeshAgent>();
        character = gameObject.GetComponent<Character>();
        charMove = gameObject.GetComponent<CharacterMovement>();
        charAct = gameObject.GetComponent<CharacterAction>();
        animator = gameObject.GetComponent<Animator>();
    }

    // Use this for initialization
    void Start() {
        Init();
    }

    /// <summary>
    /// The agent is updated before MainLogic, so speed changes take effect from combatMoving as it
    /// was left by the previous frame's AILogic.
    /// </summary>
    private void Update() {
        UpdateNavAgent();
        MainLogic();
    }

    private void Init() {
        UpdateNavigationCosts();
    }

    /// <summary>
    /// Targeting and building-target refresh run for player characters too, so fields such as
    /// target stay current for other code; only the decision and movement chain is skipped for
    /// players.
    /// </summary>
    private void MainLogic() {
        CombatTargetLogic();
        CheckTarget();
        TargetBuildingLogic();
        if (!character.isPlayer) {
            AILogic();
        }
    }

    /// <summary>
    /// Takes a percentage; the integer Random.Range(0, 100) rolls 0 to 99 and the check passes when
    /// chance is at least the roll. For example, a chance of 20 passes on rolls 0 to 20, so 21
    /// times in 100; a chance of 0 still passes on a roll of 0, and 100 or more always passes.
    /// </summary>
    private bool ChanceCheck(float chance) {
        if (chance >= UnityEngine.Random.Range(0, 100)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies only to characters with the road-speed bonus or the resident trait: it makes area 3
    /// ten times cheaper than area 0, so their paths favour area 3. GetPathDistance copies these
    /// same two costs when given this agent.
    /// </summary>
    public void UpdateNavigationCosts() {
        if (navAgent) {
            if (character.stats.bonusRoadSpeed || character.traits.isResident) {
                navAgent.SetAreaCost(0, 10f);
                navAgent.SetAreaCost(3, 1f);
            }
        }
    }

    /// <summary>
    /// Runs one frame of active combat: keeps the attackers list current, then, unless the
    /// character is static in combat, rolls relocation, dodging and squad warping before either
    /// walking to the relocation spot or fighting in melee. Relocation counts as reached within
    /// twice the character radius; for example, a radius of 0.5 ends it within 1 unit.
    /// </summary>
    private void CombatLogic() {
        UpdateAttackers();
        if (character.traits.staticInCombat) {
            StopNavAgent();
            return;
        }
        combatMoving = true;
        CombatRelocationLogic();
        DodgeLogic();
        SquadWarpLogic();
        if (isCombatRelocating && combatRelocationPos != Vector3.zero) {
            float dist = character.DistanceFromPosition(combatRelocationPos);
            if (dist > character.characterRadius * 2) {
                MoveNavAgent(combatRelocationPos);
            }
            else {
                StopNavAgent();
                isCombatRelocating = false;
            }
        }
        else {
            isCombatRelocating = false;
            CombatMeleeLogic();
        }
    }

    /// <summary>
    /// A character counts as in combat if it has a target or any available target, or if its squad
    /// is in combat even when it has none of its own.
    /// </summary>
    public void InCombatLogic() {
        if (availableTargets.Count > 0 || target != null) {
            character.status.isInCombat = true;
        }
        else if (character.squad != null && character.squad.status.isInCombat) {
            character.status.isInCombat = true;
        }
        else {
            character.status.isInCombat = false;
        }
    }

    /// <summary>
    /// Picks the melee behaviour in order: fight a target, attack the squad's building, advance as
    /// an invading leader, or keep formation. With a target, an attack queued but out of range
    /// means pathing toward the target; otherwise, including when nothing is queued, the character
    /// faces the target, tries the attack, stops the agent and strafes.
    /// </summary>
    private void CombatMeleeLogic() {
        if (target != null) {
            MeleeAttackLogic();
            float dist = character.DistanceFromCharacter(target);
            Vector3 attackPos = GetAttackPosition(target);
            if (queuedAttack != null && dist > queuedAttack.range) {
                MoveNavAgent(attackPos);
                QueuedAttackLogic(dist);
                if (character.status.isAttacking) {
                    charMove.TurnTowardsPosition(attackPos, character.stats.turnSpeed);
                }
            }
            else {
                charMove.TurnTowardsPosition(attackPos, character.stats.turnSpeed);
                QueuedAttackLogic(dist);
                StopNavAgent();
                CombatMoveLogic();
            }
        }
        else if (targetBuilding) {
            BuildingCombatLogic();
        }
        else if (character.isSquadLeader && character.squad.isInvader) {
            InvaderAttackLogic();
        }
        else {
            TroopLogic();
        }
    }

    /// <summary>
    /// Returns Vector3.zero for no target or for itself. Targets with a custom collider are
    /// approached at the collider point closest to this character, not at their pivot, so large
    /// bodies are reached at their edge.
    /// </summary>
    private Vector3 GetAttackPosition(Character t) {
        if (t == null || t == character) {
            return Vector3.zero;
        }

        Vector3 attackPos = t.myTransform.position;
        if (t.customCollider) {
            attackPos = t.GetClosestPositionOnHitCollider(myTransform.position);
        }

        return attackPos;
    }

    /// <summary>
    /// The direction is re-decided every aiWeights.decideMovementDelay seconds but applied every
    /// frame at side speed; a negative speed moves backward or to the left.
    /// </summary>
    private void CombatMoveLogic() {
        if (decideMovementTimer > 0) {
            decideMovementTimer -= TimeManager.deltaTime;
        }
        if (decideMovementTimer <= 0) {
            DecideCombatMove();
            decideMovementTimer = aiWeights.decideMovementDelay;
        }
        float moveSpeed = character.stats.sideSpeed;
        if (movementDirection == AIMovementDirection.Back) {
            charMove.MoveForward(-moveSpeed);
        }
        else if (movementDirection == AIMovementDirection.Forward) {
            charMove.MoveForward(moveSpeed);
        }
        else if (movementDirection == AIMovementDirection.Right) {
            charMove.MoveSide(moveSpeed);
        }
        else if (movementDirection == AIMovementDirection.Left) {
            charMove.MoveSide(-moveSpeed);
        }
    }

    /// <summary>
    /// The back-off chance starts at 20 percent and rises to 50 when the target is within 2 units
    /// or inside the queued attack's range, since &amp;&amp; binds tighter than ||. Otherwise the
    /// choice is an even split between right and left. With noSideMovement set, the previous
    /// direction is kept.
    /// </summary>
    private void DecideCombatMove() {
        float backChance = targettingRange;
        if (target != null) {
            float targetDist = character.DistanceFromCharacter(target);
            if (targetDist <= 2f || queuedAttack != null && targetDist <= queuedAttack.range) {
                backChance = 50f;
            }
        }

        if (!aiWeights.noSideMovement) {
            if (ChanceCheck(backChance)) {
                movementDirection = AIMovementDirection.Back;
            }
            else if (RandomChance.ChanceCheck(50f)) {
                movementDirection = AIMovementDirection.Right;
            }
            else {
                movementDirection = AIMovementDirection.Left;
            }
        }

    }

    /// <summary>
    /// When the timer expires, a ground attack may be queued on a grounded target; otherwise a
    /// random valid melee attack replaces the queued one, possibly with null. The attack-run state
    /// is cleared so the next run roll happens at once.
    /// </summary>
    private void MeleeAttackLogic() {
        if (attackTimer > 0 && !character.status.isAttacking && !character.status.isGrounded) {
            attackTimer -= TimeManager.deltaTime;
        }
        if (attackTimer <= 0f) {
            if (!GroundAttackCheck()) {
                queuedAttack = GetBestMeleeAttack();
            }
            ResetAttackTimer();
            attackRun = false;
            attackRunTimer = 0;
            character.StaminaRegenCheck();
        }
    }

    public void ResetAttackTimer() {
        attackTimer = aiWeights.attackDelay;
    }

    /// <summary>
    /// Fires a follow-up attack from combo list comboIndex, with recovery cancelled, when the combo
    /// roll passes and the target is within twice that attack's range; for example, an attack with
    /// range 2 fires up to 4 units away. Players, dead, stunned or exhausted characters and those
    /// without a target never chain.
    /// </summary>
    public void MeleeComboCheck(int comboIndex = 0) {
        if (!enabled || !character.status.isAlive || character.status.isStunned || character.isPlayer || target == null || character.isExhausted) {
            return;
        }
        if (ChanceCheck(aiWeights.comboChance)) {
            if (comboIndex >= 0) {
                if (charAct.comboAttackLists.Count > 0 && charAct.comboAttackLists.Count > comboIndex) {
                    List<AttackData> attacks = charAct.comboAttackLists[comboIndex].GetAttacks();
                    if (attacks.Count > 0) {
                        AttackData attack = attacks[UnityEngine.Random.Range(0, attacks.Count)];
                        if (character.DistanceFromCharacter(target) <= attack.range * 2) {
                            attack.ExecuteAttack(character, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues a random opening attack and sets the relocation and attack timers to their full
    /// delays, so relocation is not rolled and MeleeAttackLogic does not overwrite this attack
    /// until those timers run out.
    /// </summary>
    public void EnterCombatAttackCheck() {
        if (charAct.enterCombatAttacks.Count <= 0) { return; }
        queuedAttack = charAct.enterCombatAttacks[UnityEngine.Random.Range(0, charAct.enterCombatAttacks.Count)];
        isCombatRelocating = false;
        combatRelocationTimer = aiWeights.relocationDelay;
        attackTimer = aiWeights.attackDelay;
    }

    /// <summary>
    /// Only applies against a grounded target and only when groundAttackChance is positive; on
    /// success it queues groundAttack and returns true, so MeleeAttackLogic skips choosing a normal
    /// attack.
    /// </summary>
    public bool GroundAttackCheck() {
        if (target == null || !target.status.isGrounded || character.isPlayer || !character.status.isAlive || groundAttackChance <= 0) {
            return false;
        }
        if (RandomChance.ChanceCheck(groundAttackChance)) {
            queuedAttack = groundAttack;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inside an open combo window the character may attack even though canAttack is false, and
    /// that attack is executed with recovery cancelled. Once fired, the queue and run flag are
    /// cleared, so MeleeAttackLogic must queue the next attack.
    /// </summary>
    private void QueuedAttackLogic(float targetDist) {
        if (queuedAttack == null) return;

        AttackDashLogic();
        AttackRunLogic();
        bool canAttack = character.canAttack;
        bool cancelRecovery = false;

        if (!canAttack && character.status.isAttacking && character.status.attackCombo) {
            canAttack = true;
            cancelRecovery = true;
        }
        if (targetDist <= queuedAttack.range && canAttack) {
            queuedAttack.ExecuteAttack(character, cancelRecovery);
            queuedAttack = null;
            attackRun = false;
        }
    }

    /// <summary>
    /// A zero or negative attackRunChance turns running off entirely. Once attackRun is set it
    /// stays set until the attack fires; otherwise the chance is rolled again after each random 0.5
    /// to 1 second wait.
    /// </summary>
    private void AttackRunLogic() {
        // can't attack run
        if (aiWeights.attackRunChance <= 0) {
            attackRun = false;
            return;
        }
        if (attackRun) return;
        if (attackRunTimer > 0) {
            attackRunTimer -= TimeManager.deltaTime;
        }
        else {
            if (RandomChance.ChanceCheck(aiWeights.attackRunChance)) {
                attackRun = true;
            }
            attackRunTimer = attackRunTimerDelay;
        }
    }

    /// <summary>
    /// Copies the attack list and filters it through IsValidAttack, which rolls each attack's own
    /// chance anew on every call, so chance-gated attacks drop in and out between calls. It then
    /// picks uniformly at random among those left, or returns null when none remain or there is no
    /// target.
    /// </summary>
    public AttackData GetBestMeleeAttack(bool removeOutOfRange = false) {
        if (target == null || character == null || charAct.Attacks.Count <= 0) {
            return null;
        }
        float dist = character.DistanceFromCharacter(target);
        List<AttackData> validAttacks = new List<AttackData>();
        validAttacks.AddRange(charAct.Attacks);
        validAttacks.RemoveAll(obj => obj == null || !IsValidAttack(obj, target, dist));
        if (removeOutOfRange) {
            // out of range
            validAttacks.RemoveAll(obj => {
                return dist > obj.range;
            });
        }
        if (validAttacks.Count > 0) {
            return validAttacks[UnityEngine.Random.Range(0, validAttacks.Count)];
        }
        return null;
    }

    /// <summary>
    /// Rejects ground-only attacks against airborne targets, attacks whose chance roll fails, and
    /// attacks still cooling down.
    /// </summary>
    private bool IsValidAttack(AttackData attack, Character target, float targetDistance) {
        // invalid
        if (attack == null || target == null) {
            return false;
        }
        // can't hit flying target
        if (attack.groundAttack && !target.status.isGrounded) {
            return false;
        }
        // failed chance
        if (attack.hasChance && !RandomChance.ChanceCheck(attack.chance)) {
            return false;
        }
        // this shit is still on cooldown
        if (attack.onCooldown) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Dodging is only considered when the character is free to act and has no attack queued, and
    /// is rolled at most once per aiWeights.dodgeTimerDelay.
    /// </summary>
    private void DodgeLogic() {
        if (!aiWeights.hasDodging) {
            return;
        }
        if (!character.canAttack || queuedAttack != null) {
            return;
        }
        if (dodgeTimer > 0) {
            dodgeTimer -= TimeManager.deltaTime;
        }
        else {
            if (ShouldDodge()) {
                DoDodge();
            }
            dodgeTimer = aiWeights.dodgeTimerDelay;
        }
    }

    /// <summary>
    /// Clears pending animator triggers so a queued attack trigger cannot fire after the dodge, and
    /// marks the character as attacking and dodging so other logic treats it as busy.
    /// </summary>
    private void DoDodge() {
        character.charAnim.ResetAllTriggers();
        character.status.isAttacking = true;
        character.status.isAttackDodging = true;
        if (character.animator && dodgeAnimations.Count > 0) {
            character.animator.SetTrigger(dodgeAnimations[UnityEngine.Random.Range(0, dodgeAnimations.Count)]);
        }
    }

    /// <summary>
    /// First passes the dodgeChance roll, then dodges if any registered attacker is mid-attack
    /// within 5 units, or if the player is an enemy, is attacking within 3 units and is facing this
    /// character within the 0.5 threshold.
    /// </summary>
    private bool ShouldDodge() {
        if (!RandomChance.ChanceCheck(aiWeights.dodgeChance)) {
            return false;
        }
        bool dodge = false;
        // dodge from attackers
        if (character.charAI.attackers.Count > 0) {
            foreach (Character attacker in character.charAI.attackers) {
                if (attacker.status.isAttacking && character.DistanceFromCharacter(attacker) <= 5.0f) {
                    dodge = true;
                }
            }
        }
        Character player = EntityManager.instance.player;
        // dodge from player counterattack
        if (!dodge && player != null && player.team != character.team && player.status.isAttacking && character.DistanceFromCharacter(player) <= 3.0f && player.IsFacingPosition(character.myTransform.position, 0.5f)) {
            dodge = true;
        }
        return dodge;
    }

    /// <summary>
    /// Dashes only when the target is at least 2 units beyond the queued attack's range; for
    /// example, at a distance of 6 with a range-3 attack the gap is 3, so the dash roll is made.
    /// With no dash animations listed, the trigger "Dash" is used.
    /// </summary>
    private void AttackDashLogic() {
        if (!aiWeights.hasAttackDashing) {
            return;
        }
        if (!character.canAttack || queuedAttack == null || target == null) {
            return;
        }
        if (attackDashTimer > 0) {
            attackDashTimer -= TimeManager.deltaTime;
        }
        else {
            if ((character.targetDistance - queuedAttack.range) >= 2.0f && RandomChance.ChanceCheck(aiWeights.attackDashChance) && animator) {
                string attackDash = "Dash";
                if (attackDashAnimatons.Count > 0) {
                    attackDash = attackDashAnimatons[UnityEngine.Random.Range(0, attackDashAnimatons.Count)];
                }
                animator.SetTrigger(attackDash);
            }
            attackDashTimer = aiWeights.attackDashDelay;
        }
    }

    /// <summary>
    /// Adds this character to its target's attackers list, then prunes its own list of entries that
    /// are null, dead, or no longer targeting it; each list therefore only holds live characters
    /// aimed at its owner.
    /// </summary>
    public void UpdateAttackers() {
        if (target != null && !target.charAI.attackers.Contains(character)) {
            target.charAI.attackers.Add(character);
        }
        attackers.RemoveAll(obj => obj == null || obj.target != character || !obj.status.isAlive);
    }

    /// <summary>
    /// Attack position and line of sight are refreshed once per second. Gates, siege units and
    /// characters with a building attack range stop within that range (1.5 by default); standing on
    /// the building's own tile always stops. Missing required line of sight overrides both and
    /// keeps the unit moving. A zero attack position leaves the character idle.
    /// </summary>
    private void BuildingCombatLogic() {
        if (!targetBuilding || targetBuilding.status.isDestroyed) {
            ResetBuildingCombatValues();
            return;
        }
        WorldMapTile curTile = character.tile;
        if (buildingAttackPositionTimer > 0) {
            buildingAttackPositionTimer -= TimeManager.deltaTime;
        }
        else {
            buildingAttackPosition = GetBuildingAttackPosition(targetBuilding);
            if (needLineOfSightToBuilding) {
                hasBuildingLineOfSight = CheckBuildingLineOfSight(curTile);
            }
            buildingAttackPositionTimer = 1f;
        }

        // Zero here means no active attack collider was found, or NavMesh sampling failed.
        if (buildingAttackPosition != Vector3.zero) {
            bool shouldStop = false;
            if (targetBuilding.typeReference == BuildingType.Gate || character.traits.isSiege || character.stats.buildingAttackRange > 0) {
                float buildingStopDistance = 1.5f;
                if (character.stats.buildingAttackRange > 0) {
                    buildingStopDistance = character.stats.buildingAttackRange;
                }
                if (character.DistanceFromPosition(buildingAttackPosition) <= buildingStopDistance) {
                    shouldStop = true;
                }
            }

            // close range
            if (curTile && curTile.building == targetBuilding) {
                shouldStop = true;
            }

            if (needLineOfSightToBuilding && !hasBuildingLineOfSight) {
                shouldStop = false;
            }

            if (shouldStop) {
                StopNavAgent();
                BuildingAttackLogic();
            }
            else {
                MoveToPosition(buildingAttackPosition);
            }

        }
    }

    /// <summary>
    /// The attack timer only counts down while the character can attack and, when line of sight is
    /// required, faces the building centre within the 0.9 threshold. On expiry it plays the
    /// "AttackBuilding" animation trigger; health is only reduced in HitBuilding.
    /// </summary>
    private void BuildingAttackLogic() {
        if (targetBuilding == null || buildingAttackPosition == Vector3.zero) {
            return;
        }
        charMove.TurnTowardsPosition(targetBuilding.centerPosition, character.stats.turnSpeed);
        bool facingBuilding = true;
        if (needLineOfSightToBuilding && !character.IsFacingPosition(targetBuilding.centerPosition, 0.9f)) {
            facingBuilding = false;
        }
        if (buildingAttackTimer > 0) {
            if (character.canAttack && facingBuilding) {
                buildingAttackTimer -= TimeManager.deltaTime;
            }
        }
        else {
            if (animator && character.canAttack) {
                animator.SetTrigger("AttackBuilding");
                buildingAttackTimer = aiWeights.attackDelay;
            }
        }
    }

    /// <summary>
    /// Snaps the closest point of each active attack collider to the NavMesh and returns the
    /// nearest by straight-line distance. A building with no attack colliders is approached at its
    /// centre; if all colliders are missing or inactive, Vector3.zero is returned.
    /// </summary>
    public Vector3 GetBuildingAttackPosition(Building building) {
        if (building == null) {
            return Vector3.zero;
        }
        // post-war bandits with no defenses; attack the actual building
        if (building.attackColliders.Count <= 0) {
            return GetNavPos(building.centerPosition);
        }
        List<Vector3> attackPositions = new List<Vector3>();
        foreach (Collider attackCollider in building.attackColliders) {
            if (!attackCollider || !attackCollider.gameObject.activeInHierarchy) { continue; }
            attackPositions.Add(GetNavPos(attackCollider.ClosestPoint(myTransform.position)));
        }
        if (attackPositions.Count > 0) {
            attackPositions = attackPositions.OrderBy(obj => {
                return Vector3.Distance(myTransform.position, obj);
            }).ToList();

            return attackPositions[0];
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Standing on the building's tile counts as having sight. Otherwise a line cast from 1 unit
    /// above the character's feet to the attack position must not hit the Obstacle layer.
    /// </summary>
    private bool CheckBuildingLineOfSight(WorldMapTile curTile = null) {
        if (targetBuilding == null) {
            return false;
        }
        if (!needLineOfSightToBuilding) {
            return true;
        }
        if (curTile != null && curTile.building == targetBuilding) { return true; }
        if (Physics.Linecast(character.myTransform.position + new Vector3(0, 1, 0), buildingAttackPosition, obstacleMask)) { return false; }
        return true;
    }

    /// <summary>
    /// Subtracts base damage plus the bonus building damage from the building's health, plays a
    /// wood or stone hit sound only within 60 units of the camera, then lets the building react
    /// through OnBuildingHit.
    /// </summary>
    public void HitBuilding() {
        if (targetBuilding == null || character == null) {
            return;
        }
        targetBuilding.stats.health -= character.stats.damage.damage + character.stats.bonusBuildingDamage;
        // build sound
        float distToBuilding = character.distanceFromCamera;
        if (distToBuilding <= 60f) {
            string attackSoundName = string.Empty;
            if (targetBuilding.hitSoundType == BuildingHitSoundType.Wood) {
                attackSoundName = "HitBuildingWood";
            }
            else if (targetBuilding.hitSoundType == BuildingHitSoundType.Stone) {
                attackSoundName = "HitBuildingStone";
            }
            MasterAudio.PlaySound3DAtVector3AndForget(attackSoundName, myTransform.position);
        }

        targetBuilding.OnBuildingHit(character);
    }

    /// <summary>
    /// TargetBuildingLogic copies the squad's building target every frame, so clearing
    /// targetBuilding here lasts only until the next frame unless the squad has cleared it too.
    /// </summary>
    private void ResetBuildingCombatValues() {
        buildingAttackTimer = 0;
        buildingAttackPosition = Vector3.zero;
        targetBuilding = null;
    }

    /// <summary>
    /// Characters with noFight never hold a target. While no target is held, the countdown is
    /// capped at 1 second, so a search runs within a second even when targetUpdateDelay is longer.
    /// </summary>
    private void CombatTargetLogic() {
        // harmless mfcker
        if (character.traits.noFight) {
            target = null;
            return;
        }
        if (target == null && updateTargetTimer > 1f) {
            updateTargetTimer = 1f;
        }
        if (updateTargetTimer > 0) {
            updateTargetTimer -= TimeManager.deltaTime;
        }
        if (updateTargetTimer <= 0) {
            target = GetCombatTarget();
            updateTargetTimer = aiWeights.targetUpdateDelay;
        }
    }

    /// <summary>
    /// Squad members and camp members copy the shared list of their squad or camp without filtering
    /// it here. Lone characters query enemies within 20 units themselves, skip duplicates and drop
    /// null, dead and non-enemy entries.
    /// </summary>
    private void UpdateAvailableTargets() {
        availableTargets.Clear();
        if (character.squad) {
            availableTargets.AddRange(character.squad.availableTargets);
        }
        else if (character.neutralCamp) {
            availableTargets.AddRange(character.neutralCamp.availableTargets);
        }
        else {
            foreach (Character target in EntityManager.instance.GetEnemyCharactersInRange(character, targettingRange)) {
                if (!availableTargets.Contains(target)) {
                    availableTargets.Add(target);
                }
            }

            availableTargets.RemoveAll(obj => obj == null || !obj.status.isAlive || !character.IsEnemy(obj));
        }
    }

    /// <summary>
    /// Keeps the current target while the character is mid-attack. Otherwise it weights every
    /// targetable candidate, sorts from highest weight down, drops targets that fail
    /// TargetTooManyAttackers and returns the first one left, or null.
    /// </summary>
    public Character GetCombatTarget() {
        UpdateAttackers();
        UpdateAvailableTargets();

        CheckRangedTarget();
        if (target != null && character.status.isAttacking) {
            return target;
        }

        List<Character> validTargets = new List<Character>();
        validTargets.AddRange(availableTargets);
        // remove usurpers
        validTargets.RemoveAll(obj => obj == null || !obj.canBeTargeted);
        foreach (Character t in validTargets) {
            if (t == null) {
                continue;
            }
            AssignTargetWeight(t);
        }
        validTargets = validTargets.OrderByDescending(b => b.targetWeight).ToList();
        validTargets.RemoveAll(obj => TargetTooManyAttackers(obj));
        Character newTarget = null;
        if (validTargets.Count > 0) {
            newTarget = validTargets[0];
        }
        return newTarget;
    }

    /// <summary>
    /// Only targets that avoid combat or have noFight go on to the attacker count; this character
    /// is left out of the count, so it is never blocked by its own attack.
    /// </summary>
    private bool TargetTooManyAttackers(Character target) {
        if (target == null) {
            return false;
        }

        // don't target women and children
        if (!target.status.isAvoidingCombat && !target.traits.noFight) {
            return false;
        }

        target.charAI.UpdateAttackers();
        bool tooMany = false;
        int maxAttackers = 9999;
        int attackerCount = target.charAI.attackers.Count;
        if (target.charAI.attackers.Contains(character)) {
            attackerCount -= 1;
        }
        if (attackerCount >= maxAttackers) {
            tooMany = true;
        }
        return tooMany;
    }

    /// <summary>
    /// Weight starts at 100, minus penalties for attacker count and distance from AIWeights, plus
    /// random bonuses. For example, a target at 0.25 health percentage gains 12 × 0.75 = 9, scaled
    /// by 0.8 to 1.2, which gives 7.2 to 10.8; one targeting this character adds 5 to 10, a player
    /// adds 3 to 6, and a captain loses 2 to 5.
    /// </summary>
    private void AssignTargetWeight(Character t) {
        if (t == null) {
            return;
        }
        float weight = maxSquadDistance;

        weight -= AIWeights.TargetAttackerCountWeight(character, t);
        weight -= AIWeights.TargetDistanceWeight(character, t);

        // my personal target
        if (t.target != null && t.target == character) {
            weight += UnityEngine.Random.Range(5f, 10.0f);
        }

        // health
        float healthPercent = 1.0f - t.stats.healthPercentage;
        weight += (12.0f * healthPercent) * UnityEngine.Random.Range(0.8f, 1.2f);
        if (t.traits.isCaptain) {
            weight -= UnityEngine.Random.Range(2.0f, 5.0f);
        }

        if (t.isPlayer) {
            weight += UnityEngine.Random.Range(3f, 6f);
        }

        t.targetWeight = weight;
    }

    /// <summary>
    /// The current target is dropped once it can no longer be targeted or is no longer an enemy.
    /// </summary>
    private void CheckTarget() {
        if (target != null) {
            bool invalid = true;
            if (!target.canBeTargeted || !character.IsEnemy(target)) {
                invalid = false;
            }
            if (!invalid) {
                target = null;
            }
        }
    }

    private void TargetBuildingLogic() {
        if (!character.squad) {
            targetBuilding = null;
            return;
        }
        targetBuilding = character.squad.targetBuilding;
    }

    /// <summary>
    /// Every relocationDelay seconds a roll decides whether the character walks to a fresh random
    /// spot; failing the roll also ends any relocation in progress.
    /// </summary>
    private void CombatRelocationLogic() {
        if (combatRelocationTimer > 0) {
            combatRelocationTimer -= TimeManager.deltaTime;
        }
        if (combatRelocationTimer <= 0) {
            if (ShouldCombatRelocate()) {
                combatRelocationPos = GetRelocationPosition();
                isCombatRelocating = true;
            }
            else {
                isCombatRelocating = false;
            }
            combatRelocationTimer = aiWeights.relocationDelay;
        }
    }

    /// <summary>
    /// The chance defaults to 20 percent unless the weights supply their own.
    /// </summary>
    private bool ShouldCombatRelocate() {
        float chance = targettingRange;
        if (aiWeights.useCustomRelocation) {
            chance = aiWeights.customRelocationChance;
        }
        if (ChanceCheck(chance)) {
            return true;
        }
        return false;
    }

    // Get a random position for moving around in combat
    private Vector3 GetRelocationPosition() {
        Vector3 position = Vector3.zero;
        Vector3 curPos = myTransform.position;
        float relocationRadius = 3f;
        if (aiWeights.useCustomRelocation) {
            relocationRadius = aiWeights.customRelocationDistance;
        }
        position = GetNavPos(curPos + UnityEngine.Random.insideUnitSphere * relocationRadius);

        return position;
    }

    /// <summary>
    /// Zeroing the timers makes relocation, attack choice and target search all run on the next
    /// update.
    /// </summary>
    private void ResetCombatValues() {
        isCombatRelocating = false;
        attackTimer = 0;
        combatRelocationTimer = 0;
        updateTargetTimer = 0;
        combatRelocationPos = Vector3.zero;
        attackers.Clear();
        target = null;
    }

    /// <summary>
    /// Members of the squad named as the ranged attack order get a random weight of 5 to 10 and all
    /// others 0 to 5, so ordered targets rank first except on an exact tie at 5; within each group
    /// the choice is random.
    /// </summary>
    public Character GetRangedTarget() {
        if (character.squad == null || character.squad.availableRangedTargets.Count <= 0) {
            return null;
        }
        List<Character> validTargets = new List<Character>();
        validTargets.AddRange(character.squad.availableRangedTargets);
        foreach (Character t in validTargets) {
            if (t == null) {
                continue;
            }
            if (t.squad != null && t.squad == character.squad.command.attackTargetRanged) {
                t.targetWeight = UnityEngine.Random.Range(5f, 10f);
            }
            else {
                t.targetWeight = UnityEngine.Random.Range(0f, 5f);
            }
        }

        if (validTargets.Count > 0) {
            validTargets = validTargets.OrderByDescending(obj => obj.targetWeight).ToList();
            return validTargets[0];
        }
        return null;
    }

    /// <summary>
    /// The ranged target is chosen at once, but the shot fires after a random 0 to 0.5 second
    /// delay, so troops called together do not fire on the same frame.
    /// </summary>
    public void DoRangedAttack() {
        rangedTarget = GetRangedTarget();
        StartCoroutine(_DoRangedAttack());
    }

    private IEnumerator _DoRangedAttack() {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.5f));
        RangedAttack();
    }

    /// <summary>
    /// Fires only if the character can attack and is within 5 units of its formation slot; the
    /// character script is notified before the "RangedAttack" animation trigger.
    /// </summary>
    private void RangedAttack() {
        if (!CanRangedAttack()) { return; }
        if (character.charScript) {
            character.charScript.OnRangedAttack();
        }
        if (animator) {
            animator.SetTrigger("RangedAttack");
        }
    }

    /// <summary>
    /// A ranged target is dropped once the character is in melee combat or its squad no longer
    /// lists that target.
    /// </summary>
    private void CheckRangedTarget() {
        if (rangedTarget == null) {
            return;
        }
        if (character.status.isInCombat || (character.squad != null && !character.squad.availableRangedTargets.Contains(rangedTarget))) {
            rangedTarget = null;
        }
    }

    private bool CanRangedAttack() {
        if (!character.canAttack || character.DistanceFromPosition(GetFormationPosition()) > 5) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Acceleration is set high so the agent reaches its speed almost at once. In combat the
    /// agent's own speed is zero and movement is applied by hand; otherwise speeds scale with the
    /// time scale; for example, turnSpeed 5 at time scale 1 gives 500 degrees per second. The
    /// leader gets a lower avoidance priority value, which Unity treats as more important, so
    /// troops give way to it.
    /// </summary>
    public void UpdateNavAgent() {
        if (!character || !navAgent) { return; }
        navAgent.acceleration = 1000f;
        if (combatMoving) {
            navAgent.angularSpeed = 0f;
            navAgent.speed = 0f;
        }
        else {
            navAgent.angularSpeed = character.stats.turnSpeed * maxSquadDistance * TimeManager.instance.timeScale;
            float moveSpeed = character.stats.moveSpeed;

            navAgent.speed = moveSpeed * TimeManager.instance.timeScale;
        }

        if (!character.canMove) {
            StopNavAgent();
        }

        int avoidancePriority = character.navCollisionPriority;
        if (character.isSquadLeader) {
            // give priority to leader
            avoidancePriority -= 1;
        }
        navAgent.avoidancePriority = avoidancePriority;
    }

    /// <summary>
    /// Clears the path as well as stopping, so a later MoveNavAgent starts a fresh path.
    /// </summary>
    public void StopNavAgent() {
        if (navAgent && navAgent.enabled) {
            navAgent.isStopped = true;
            navAgent.ResetPath();
        }
    }

    /// <summary>
    /// Characters that cannot move are stopped instead. During combat the agent plans the path but
    /// does not move, so the character steps toward the path's next corner each call.
    /// </summary>
    public void MoveNavAgent(Vector3 destination) {
        if (navAgent && navAgent.enabled && character.canMove) {
            navAgent.isStopped = false;
            navAgent.SetDestination(destination);
            if (combatMoving) {
                MoveToSteeringTarget();
            }
        }
        else {
            StopNavAgent();
        }
    }

    /// <summary>
    /// Walks and turns toward the agent's next path corner, using run speed when the queued attack
    /// is a running attack or an attack run was rolled.
    /// </summary>
    private void MoveToSteeringTarget() {
        if (!navAgent || !navAgent.enabled || !character.canMove) { return; }
        Vector3 steeringPos = navAgent.steeringTarget;
        if (steeringPos != myTransform.position) {
            float moveSpeed = character.stats.moveSpeed;

            if (queuedAttack != null) {
                if (queuedAttack.run || attackRun) {
                    moveSpeed = character.stats.runSpeed;
                }
            }

            charMove.MoveTowardsPosition(steeringPos, moveSpeed);
            charMove.TurnTowardsPosition(steeringPos, character.stats.turnSpeed);
        }
    }

    /// <summary>
    /// Sends a destination at most every 0.5 seconds and returns true on the frames in between, so
    /// only a call that sends one can report an incomplete path. With warpOnInvalid, an unreachable
    /// goal teleports the agent there; navPos snaps the goal to the NavMesh first.
    /// </summary>
    public bool MoveToPosition(Vector3 position, bool warpOnInvalid = false, bool navPos = false) {
        bool validMovementDestination = true;
        if (movementUpdateTimer > 0) {
            movementUpdateTimer -= TimeManager.deltaTime;
        }
        else {
            if (navPos) {
                position = GetNavPos(position);
            }
            MoveNavAgent(position);
            movementUpdateTimer = movementUpdateDelay;
            if (navAgent.pathStatus != NavMeshPathStatus.PathComplete) {
                validMovementDestination = false;
                if (warpOnInvalid) {
                    WarpToPosition(position);
                }
            }
        }
        return validMovementDestination;
    }

    public void WarpToPosition(Vector3 position) {
        if (navAgent) {
            navAgent.Warp(position);
        }
    }

    // warp to the nav mesh if possible
    public void WarpToNavMesh() {
        if (navAgent == null) { return; }
        Vector3 navPos = GetNavPos(myTransform.position);
        WarpToPosition(navPos);
    }

    /// <summary>
    /// Zeroing the throttle makes the next MoveToPosition call send its destination at once.
    /// </summary>
    public void ResetMovementUpdateTimer() {
        movementUpdateTimer = 0f;
    }

    /// <summary>
    /// A path distance of -1 means no complete path. A maxDistance of 0 or less means any path
    /// length is accepted; the path uses this agent's area mask and costs.
    /// </summary>
    public bool HasPathToTile(WorldMapTile tile, float maxDistance = 0f, bool adjustToNav = false) {
        if (tile == null) {
            return false;
        }
        Vector3 pos = tile.position;
        if (adjustToNav) {
            pos = GetNavPos(tile.position);
        }
        float pathDist = GetPathDistance(myTransform.position, pos, navAgent);
        if (pathDist <= -1f) {
            return false;
        }
        if (maxDistance > 0) {
            if (pathDist > maxDistance) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the last corner of the path toward the NavMesh-snapped position, which for a partial
    /// path is the nearest point the agent can reach; Vector3.zero when the path has no corners.
    /// </summary>
    public Vector3 GetClosestNavPosition(Vector3 position) {
        NavMeshPath path = new NavMeshPath();
        navAgent.CalculatePath(GetNavPos(position), path);
        Debug.Log(path.corners.Length);
        if (path.corners.Length <= 0) {
            return Vector3.zero;
        }
        return path.corners[path.corners.Length - 1];
    }

    // get a position on the nav mesh
    public static Vector3 GetNavPos(Vector3 pos) {
        NavMeshHit hit;
        if (NavMesh.SamplePosition(pos, out hit, maxSquadDistance, -1)) {
            return hit.position;
        }
        else {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Sums VectorTools.FlatDistance between each pair of consecutive corners; an invalid path or
    /// one with fewer than two corners gives 0.
    /// </summary>
    public static float GetNavPathLength(NavMeshPath path) {
        float length = 0f;
        if (path.status != NavMeshPathStatus.PathInvalid && path.corners.Length > 1) {
            for (int i = 1; i < path.corners.Length; i++) {
                length += VectorTools.FlatDistance(path.corners[i - 1], path.corners[i]);
            }
        }
        return length;
    }

    /// <summary>
    /// With an agent, the query copies its area mask and the costs of areas 0 and 3 set by
    /// UpdateNavigationCosts, so distances match the paths that agent would take. Only complete
    /// paths give a length; anything else returns -1.
    /// </summary>
    public static float GetPathDistance(Vector3 fromPos, Vector3 toPos, NavMeshAgent filterAgent = null) {
        NavMeshPath path = new NavMeshPath();
        // using filter agent
        NavMeshQueryFilter navFilter = new NavMeshQueryFilter() {
            areaMask = NavMesh.AllAreas
        };
        if (filterAgent) {
            navFilter.areaMask = filterAgent.areaMask;
            navFilter.SetAreaCost(0, filterAgent.GetAreaCost(0));
            navFilter.SetAreaCost(3, filterAgent.GetAreaCost(3));
        }
        NavMesh.CalculatePath(fromPos, toPos, navFilter, path);
        if (path.status == NavMeshPathStatus.PathComplete) {
            return GetNavPathLength(path);
        }
        return -1f;
    }

    /// <summary>
    /// Disabling and re-enabling the agent reinitialises it while keeping its former enabled state;
    /// afterwards the throttle is cleared and the area costs applied again.
    /// </summary>
    public void RefreshNavAgent() {
        if (navAgent) {
            bool enabled = navAgent.enabled;
            navAgent.enabled = false;
            navAgent.enabled = enabled;
            ResetMovementUpdateTimer();
            UpdateNavigationCosts();
        }
    }

    /// <summary>
    /// Only living squad troops that are not the leader run this: they walk to their formation
    /// slot, warping there if no full path exists, and stop within 1 unit.
    /// </summary>
    private void TroopLogic() {
        if (!character.status.isAlive || !character.squad || character.isSquadLeader) { return; }
        if (character.squad != null) {
            Vector3 squadPos = GetFormationPosition();
            if (character.DistanceFromPosition(squadPos) > 1f) {
                MoveToPosition(squadPos, true);
            }
            else {
                StopNavAgent();
            }
        }

        // ranged targeting
        if (rangedTarget != null && character.status.isAttacking) {
            charMove.TurnTowardsPosition(rangedTarget.myTransform.position, character.stats.turnSpeed);
        }
    }

    private void SquadLeaderLogic() {
        if (character.squad.command.attackTargetRanged != null) {
            charMove.TurnTowardsPosition(character.squad.command.attackTargetRanged.myTransform.position, character.stats.turnSpeed);
        }
    }

    /// <summary>
    /// Troops take the slot at their own index in the squad's troop list; if no slot exists at that
    /// index, the squad's own position is used instead.
    /// </summary>
    public Vector3 GetFormationPosition() {
        if (character.squad == null) {
            return myTransform.position;
        }
        Squad squad = character.squad;
        int troopIndex = squad.troops.IndexOf(character);
        Vector3 newPosition = squad.myTransform.position;
        if (troopIndex > -1 && squad.formationPositions.Count > 0 && squad.formationPositions.Count > troopIndex) {
            newPosition = squad.formationPositions[troopIndex];
        }
        return newPosition;
    }

    /// <summary>
    /// Leaders and characters that cannot currently attack skip this check.
    /// </summary>
    private void SquadWarpLogic() {
        if (character.squad == null || character.isSquadLeader || !character.canAttack) { return; }

        // delay checks
        if (squadWarpTimer > 0) {
            squadWarpTimer -= TimeManager.deltaTime;
        }
        else {
            SquadWarpCheck();
            squadWarpTimer = squadWarpDelay;
        }
    }

    /// <summary>
    /// Warps when no complete path to the squad exists or when the path is longer than 100 units.
    /// </summary>
    private void SquadWarpCheck() {
        if (character.squad == null) { return; }
        float squadDist = GetPathDistance(myTransform.position, character.squad.myTransform.position);
        if (squadDist <= -1f || squadDist > maxSquadDistance) {
            WarpToSquad();
        }
    }

    /// <summary>
    /// Zeroing both timers makes the warped troop search for a target and send a new destination on
    /// the next update.
    /// </summary>
    private void WarpToSquad() {
        if (navAgent == null || character.squad == null) { return; }
        Vector3 formationPosition = GetFormationPosition();
        navAgent.Warp(formationPosition);
        updateTargetTimer = 0f;
        movementUpdateTimer = 0f;
    }

    private void InvaderAttackLogic() {
        // move to attack
        if (!character.isSquadLeader || !character.squad.isInvader) {
            return;
        }
        if (character.squad.invaderAttackBuilding && character.squad.invaderAttackTile) {
            MoveToPosition(character.squad.invaderAttackTile.position);
        }
    }

    /// <summary>
    /// Runs only while the camp is not deployed: the character walks to the camp entrance, warping
    /// if no full path exists, and within 2 units removes its GameObject, first storing its health
    /// percentage on the camp if the camp saves it.
    /// </summary>
    private void NeutralLogic() {
        if (character.neutralCamp == null) {
            return;
        }
        NeutralCamp camp = character.neutralCamp;
        if (!camp.deploy) {
            bool leaving = false;
            if (camp.entransPos != null) {
                MoveToPosition(camp.entransPos.position, true);
                // left the camp
                if (character.DistanceFromPosition(camp.entransPos.position) <= 2f) {
                    leaving = true;
                }
            }
            if (leaving) {
                // save defender health percentage
                if (camp.saveDefenderHealth) {
                    camp.stats.defenderHealthPercent = character.stats.healthPercentage;
                }
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Picks one behaviour per frame in strict order: leader ability cast, leader attack-move in
    /// combat, leader move order, leader attack order, leader follow order, general combat, neutral
    /// camp, building target, then idle leader or troop logic. combatMoving is cleared first and
    /// set again only when a combat branch runs.
    /// </summary>
    private void AILogic() {
        combatMoving = false;

        if (character.isSquadLeader && character.squad.command.castAbility != null) {
            CastingLogic();
        }
        else if (character.status.isInCombat && character.isSquadLeader && character.squad.command.attackMove) {
            // in combat
            CombatLogic();
        }
        else if (character.isSquadLeader && character.squad.command.movePosition != Vector3.zero) {
            CommandMoveLogic();
        }
        else if (character.isSquadLeader && character.squad.command.attackTarget != null) {
            CommandAttackLogic();
        }
        else if (character.isSquadLeader && character.squad.command.followTarget != null) {
            CommandFollowLogic();
        }
        else if (character.status.isInCombat) {
            // siege unit warner in combat
            if (character.traits.isSiege && character.isSquadLeader) {
                if (targetBuilding) {
                    BuildingCombatLogic();
                }
                else {
                    InvaderAttackLogic();
                }
            }
            else {
                CombatLogic();
            }
        }
        else if (character.neutralCamp != null) {
            NeutralLogic();
        }
        else if (targetBuilding) {
            // siege unit stay at siege position
            bool shouldInterrupt = false;
            if (!character.isSquadLeader && character.squad != null) {
                if (character.squad.leader != null && character.squad.leader.traits.isSiege) {
                    shouldInterrupt = true;
                }
                if (character.squad.command.attackTarget != null) {
                    shouldInterrupt = true;
                }
            }
            if (shouldInterrupt) {
                TroopLogic();
            }
            else {
                BuildingCombatLogic();
            }
        }
        else if (character.isSquadLeader) {
            if (character.isInvader) {
                // move to attack 
                InvaderAttackLogic();
            }
            else {
                SquadLeaderLogic();
            }
        }
        else {
            TroopLogic();
        }
    }

    /*
     * Commands
    */

    private void CastingLogic() {
        // Nothing happens while the game is paused. The ability is cast at once if it has no range
        // or is an instant AI cast; otherwise the leader walks into range, and an unreachable
        // target position cancels the command. Casting also stops the agent and clears the
        // command.
        if (character.squad == null) {
            return;
        }
        AbilityScript castAbility = character.squad.command.castAbility;
        if (castAbility == null || TimeManager.instance.timeScale <= 0f) {
            return;
        }
        bool cast = false;
        if (castAbility.castRange <= 0 || castAbility.instantAICast) {
            cast = true;
        }
        float distance = character.DistanceFromPosition(castAbility.targetPosition);
        if (distance <= castAbility.castRange) {
            cast = true;
        }
        else {
            if (!MoveToPosition(castAbility.targetPosition)) {
                character.squad.command.Reset();
                StopNavAgent();
            }
        }

        if (cast) {
            castAbility.Cast();
            StopNavAgent();
            character.squad.command.Reset();
        }
    }

    /// <summary>
    /// The command ends when the leader is within 0.1 units of the goal or when the path to it is
    /// reported incomplete.
    /// </summary>
    private void CommandMoveLogic() {
        if (!character.squad) {
            return;
        }
        Squad squad = character.squad;
        if (character.DistanceFromPosition(squad.command.movePosition) > 0.1f) {
            if (!MoveToPosition(squad.command.movePosition)) {
                StopNavAgent();
                squad.command.Reset();
            }
        }
        else {
            StopNavAgent();
            squad.command.Reset();
        }
    }

    /// <summary>
    /// The leader heads for the enemy squad's leader until a member of that squad is among its
    /// available targets or it is within 10 units; then it fights. An enemy squad with no leader
    /// means fighting at once.
    /// </summary>
    private void CommandAttackLogic() {
        if (!character.isSquadLeader || character.squad.command.attackTarget == null) {
            return;
        }
        Character leader = character.squad.command.attackTarget.leader;
        if (leader) {
            // leader moves toward target
            if (availableTargets.Find(obj => obj != null && obj.squad == character.squad.command.attackTarget) == null && character.DistanceFromCharacter(leader) > 10) {
                MoveToPosition(leader.myTransform.position);
            }
            else {
                // combat
                CombatLogic();
            }
        }
        // combat
        else {
            CombatLogic();
        }
    }

    /// <summary>
    /// Beyond 15 units the leader follows, and an incomplete path cancels the order. Nearer, it
    /// fights when targets exist or stops within 10 units; between 10 and 15 units with no targets,
    /// no new order is given.
    /// </summary>
    private void CommandFollowLogic() {
        if (!character.isSquadLeader || character.squad.command.followTarget == null) {
            return;
        }
        Character leader = character.squad.command.followTarget.leader;
        if (leader) {
            // leader moves toward target
            float dist = character.DistanceFromCharacter(leader);
            if (dist > 15) {
                if (!MoveToPosition(leader.myTransform.position)) {
                    character.squad.command.Reset();
                }
            }
            else if (availableTargets.Count > 0) {
                CombatLogic();
            }
            else if (dist <= 10) {
                StopNavAgent();
            }
        }
        // combat
        else {
            CombatLogic();
        }
    }

    public void CommandInteract(InteractObject interactTarget) {
    }

    private void CommandInteractLogic() {
    }

    /// <summary>
    /// Casts from 1 unit above the character's feet against the Obstacle layer; any hit counts as
    /// blocked.
    /// </summary>
    public bool HasLineOfSightToPosition(Vector3 position) {
        // if blocked
        if (Physics.Linecast(character.myTransform.position + new Vector3(0, 1, 0), position, obstacleMask)) { return false; }

        return true;
    }

    // Reset this character for pooling/destroying
    public void Reset() {
        target = null;
        targetBuilding = null;
        availableTargets.Clear();
        combatMoving = false;
        attackRun = false;
        queuedAttack = null;
    }
}
