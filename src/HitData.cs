/*
 * Carries one hit from attacker to target: who struck, where the hit landed and where it came
 * from, missile flags, and a HitDamage with the numbers and effects to apply. HitDamage can be
 * cloned, scaled or summed, so a base profile can be reused without being changed. HitResult pairs
 * an outcome with a HitDamage.
 */
using UnityEngine;

[System.Serializable]
public class HitData
{
	public Character character;

	public Vector3 hitPosition;

	public Vector3 hitOrigin;
	public Vector3 missleOrigin;

	public bool isMissle;
	public bool isArrow;
  
	public bool unblockable;

	public WeaponCollider weaponCollider;
	public CharacterHitBox hitBox;

	public HitDamage hitDamage = new HitDamage();


	public HitData Clone()
	{
		// The copy gets its own HitDamage, so scaling or adding to it leaves this hit's damage
		// unchanged; the character reference is shared.
		return new HitData
		{
			character = this.character,
			hitPosition = this.hitPosition,
			hitOrigin = this.hitOrigin,
			missleOrigin = this.missleOrigin,
			isArrow = this.isArrow,
			isMissle = this.isMissle,
			unblockable = this.unblockable,
			hitDamage = this.hitDamage.Clone()
		};
	}
}

[System.Serializable]
public class HitDamage
{
	public float damage;
	public float knockback;
	public float poise;

	public bool knockdown;
	public bool smashDown;
	public bool groundAttack;
	public HitStopStrength hitStopStrength;
	public WeaponHitSoundType hitSoundType;

	public HitStatusEffect statusEffect = new HitStatusEffect();

	public bool blunt;

	// Important that this is used rather than the bools directly!
	public bool isKnockdown
	{
		get
		{
			// Either flag counts, so a smashDown hit is a knockdown even when knockdown is false.
			if(knockdown || smashDown)
			{
				return true;
			}
			return false;
		}
	}


	public HitDamage Clone()
	{
		return new HitDamage
		{
			damage = this.damage,
			knockback = this.knockback,
			poise = this.poise,
			knockdown = this.knockdown,
			smashDown = this.smashDown,
			groundAttack = this.groundAttack,
			hitStopStrength = this.hitStopStrength,
			hitSoundType = this.hitSoundType,

			statusEffect = new HitStatusEffect
			{
				statusType = this.statusEffect.statusType,
				duration = this.statusEffect.duration
			},

			blunt = this.blunt
		};
	}


	public HitDamage GetDamageMultiplier(float multiplier)
	{
		// Only damage is scaled, so 20 at a multiplier of 1.5 gives 30 while knockback and poise
		// keep their values; working on the clone leaves this instance unchanged.
		HitDamage data = Clone();

		data.damage = damage * multiplier;

		return data;
	}

	public void AddDamageData(HitDamage data)
	{
		if(data == null)
		{
			return;
		}

		this.damage += data.damage;
		this.knockback += data.knockback;
		this.poise += data.poise;
	}
}

public class HitResult
{
	public HitOutcome outcome;

	public HitDamage damage = new HitDamage();
}

[System.Serializable]
public class HitStatusEffect
{
	public StatusEffectType statusType;
	public float duration;
}
