/*
 * Moves a fired projectile in one of two ways: in a straight line at a fixed speed each frame, or
 * along a ballistic arc that a coroutine simulates from the firing angle and gravity. Random angle
 * and gravity error is added once, in Start. Each frame, Update also measures velocity to turn the
 * model and, if enabled, removes the projectile after a flat travel distance. Trigger contacts
 * decide the outcome. A valid character receives a cloned HitData, while ground, buildings or
 * obstacles call Impact, which spawns the Explosion and destroys the projectile. hitChars
 * remembers struck characters so that a puncturing projectile hits each one only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class Projectile : MonoBehaviour {

    /// <summary>
    /// The firing character. When set, its team overrides the team field (see _team), and it is
    /// passed on as the attacker in hits and explosions.
    /// </summary>
    public Character character;
    public Team team;
    /// <summary>
    /// World position the arc aims at; only SimulateProjectile reads it.
    /// </summary>
    public Vector3 target;

    [Header("-- Movement --")]
    public bool straightMovement;
    /// <summary>
    /// Units per TimeManager second along the transform's forward. It is used only when
    /// straightMovement is set, and in that case Start runs no arc coroutine.
    /// </summary>
    public float straitMovementSpeed;
    public bool homing;
    public Character homingTarget;

    [Header("-- Explosion --")]
    public Explosion explosion;

    [Header("-- Lifespan --")]
    public bool hitBuildings = false;
    public bool hitObstacles = false;
    public bool hitAllies = false;
    public bool noCharacterHit = false;
    public bool noGroundHit = false;
    public bool noImpactObjectHit = false;
    public bool noHitSound = false;
    public bool punctureThroughCharacters = false;
    public bool hitWater = false;


    /// <summary>
    /// When set, the time the arc's horizontal speed needs to cover the distance to target replaces
    /// flightDuration.
    /// </summary>
    public bool stopAtTarget = false;

    /// <summary>
    /// Length of the arc simulation. When it runs out, the projectile explodes and is destroyed
    /// even without a contact.
    /// </summary>
    public float flightDuration;
    public float firingAngle = 45.0f;
    public float gravity = 9.8f;
    public bool useFlightDistance = false;
    /// <summary>
    /// Distance from the first position recorded by DistanceLogic after which the projectile is
    /// removed without exploding.
    /// </summary>
    public float flightDistance;
    /// <summary>
    /// Vector3.zero means not yet recorded; DistanceLogic fills it on its first run.
    /// </summary>
    private Vector3 startPos;
    public HitData hitData = new HitData();

    /// <summary>
    /// Maximum random deviation, in degrees, added once to firingAngle by ApplyError; 0 disables
    /// it. For example, 45 with an error of 5 gives an angle between 40 and 50. gravityError works
    /// the same way on gravity.
    /// </summary>
    public float angleError;
    public float gravityError;

    [Header("-- Model --")]
    public GameObject projectileModel;
    public bool faceDirectionOfMovement;
    public GameObject afterObject;

    [Header("-- Ground Hit Effect --")]
    public bool hasGroundHitEffect = false;
    public GroundHitEffectType groundHitEffectType;
    public Transform groundHitEffectPos;
    public ParticleSystem particle;
    public string groundHitSound;
    public float groundHitSoundDistance;

    // MOVEMENT
    private Vector3 movementVelocity;

    /// <summary>
    /// Characters already struck. TargetIsValid rejects them, so a puncturing projectile damages
    /// each character once.
    /// </summary>
    private List<Character> hitChars = new List<Character>();

    public Transform myTransform;

    /// <summary>
    /// Team of the firing character if one is set, otherwise the team field. It is used for the
    /// ally check and is handed to spawned explosions.
    /// </summary>
    public Team _team { get { if (character) { return character.team; } return team; } }

    public virtual void Awake() {
        myTransform = transform;
    }

    /// <summary>
    /// Init runs first so that the arc coroutine uses the already randomized angle and gravity.
    /// </summary>
    public virtual void Start() {
        Init();
        if (!straightMovement) {
            StartCoroutine(SimulateProjectile());
        }
    }

    /// <summary>
    /// The model is turned using the velocity measured at the end of the previous frame. Straight
    /// motion and the range check run here, while the arc advances in its own coroutine.
    /// </summary>
    public virtual void Update() {
        StartCoroutine(CalculateMovementSpeed());
        ProjectileModelLogic();
        StraightMovementLogic();
        DistanceLogic();
    }

    private void Init() {
        // The launch position is stored in the template HitData, so every clone made in
        // OnTriggerEnter carries it.
        hitData.missleOrigin = myTransform.position;
        ApplyError();
    }

    private void ApplyError() {
        if (angleError > 0) {
            firingAngle = firingAngle + UnityEngine.Random.Range(-angleError, angleError);
        }
        if (gravityError > 0) {
            gravity = gravity + UnityEngine.Random.Range(-gravityError, gravityError);
        }
    }

    private void ProjectileModelLogic() {
        if (projectileModel == null) {
            return;
        }
        // Skipped while paused or before any motion, so the last facing is kept. movementVelocity
        // points backwards (previous minus current position), hence the negation.
        if (faceDirectionOfMovement && movementVelocity != Vector3.zero && TimeManager.instance.timeScale > 0.0f) {
            projectileModel.transform.rotation = Quaternion.LookRotation(-movementVelocity);
        }
    }

    /// <summary>
    /// Rejects null, characters that cannot be hit, the shooter itself, allies unless hitAllies is
    /// set, and anyone already in hitChars.
    /// </summary>
    public virtual bool TargetIsValid(Character target) {
        if (target == null) {
            return false;
        }

        bool valid = true;

        if (target.canHit == false || target == character) {
            valid = false;
        }

        if (!hitAllies && target.team == _team) {
            valid = false;
        }

        if (valid && hitChars.Contains(target)) {
            valid = false;
        }

        return valid;
    }

    /// <summary>
    /// With leaveAfterObject, afterObject is shown and unparented so it stays in the scene after
    /// the projectile is destroyed; ground hits use this.
    /// </summary>
    public virtual void Impact(bool leaveAfterObject = false) {
        Explode();
        if (leaveAfterObject && afterObject) {
            afterObject.SetActive(true);
            afterObject.transform.SetParent(null);
        }
        if (gameObject) {
            DestroyProjectile();
        }
    }

    private void Explode() {
        if (explosion == null) {
            return;
        }

        // The explosion receives its position, the shooter and the team from this projectile
        // before it is activated.
        Explosion spawnedExplosion = Instantiate(explosion, myTransform.position, myTransform.rotation) as Explosion;
        spawnedExplosion.hitData.hitOrigin = myTransform.position;
        spawnedExplosion.hitData.character = character;
        spawnedExplosion.team = _team;
        spawnedExplosion.gameObject.SetActive(true);
    }

    private IEnumerator SimulateProjectile() {

        myTransform.position += new Vector3(0, 0, 0);

        // Calculate distance to target
        float target_Distance = Vector3.Distance(myTransform.position, target);

        // Calculate the velocity needed to throw the object to the target at specified angle.
        float projectile_Velocity = target_Distance / (Mathf.Sin(2.0f * firingAngle * Mathf.Deg2Rad) / gravity);

        // Extract the X  Y componenent of the velocity
        float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        // projectile_Velocity is the squared launch speed from the range formula, so its root is
        // the speed. Distance 20, angle 45 and gravity 9.8 give 196, a speed of 14, and Vx and Vy
        // of about 9.9 each. The distance is straight-line, so height difference counts too.
        float Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

        if (stopAtTarget) {
            // With the numbers above, flightDuration becomes 20 / 9.9, about 2.02 seconds.
            flightDuration = target_Distance / Vx;
        }

        // Rotate projectile to face the target.
        myTransform.rotation = Quaternion.LookRotation(target - myTransform.position);

        float elapse_time = 0.0f;

        while (elapse_time < flightDuration) {
            // Moves in local space, where +z points at the target after the LookRotation above.
            // The vertical speed Vy - gravity * elapsed time shrinks and turns negative past the
            // apex.
            myTransform.Translate(0, (Vy - (gravity * elapse_time)) * Time.deltaTime * TimeManager.instance.timeScale, Vx * TimeManager.deltaTime);
            elapse_time += TimeManager.deltaTime;
            yield return null;
        }

        // Reaching flightDuration without a trigger contact ends in an explosion and removal.
        Explode();
        DestroyProjectile();
    }

    /// <summary>
    /// Records the position now and, after the frame is rendered, stores the displacement per
    /// TimeManager second. Update starts a new instance every frame.
    /// </summary>
    private IEnumerator CalculateMovementSpeed() {
        Vector3 prevPos = myTransform.position;
        yield return new WaitForEndOfFrame();
        // Skipped at timeScale 0, so the last velocity is kept for the model's facing.
        if (TimeManager.instance.timeScale > 0) {
            movementVelocity = (prevPos - myTransform.position) / TimeManager.deltaTime;
        }
    }

    private void StraightMovementLogic() {
        if (!straightMovement) {
            return;
        }
        myTransform.position += myTransform.forward * straitMovementSpeed * TimeManager.deltaTime;
    }

    private void DistanceLogic() {
        if (!useFlightDistance) {
            return;
        }
        if (startPos == Vector3.zero) {
            startPos = myTransform.position;
        }
        // Exceeding flightDistance removes the projectile through DestroyProjectile without
        // calling Explode.
        if (VectorTools.FlatDistance(startPos, myTransform.position) > flightDistance) {
            DestroyProjectile();
        }
    }

    /// <summary>
    /// The effect plays at groundHitEffectPos when it is assigned, otherwise at the projectile.
    /// </summary>
    private void GroundHitEffect() {
        if (!hasGroundHitEffect) {
            return;
        }

        Vector3 pos = myTransform.position;
        if (groundHitEffectPos) {
            pos = groundHitEffectPos.position;
        }

        GlobalEffects.PlayGroundHitEffect(groundHitEffectType, pos);
    }

    /// <summary>
    /// The trail particle is unparented and stopped so its existing particles can finish instead of
    /// vanishing with the projectile.
    /// </summary>
    private void DestroyProjectile() {
        if (particle != null) {
            particle.transform.parent = null;
            particle.Stop();
        }
        Destroy(gameObject);
    }

    private void OnDestroy() {
        // If projctile does not destroy in desired way, fixes bug where coroutine is still running after projectile destroy
        StopCoroutine(SimulateProjectile());
    }

    private void OnTriggerEnter(Collider other) {

        // With characters, ground, buildings and obstacles all disabled, the contact is ignored
        // entirely, including ImpactObject notifications.
        if (noCharacterHit && noGroundHit && !hitBuildings && !hitObstacles) {
            return;
        }

        Character target = null;

        CharacterHitBox hitBox = other.gameObject.GetComponent<CharacterHitBox>();
        if (!noCharacterHit && hitBox && hitBox.CanHit()) {
            target = hitBox.character;
        }

        // The ImpactObject is notified whether or not the projectile itself stops.
        if (!noImpactObjectHit) {
            ImpactObject impactObject = other.gameObject.GetComponent<ImpactObject>();
            if (impactObject) {
                impactObject.Impact();
            }
        }

        if (target != null && TargetIsValid(target)) {

            if (!hitChars.Contains(target)) {
                hitChars.Add(target);
            }

            // A clone is used so that the per-hit fields do not change the template that later
            // hits copy.
            HitData currentHitData = hitData.Clone();
            currentHitData.hitBox = hitBox;
            currentHitData.character = character;
            currentHitData.hitOrigin = myTransform.position;
            currentHitData.hitPosition = other.ClosestPointOnBounds(myTransform.position);

            target.charAct.GetHit(currentHitData, playSounds: !noHitSound);

            // Without puncture, the first valid character hit ends the projectile; with it, the
            // projectile flies on and can hit further characters.
            if (!punctureThroughCharacters) {
                Impact();
            }
        } else if (!noGroundHit && hitBox == null && other.gameObject.layer == Mathf.Log(ControlManager.instance.groundMask.value, 2)) {
            // Ground is recognised when the layer equals log2 of groundMask, so a single-layer
            // mask with value 256 matches layer 8. Unless hitWater is set, a water tile at the
            // contact point lets the projectile pass through with no impact.
            bool stop = false;
            if (!hitWater) {
                WorldMapTile targetTile = WorldMapManager.instance.GetTileAtPosition(other.ClosestPointOnBounds(myTransform.position));
                if (targetTile != null && targetTile.isWater) {
                    stop = true;
                }
            }
            if (!stop) {
                // Impact already calls DestroyProjectile. The effect and sound below still run
                // because Unity defers Destroy to the end of the frame.
                Impact(true);
                GroundHitEffect();
                // The sound plays only within groundHitSoundDistance of the camera.
                if (groundHitSound != string.Empty && Vector3.Distance(myTransform.position, CameraControl.instance.myTransform.position) <= groundHitSoundDistance) {
                    MasterAudio.PlaySound3DAtVector3AndForget(groundHitSound, myTransform.position);
                }
                DestroyProjectile();
            }
        }
        // Buildings are looked up on the collider's root object. This check and the obstacle check
        // run even after a character or ground hit above.
        if (hitBuildings) {
            Building building = other.transform.root.GetComponent<Building>();
            if (building != null) {
                Impact();
            }
        }

        if (hitObstacles && other.gameObject.layer == Mathf.Log(ControlManager.instance.obstacleMask.value, 2)) {
            Impact();
        }

    }

}
