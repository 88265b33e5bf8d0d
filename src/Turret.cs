/*
 * Each frame, Update runs targeting, rotation, shooting and the volley step, in that order, with
 * every timer counting down by TimeManager.deltaTime. The turret picks a new target every
 * targetUpdateDelay seconds. It keeps its current target unless that target has become invalid or
 * the changeTargetChance check passes; otherwise it chooses at random among the valid enemies.
 * When the shot cooldown runs out and a target exists, the turret either fires one projectile or
 * arms a volley. VolleyLogic then releases the volley one projectile at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Turret : MonoBehaviour
{
	#region Identification
	public Team team;
	public Building building;
	#endregion

	#region Ranges
	/// <summary>
	/// range.x is the minimum and range.y the maximum distance; both bounds are inclusive for a
	/// valid target.
	/// </summary>
	public Vector2 range;
	public float projectileOffsetAmount;
	#endregion

	#region Shooting
	public Projectile projectilePrefab;
	public Transform shootPosition;
	/// <summary>
	/// When this reaches zero or below, a shot is attempted on the next frame.
	/// </summary>
	float shootTimer;
	public Vector2 shootDelay;
	public bool volleyShooting;
	public Vector2 volleyShotAmount;
	public Vector2 volleyShotDelay;
	/// <summary>
	/// Volley state: ShootVolley sets it and VolleyLogic consumes it.
	/// </summary>
	bool doVolley;
	int curVolleyShotAmount;
	int volleyReleasedAmount;
	float volleyTimer;

	public Character target;
	public float targetUpdateTimer;
	const float targetUpdateDelay = 1.5f;
	public bool ignoreObstacles;
	const float changeTargetChance = 15;
	#endregion

	#region Rotation
	public float turnSpeed;
	public bool instantTurning;
	public float requiredFacingAmount;
	public bool allowVerticalRotation = false;
	public Transform turretTransform;
	#endregion

	public string shootSound;

	Transform myTransform;

	void Awake () {
		myTransform = transform;
	}

	#region Creation stuff
	#region Properties
	LayerMask obstacleMask { get { return LayerMask.GetMask ("Obstacle"); } }

	Transform _shootPosition
	{
		get
		{
			if(shootPosition)
				return shootPosition;
			else
				return myTransform;
		}
	}

	/// <summary>
	/// Random.Range with floats is inclusive at both ends, so shootDelay (1, 2) yields any value
	/// from 1 to 2.
	/// </summary>
	float _shootDelay { get { return UnityEngine.Random.Range (shootDelay.x, shootDelay.y); } }

	/// <summary>
	/// The float is rounded, so volleyShotAmount (2, 4) yields 2, 3 or 4 shots.
	/// </summary>
	int _volleyShotAmount { get { return Mathf.RoundToInt (UnityEngine.Random.Range(volleyShotAmount.x, volleyShotAmount.y)); } }
	float _volleyShotDelay { get { return UnityEngine.Random.Range(volleyShotDelay.x, volleyShotDelay.y); } }

	Transform _turretTransform
	{
		get
		{
			if(turretTransform)
				return turretTransform;
			else
				return myTransform;
		}
	}
	#endregion

	public virtual void Start ()
	{
	}
	#endregion

	public virtual void Update ()
	{
		TargetingLogic ();
		RotationLogic ();
		ShootingLogic ();
		VolleyLogic ();
	}

	void TargetingLogic ()
	{
		if (targetUpdateTimer > 0)
			targetUpdateTimer -= TimeManager.deltaTime;
		else
		{
			//get target
			target = GetTarget ();

			targetUpdateTimer = targetUpdateDelay;
		}
	}

	Character GetTarget ()
	{
		Character target = null;

		// Checking validity here drops a target that has died, moved out of range or become
		// obstructed.
		if(this.target && !RandomChance.ChanceCheck(changeTargetChance) && isValidTarget(this.target))
			return this.target;

		#region Create list of possible targets
		List<Character> possibleTargets = GetAvailableTargets();
		#endregion

		if (possibleTargets.Count > 0)
			target = possibleTargets[UnityEngine.Random.Range (0, possibleTargets.Count)];

		#region Set target
		return target;
		#endregion
	}

	List<Character> GetAvailableTargets()
	{
		List<Character> availableTargets = new List<Character>();
		availableTargets.AddRange (EntityManager.instance.GetEnemyCharacters (team));
		
		availableTargets.RemoveAll(obj => !isValidTarget(obj));

		return availableTargets;
	}

	bool isValidTarget(Character character)
	{
		if (!character || !character.status.isAlive || character.team == team || (!character.canBeTargeted))
			return false;

		//if it's neutral camp, eg the middle enemy, do nothing
		if (character.neutralCamp != null)
			return false;

		// Distance is measured from the turret itself, but the obstruction line starts at the
		// shoot position.
		float distance = character.DistanceFromPosition (myTransform.position);
		if (distance < range.x || distance > range.y)
			return false; //out of range?
			
		if (!ignoreObstacles && Physics.Linecast (_shootPosition.position, character.myTransform.position, obstacleMask))
			return false; //obstructed?

		return true;
	}

	void ShootingLogic ()
	{
		if(shootTimer > 0)
			shootTimer -= TimeManager.deltaTime;
		else if(CheckShoot ())
		{
			// The cooldown resets only after a shot. With no target the timer stays at zero or
			// below, so the turret fires on the first frame a target appears.
			shootTimer = _shootDelay;
		}
	}

	bool CheckShoot ()
	{
		if (target == null)
			return false;

		// ShootVolley only arms the volley state. VolleyLogic runs later in the same Update and
		// fires the first projectile at once, because volleyTimer is set to 0.
		if (volleyShooting)
			ShootVolley ();
		else
			ShootProjectile ();

		return true;
	}

	public virtual void ShootProjectile ()
	{
		if (!projectilePrefab || target == null)
			return;
		
		Vector3 projectileTarget = target.myTransform.position;
		if (projectileOffsetAmount > 0)
			projectileTarget += UnityEngine.Random.insideUnitSphere * projectileOffsetAmount;

		Projectile projectile = Instantiate<Projectile> (projectilePrefab, _shootPosition.position, _shootPosition.rotation);
		projectile.target = projectileTarget;
		projectile.team = team;

		// The sound plays only when the turret is within 60 units of the camera.
		if (shootSound != string.Empty && Vector3.Distance(myTransform.position, CameraControl.instance.myTransform.position) <= 60f)
			MasterAudio.PlaySound3DAtVector3AndForget (shootSound, myTransform.position);
	}

	void ShootVolley ()
	{
		doVolley = true;
		volleyTimer = 0;

		curVolleyShotAmount = _volleyShotAmount;
		volleyReleasedAmount = 0;
	}

	void VolleyLogic ()
	{
		if (!volleyShooting)
			return;

		if(doVolley)
		{
			// A volley of 3 fires at the start and after each of two delays, then ends on the next
			// check. A roll of 0 shots ends the volley without firing.
			if (volleyReleasedAmount >= curVolleyShotAmount) {
				doVolley = false;
				return;
			}

			if(volleyTimer > 0)
				volleyTimer -= TimeManager.deltaTime;
			else
			{
				ShootProjectile ();
				volleyTimer = _volleyShotDelay;
				volleyReleasedAmount ++;
			}
		}
	}

	void RotationLogic ()
	{
		if (target == null)
			return;

		if(turnSpeed <= 0 && !instantTurning)
			return;

		// Rotation freezes while time is paused.
		if (TimeManager.instance.timeScale > 0) {

			Vector3 targetPos = target.myTransform.position;
			// Flattening the target's height keeps the turret level, so it only turns around its
			// vertical axis.
			if(!allowVerticalRotation)
				targetPos = new Vector3(targetPos.x, _turretTransform.position.y, targetPos.z);

			if(instantTurning)
			{
				_turretTransform.LookAt(targetPos);
			}
			else
			{
				// turnSpeed is the number of degrees turned per second of TimeManager time.
				_turretTransform.rotation = Quaternion.RotateTowards (_turretTransform.rotation, Quaternion.LookRotation (targetPos - _turretTransform.position), turnSpeed * TimeManager.deltaTime);
			}
		}
	}

	/// <summary>
	/// Cancels any volley in progress and starts a fresh random cooldown, so the turret does not
	/// fire at once.
	/// </summary>
	public virtual void ResetTurret ()
	{
		shootTimer = _shootDelay;
		doVolley = false;
	}
}
