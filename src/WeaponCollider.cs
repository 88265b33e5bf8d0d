/*
 * Turns trigger overlaps of a weapon collider into hits on characters and impacts on
 * ImpactObjects. Awake forces the collider to be a trigger, makes the rigidbody kinematic and sets
 * the layer. OnTriggerStay calls Hit while overlaps last, except when time is paused. Hit filters
 * candidates, builds a HitData and passes it to the target. The hitChars and hitObjects lists make
 * each target count once until EnableCollider clears them, which starts a new swing.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponCollider : MonoBehaviour
{
	public Character owner;
    public bool useOwnerDamage;
	public HitDamage damage;

	public List<Character> hitChars = new List<Character>();
	public List<ImpactObject> hitObjects = new List<ImpactObject>();
	public bool hitImpactObjects = false;

    public Transform bloodTrailTrans;

    public bool hitGrounded;
    public bool unblockable;

	Transform myTransform;
	public Collider weaponCollider;
	public Rigidbody rigBody;

	public bool useWeaponOrigin;

	/// <summary>
	/// Uses the owner's position unless useWeaponOrigin is set or there is no owner.
	/// </summary>
	Vector3 _hitOrigin { get {
			if (!useWeaponOrigin && owner != null)
			{
				return owner.myTransform.position;
			}
			else
			{
				return myTransform.position;
			}
	} }

	public string hitSound;
	public float hitSoundDistance;

	void Awake()
	{
		myTransform = transform;

		if (owner == null)
		{
			owner = transform.root.GetComponent<Character>();
		}

		if (weaponCollider == null)
		{
			weaponCollider = gameObject.GetComponent<Collider>();
		}

		if (weaponCollider) 
		{
			weaponCollider.isTrigger = true;
		}

		if (rigBody == null)
		{
			rigBody = gameObject.GetComponent<Rigidbody>();
		}

		if (rigBody)
		{
			rigBody.isKinematic = true;
		}

		gameObject.layer = 12;
	}

	public virtual void Hit(Collider other)
	{
		if (hitImpactObjects)
		{
            ImpactObject impact = other.gameObject.GetComponent<ImpactObject>();
            // An ImpactObject is impacted only the first time it is touched since the last clear.
            if (impact && !hitObjects.Contains(impact))
            {
                impact.Impact();
            }
            hitObjects.Add(impact);
		}

        CharacterHitBox hitBox = other.gameObject.GetComponent<CharacterHitBox>();

		if (!hitBox ||
			!hitBox.CanHit())
		{
			return;
		}

		Character target = hitBox.character;

        if (!CanHitTarget(target))
        {
            return;
        }

		// Hit boxes flagged noGrounded ignore grounded targets, unless this weapon has
		// hitGrounded.
		if (!hitGrounded &&	hitBox.noGrounded && target.status.isGrounded) 
        {
            return;
        }
		
		HitData hitData = new HitData();
		hitData.hitBox = hitBox;
		hitData.weaponCollider = this;
		hitData.hitOrigin = _hitOrigin;
        
        // The owner is recorded as the attacking character.
        if (owner)
        {
            hitData.character = owner;
            hitData.hitOrigin = owner.myTransform.position;
        }

        hitData.hitPosition = other.ClosestPointOnBounds(myTransform.position);

		// Damage comes from the owner's stats and current attack states. Only the blunt flag is
		// taken from this weapon's own damage.
		if (useOwnerDamage && owner)
		{
			hitData.hitDamage = owner.stats.damage.GetDamageMultiplier(owner.stats.damageModifier);

			if (owner.status.isKnockingDown)
			{
				hitData.hitDamage.knockdown = true;
			}
			if (owner.status.isSmashingDown)
			{
				hitData.hitDamage.smashDown = true;
			}
			if (owner.status.isGroundAttacking)
			{
				hitData.hitDamage.groundAttack = true;
			}
			if (owner.stats.useCustomKnockback)
			{
				hitData.hitDamage.knockback = owner.stats.customKnockback;
			}

			if (damage.blunt)
			{
				hitData.hitDamage.blunt = true;
			}
		}
		else
		{
			hitData.hitDamage = damage.Clone();
		}

		if (unblockable)
		{
			hitData.unblockable = true;
		}

		// The owner's script sees the hit before the target receives it.
		if (owner && owner.charScript != null)
		{
			owner.charScript.OnDoHit(hitData, target);
		}

		target.charAct.GetHit(hitData);
		// Recording the target stops the repeated stay events from hitting it again during the
		// same swing.
		hitChars.Add(target);
    }
    
    bool CanHitTarget(Character target)
    {
        // Without an owner, any hittable target not yet struck qualifies. With an owner, the owner
        // itself and non-enemies are excluded.
        if (target == null || !target.canHit || hitChars.Contains(target))
        {
            return false;
        }

        if (owner == null)
        {
            return true;
        }

        if (owner == target)
        {
            return false;
        }

        if (!owner.IsEnemy(target))
        {
            return false;
        }

        return true;
    }

	public void EnableCollider(bool enable)
	{
		// The lists are cleared on both enable and disable, even when no collider exists.
		hitChars.Clear();
		hitObjects.Clear();

		if (weaponCollider == null)
		{
			return;
		}

		weaponCollider.enabled = enable;
	}

	public virtual void OnTriggerStay(Collider other)
	{
		// Skips hits while the time scale is zero or negative.
		if (TimeManager.instance.timeScale <= 0)
		{
			return;
		}

		Hit(other);
	}

	public void BloodHitTrail(BloodEffectType bloodType)
	{
		if (bloodTrailTrans == null)
		{
			return;
		}

		BloodEffectData data = Global.instance.effects.GetBloodEffect(bloodType);

		if (data == null || data.bloodParticleHitTrail == null)
		{
			return;
		}

		// The trail is parented to bloodTrailTrans and copies its pose. Nothing spawns without
		// that transform or an effect for the type.
		ParticleBloodEffect particle = Instantiate(data.bloodParticleHitTrail, bloodTrailTrans);
		particle.transform.position = bloodTrailTrans.position;
		particle.transform.rotation = bloodTrailTrans.rotation;
	}
}
