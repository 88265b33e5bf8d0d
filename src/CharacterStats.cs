/*
 * Holds a character's tunable combat and movement numbers plus the status, trait and summon
 * records read alongside them. GetHitResult first decides block versus hit. It then scales a
 * cloned HitDamage through bonuses, grounded multiplier, block, squad reduction, veterancy and
 * arrow resistance, and cuts knockback by knockbackResistance. Every speed property derives from
 * GetMoveSpeed, which picks base, road, troop or leader speed. CharacterSummonData counts down a
 * random timer to trigger a summon animation, and separately spawns a minion on a navigable point
 * near its owner and adds it to the squad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterStats
{
	/// <summary>
	/// GetHitResult reads this without a null check, while GetMoveSpeed falls back to baseMoveSpeed
	/// when it is null.
	/// </summary>
	public Character character;

	public float health;
	public float stamina;
	public float maxHealth = 100;
	public float maxStamina = 100;
	public float baseMoveSpeed = 3;
	public int scoreWorth;
	public float damageModifier = 1f;
	public float customAttackRange = 0f;
	public float buildingAttackRange = 0f;
	public float rangedAttackInaccuracy = 0;
	public ResourceData recruitCost;
	public float recruitTime = 0;

	public bool useCustomTurnSpeedModifier = false;
	public float customTurnSpeedModificer;
	public bool useCustomRunSpeedModifier = false;
	public float customRunSpeedModifier;
	public bool bonusRoadSpeed = false;
	const float roadSpeedBonus = 2f;

	public HitDamage damage;

	public int bonusBuildingDamage = 0;

	public bool useCustomKnockback = false;
	public float customKnockback = 0;

	public float poise;
	public float maxPoise;
	public float knockbackResistance;

	public float blockChance = 0;

	public List<CharacterAttribute> attributes = new List<CharacterAttribute>();
	public List<CharacterAttribute> attributeBonuses = new List<CharacterAttribute>();
	public List<StatusEffectType> statusEffectImmunities = new List<StatusEffectType>();

	public float healthPercentage { get { return (health / maxHealth); } }

	public float staminaPercentage { get { return (stamina / maxStamina); } }

	/// <summary>
	/// Uses customAttackRange when it is above 0, otherwise 1.
	/// </summary>
	public float attackRange { get { if (customAttackRange > 0) { return customAttackRange; } else { return 1.0f; } } }

	/// <summary>
	/// With base speed 3 and no custom modifiers, turn speed is 4.5, run speed 6 and side speed
	/// 1.5.
	/// </summary>
	public float turnSpeed { get { if (useCustomTurnSpeedModifier) { return (moveSpeed * customTurnSpeedModificer); } else { return moveSpeed * 1.5f; } } }

	public float moveSpeed { get { return GetMoveSpeed(); } }
	public float runSpeed { get { if (useCustomRunSpeedModifier) { return (moveSpeed * customRunSpeedModifier); } else { return moveSpeed * 2; } } }

	public float sideSpeed { get { return moveSpeed * 0.5f; } }

	public HitResult GetHitResult (HitData hitData)
	{
		HitResult result = new HitResult();
		result.outcome = HitOutcome.Hit;
			
		// A block is only possible for a living, standing target hit by a blockable blow while not
		// stun immune or staggered. The player blocks exactly when isBlocking is set. AI rolls
		// blockChance, halved against player attackers and 0 against player knockdown hits; for
		// example, 40 becomes 20.
		if (character.status.isAlive && !character.status.isGrounded && !hitData.unblockable && !character.status.stunImmune && !character.status.isStaggered)
		{
			if (character.isPlayer)
			{
				if (character.playerControl.isBlocking)
				{
					result.outcome = HitOutcome.Block;
				}
			} else
			{
				if ((blockChance > 0) && (character.canStun))
				{
					float blockChanceCalc = blockChance;
					if ((hitData.character) && (hitData.character.isPlayer))
					{
						if (hitData.hitDamage.isKnockdown)
						{
							blockChanceCalc = 0;
						} else
						{
							blockChanceCalc = blockChance * 0.5f;
						}
					}
					if ((blockChanceCalc > 0) && (RandomChance.ChanceCheck(blockChanceCalc)) && (!character.charAnim.beingKnockedDown))
					{
						result.outcome = HitOutcome.Block;
					}
				}
			}
		}

		HitDamage hitDamageResult = hitData.hitDamage.Clone();

		bool damageBonus = false;

		if ((hitData.character != null) && (hitData.character.stats.HasBonus(character)))
		{
			damageBonus = true;
		}

		if (hitData.hitDamage.blunt && attributes.Contains(CharacterAttribute.BluntWeakness))
		{
			damageBonus = true;
		}

		// A bonus doubles damage and adds 15 poise; a ground attack on a grounded target then
		// multiplies by 4, so both together give 8 times.
		if (damageBonus)
		{
			hitDamageResult = hitDamageResult.GetDamageMultiplier(2f);
			hitDamageResult.poise += 15;
		}

		if (hitDamageResult.groundAttack)
		{
			if (character.status.isGrounded)
			{
				hitDamageResult = hitDamageResult.GetDamageMultiplier(4f);
			}
		}

		// Scaling order matters. For example, 10 damage with a bonus gives 20, a block gives 4,
		// and a squad reduction of 0.25 gives 3. An attacker veterancy bonus of 0.1 then gives
		// 3.3, and arrow resistance gives 0.825.
		if (result.outcome == HitOutcome.Block)
		{
			hitDamageResult.damage = hitDamageResult.damage * 0.2f;
		}

		if (!character.traits.isSummon)
		{
			if (character.squad)
			{
				hitDamageResult.damage -= (hitDamageResult.damage * character.squad.stats.damageReductionModifier);
			}
		}

		if ((hitData.character != null) && (!hitData.character.traits.isSummon))
		{
			if (hitData.character.squad != null)
			{
				if (hitData.character.squad.hasVeterancy)
				{
					hitDamageResult.damage *= (1 + Squad.GetVeterancyBonus(hitData.character.squad.stats.veterancyRank));
				}
			}
		}

		if (!character.traits.isSummon)
		{
			if (character.squad != null)
			{
				if (character.squad.hasVeterancy)
				{
					hitDamageResult.damage *= (1 - Squad.GetVeterancyBonus(character.squad.stats.veterancyRank));
				}
			}
		}

		if (((hitData.isArrow) && (attributes.Contains(CharacterAttribute.ArrowResistance))))
		{
			hitDamageResult.damage *= 0.25f;
		}

		// Reductions adding up past 1 can push damage below zero, so it is clamped.
		if (hitDamageResult.damage < 0)
		{
			hitDamageResult.damage = 0;
		}

		float knockback = hitDamageResult.knockback;

		// knockbackResistance is a fraction: 0.5 halves the push, 1 cancels it, and above 1 flips
		// its sign.
		knockback = knockback - (knockback * knockbackResistance);

		hitDamageResult.knockback = knockback;

		result.damage = hitDamageResult;

		return result;
	}

	/// <summary>
	/// Checked in order. Null or siege uses base speed, and road bonus on a road doubles it. Out of
	/// combat, in a moveAtTroopSpeed squad, the leader uses the troop prefab's base speed and
	/// troops their own. Otherwise non-player followers out of combat match a faster leader.
	/// </summary>
	float GetMoveSpeed()
	{
		if (character == null)
			return this.baseMoveSpeed;

		if (character.traits.isSiege)
			return this.baseMoveSpeed;

		if ((character.stats.bonusRoadSpeed) && (character.status.isOnRoad))
			return this.baseMoveSpeed * 2f;

		if ((!character.status.isInCombat) && (character.squad != null) && (character.squad.traits.moveAtTroopSpeed) && (character.squad.troopFab != null))
		{
			if (character.isSquadLeader)
			{
				return character.squad.troopFab.stats.baseMoveSpeed;
			} else
			{
				return baseMoveSpeed;
			}
		}

		Character squadLeader = character.squadLeader;
		if ((!character.status.isInCombat) && (!character.isPlayer) && (!character.isSquadLeader) && (squadLeader != null))
		{
			if (squadLeader.stats.baseMoveSpeed > baseMoveSpeed)
			{
				return squadLeader.stats.baseMoveSpeed;
			}
		}

		return this.baseMoveSpeed;
	}

	/// <summary>
	/// True when any attributeBonuses entry appears in the target's attributes; always false for
	/// null or self.
	/// </summary>
	public bool HasBonus(Character target)
	{
		if ((target == null) || (target == character))
		{
			return false;
		}

		foreach (CharacterAttribute attribute in attributeBonuses)
		{
			if (target.stats.attributes.Contains(attribute))
			{
				return true;
			}
		}
	
		return false;
	}

	/// <summary>
	/// Builds a localization key from the prefix plus an attribute suffix; an attribute not listed
	/// uses the bare prefix.
	/// </summary>
	public static string GetAttributeName(CharacterAttribute attribute, bool localize = true)
	{
		string id = "CHARACTER_ATTRIBUTE_";
		if (attribute == CharacterAttribute.Large)
		{
			id += "LARGE";
		}else		
		if (attribute == CharacterAttribute.Mounted)
		{
			id += "MOUNTED";
		}else		
		if (attribute == CharacterAttribute.FireWeakness)
		{
			id += "FIREWEAKNESS";
		}else		
		if (attribute == CharacterAttribute.Machine)
		{
			id += "MACHINE";
		}else		
		if (attribute == CharacterAttribute.ArrowResistance)
		{
			id += "ARROWRESISTANCE";
		}else		
		if (attribute == CharacterAttribute.BluntWeakness)
		{
			id += "BLUNTWEAKNESS";
		}

		return LanguageManager.GetLocalization(id);
	}
}

[Serializable]
public class CharacterStatus
{
	public bool isAttacking;
	public bool isInCombat;
	public bool isAvoidingCombat;
	public bool isStunned;
	public bool isStaggered;
	public bool stunImmune;
	public bool customStunImmune;
	public bool isGrounded;
	public bool preventMove;
	public bool preventTurn;
	public bool attackTurn;
	public bool attackCombo;
	public bool isKnockingDown;
	public bool isSmashingDown;
	public bool isGroundAttacking;
	public bool isAttackDodging;
	public bool disableDieAnim;
	public bool hasDied;
	public bool hasBloodPooled;
	public bool isInteracting;
	public bool isOnRoad;
	public bool isSelected;
	public bool isAlive = true;
}

[Serializable]
public class CharacterTraits
{
	public bool noFight;
	public bool noTurnOnHit;
	public bool noKnockdown;
	public bool noBlockStagger;
	public bool noStun;
	public bool useStamina;
	public bool staticInCombat;
	public bool maxPoiseWhenStunned;
	public bool isCaptain;
	public bool isHero;
	public bool isBoss;
	public bool dynamicBossHealth;
	public bool isSiege;
	public bool isSummon;
	public bool isResident;
	public bool isProxy;
}

[Serializable]
public class CharacterSummonData
{
	public Character character;
	public bool hasSummons;
	public float summonTimer;
	public Vector2 summonDelay;
	public int maxSummons;
	public Character summonCharacter;
	public GameObject summonEffect;
	public string summonSound;

	/// <summary>
	/// Draws a fresh random delay between summonDelay.x and summonDelay.y on every read.
	/// </summary>
	float _summonDelay
	{
		get { return UnityEngine.Random.Range(summonDelay.x, summonDelay.y); }
	}

	/// <summary>
	/// Only a living squad leader below maxSummons + 1 troops acts; for example, maxSummons 3 stops
	/// at 4. The timer counts down, and once it reaches 0 the Summon trigger fires if the leader
	/// can attack. If it cannot, the check is retried on each call.
	/// </summary>
	public void SummonLogic()
	{
		if (character == null)
			return;

		if ((!character.isSquadLeader) || (character.squad.troops.Count >= maxSummons + 1) || (!character.status.isAlive))
		{
			return;
		}
		if (summonTimer > 0)
		{
			summonTimer -= TimeManager.deltaTime;
		} else
		{
			if (character.canAttack)
			{
				character.charAnim.ResetAllTriggers();
				if (character.animator)
				{
					character.animator.SetTrigger("Summon");
				}
				ResetSummonTimer();
			}
		}
	}

	/// <summary>
	/// Uses the same gate as SummonLogic, plus a summon prefab, and treats a zero position as
	/// failure. The new troop joins the squad as a summon, starts stunned with its attack timer
	/// reset, and plays Summoned.
	/// </summary>
	public Character SummonMinion()
	{
		if ((character == null) || (summonCharacter == null) || (!character.status.isAlive) || (!character.isSquadLeader) || (character.squad.troops.Count >= maxSummons + 1))
		{
			return null;
		}

		Vector3 summonPosition = GetSummonPosition();

		if (summonPosition == Vector3.zero)
		{
			return null;
		}

		//spawn
		Character summon = (Character)MonoBehaviour.Instantiate(summonCharacter, summonPosition, character.myTransform.rotation);

		character.squad.AssignTroop(summon);
		summon.traits.isSummon = true;


		if (summonEffect != null)
		{
			MonoBehaviour.Instantiate(summonEffect, summon.transform.position, summon.transform.rotation);
		}
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(summonSound, summon.transform.position, 1, null);

		//make sure appers unready to attack
		summon.status.isStunned = true;
		if (summon.charAI)
		{
			summon.charAI.ResetAttackTimer();
		}

		if (summon.animator != null)
		{
			summon.animator.Play("Summoned");
		}

		return summon;
	}

	/// <summary>
	/// Picks a random horizontal direction, steps 2 to 4 units out from the owner, and snaps that
	/// point through CharacterAI.GetNavPos.
	/// </summary>
	Vector3 GetSummonPosition()
	{
		Vector3 newPos = character.myTransform.position + (UnityEngine.Random.insideUnitSphere * 1);
		Vector3 lookAtVector = (new Vector3(newPos.x, character.myTransform.position.y, newPos.z) - character.myTransform.position).normalized;

		newPos = character.myTransform.position + (lookAtVector * UnityEngine.Random.Range(2f, 4f));

		return CharacterAI.GetNavPos(newPos);
	}

	public void ResetSummonTimer()
	{
		summonTimer = _summonDelay;
	}
}
