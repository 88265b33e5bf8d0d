/*
 * Handles a character's combat reactions, death and gibbing, per-frame attack ticking, and timed
 * interactions with world objects. Awake caches sibling components. charMove, charAnim and
 * charSound are later used without null checks, so Awake must run before GetHit, Die or
 * InteractLogic. GetHit asks CharacterStats.GetHitResult for the outcome and lets a character
 * script veto the rest. It then applies knockback, status effects, health and poise loss, and
 * branches into block, stun or flinch, or death. Die marks the character dead once and shuts down
 * its AI, control, weapons and interaction.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine.AI;

public class CharacterAction : MonoBehaviour
{
	Character character;
	CharacterAnimation charAnim;
	CharacterMovement charMove;
	CharacterSound charSound;
	public InteractObject currentInteraction;
	/// <summary>
	/// Value of currentInteraction that InteractLogic last saw, so a change is noticed once per
	/// frame.
	/// </summary>
	InteractObject prevInteraction;
	/// <summary>
	/// Seconds spent on currentInteraction, summed from TimeManager.deltaTime. It is reset to 0
	/// whenever an interaction starts or is cancelled.
	/// </summary>
	[SerializeField] float interactionTimer;
	/// <summary>
	/// When true, Update calls Update on each non-null entry in Attacks every frame.
	/// </summary>
	public bool updateAttacks;
	Animator animator;
	CharacterAI charAI;
	NavMeshAgent navAgent;

	public List<AttackData> Attacks = new List<AttackData>();
	public List<AttackDataList> comboAttackLists = new List<AttackDataList>();
	public List<AttackData> enterCombatAttacks = new List<AttackData>();

	/// <summary>
	/// Fraction of the current interaction done; see GetCurrentInteractionProgress for the 0 and 1
	/// cases.
	/// </summary>
	public float interactionProgress { get { return GetCurrentInteractionProgress(); } }

	void Awake()
	{
		character = gameObject.GetComponent<Character>();
		charAI = gameObject.GetComponent<CharacterAI>();
		charAnim = gameObject.GetComponent<CharacterAnimation>();
		charMove = gameObject.GetComponent<CharacterMovement>();
		charSound = gameObject.GetComponent<CharacterSound>();
		animator = gameObject.GetComponent<Animator>();
		navAgent 	= gameObject.GetComponent<NavMeshAgent>();
	}

	void Start()
	{
		
	}

	void Update()
	{
		if (updateAttacks)
		{
			UpdateAttacks();
		}
		// Runs every frame whether or not attacks are being updated.
		InteractLogic();
	}

	/// <summary>
	/// Applies one incoming hit. It returns early on a null hit, a missing Character, or a
	/// character that cannot be hit. It also returns when the character script's OnHit returns
	/// false, but by then combat avoidance is reset, statuses are checked, the AI target may have
	/// changed and any interaction is cancelled. playAnimations gates the trigger calls, and
	/// playSounds gates the weapon and hit sounds.
	/// </summary>
	public void GetHit(HitData hitData, bool forceStun = false, bool playAnimations=true, bool playSounds=true, bool playEffects=true)
	{
		if (hitData == null)
			return;

		if (character == null)
			return;

		if (!character.canHit)
			return;

		if (hitData.character)
		{
			hitData.character.ResetAvoidingCombat();
		}
		character.ResetAvoidingCombat();
		character.CheckStatuses(true);

		// Distance to the camera drives both volume and whether sounds and effects play at all. In
		// ActionMode a hit between two AI characters 8 units away uses 0.5 for hits and 1 for
		// blocks, and 15 units away uses 0.3 and 0.6. If either side is the player, both are 1.
		// Outside ActionMode they are always 0.5 and 1.
		float distance = Vector3.Distance(hitData.hitPosition, CameraControl.instance.myTransform.position);
		float hitSoundVolumeModifier = 0.3f;
		float blockSoundVoumeModifier = 0.6f;
		if (ControlManager.instance.controlMode == ControlMode.ActionMode)
		{
			if (distance <= 10)
			{
				hitSoundVolumeModifier = 0.5f;
				blockSoundVoumeModifier = 1f;
			}
			if ((hitData.character != null && hitData.character.isPlayer) || character.isPlayer)
			{
				hitSoundVolumeModifier = 1f;
				blockSoundVoumeModifier = 1f;
			}
		} else
		{
			hitSoundVolumeModifier = 0.5f;
			blockSoundVoumeModifier = 1f;
		}

		if (hitData.character != null && hitData.character.isPlayer)
		{
			character.HitByPlayer();
		}

		// Missile hits never retarget the AI; melee hits may, per ShouldChangeToTarget.
		if (!hitData.isMissle)
		{
			if (charAI != null && ShouldChangeToTarget(hitData.character))
			{
				charAI.target = hitData.character;
			}
		}
		if (charAI != null)
		{
			charAI.isCombatRelocating = false;
		}

		// Any hit that gets this far interrupts a timed interaction.
		this.CancelInteraction();

		HitResult hitResult = character.stats.GetHitResult(hitData);

		if ((character.charScript) && (!character.charScript.OnHit(hitResult)))
		{
			return;
		}

		// Hit stop is applied to both sides, but only when the attacker is the player.
		if (hitData.hitDamage.hitStopStrength != HitStopStrength.None)
		{
			if ((hitData.character) && (hitData.character.isPlayer))
			{
				character.ApplyHitStop(hitData.hitDamage.hitStopStrength);
				hitData.character.ApplyHitStop(hitData.hitDamage.hitStopStrength);
			}
		}
			
		if (playSounds)
		{
			if (hitData.weaponCollider != null)
			{
				if ((hitData.weaponCollider.hitSound != string.Empty) && (distance <= SoundManager.combatSoundDistance))
				{
					MasterAudio.PlaySound3DAtVector3AndForget(hitData.weaponCollider.hitSound, hitData.hitPosition, hitSoundVolumeModifier);
				}
			}
		}

		// Knockback of either sign is applied; a zero hitOrigin is treated as having no origin, so
		// no push.
		if ((hitData.hitOrigin != Vector3.zero) && ((hitResult.damage.knockback > 0) || (hitResult.damage.knockback < 0)))
		{
			charMove.KnockAwayFromPosition(hitResult.damage.knockback, hitData.hitOrigin);
		}

		if (hitData.hitDamage.statusEffect.duration > 0)
		{
			character.ApplyStatusEffect(hitData.hitDamage.statusEffect.statusType, hitData.hitDamage.statusEffect.duration);
		}

		// Captains lose no health unless they are the player or their playerControl is vulnerable.
		// Everyone else loses hitResult damage, and health is clamped at 0.
		if (character.status.isAlive)
		{
			bool damageCharacter = true;
			if (character.traits.isCaptain)
			{
				damageCharacter = false;
			}
			if (character.isPlayer)
			{
				damageCharacter = true;
			}
			if ((character.playerControl) && (character.playerControl.isVulnerable))
			{
				damageCharacter = true;
			}
			if (damageCharacter)
			{
				character.stats.health -= hitResult.damage.damage;
			}
			if (character.stats.health < 0)
			{
				character.stats.health = 0;
			}

			// Poise loss is the damage, doubled for knockdown hits, plus the result's poise. For
			// example, 10 knockdown damage with poise 15 removes 35. This only happens when
			// maxPoise is above 0.
			if (character.stats.maxPoise > 0)
			{
				float poiseDamage = hitResult.damage.damage;
				if (hitResult.damage.isKnockdown)
				{
					poiseDamage = poiseDamage * 2;
				}
				poiseDamage += hitResult.damage.poise;
				character.stats.poise -= poiseDamage;
				character.ResetPoiseRegen();
			}

			if (hitData.character)
			{
				if (hitData.character.squad && !hitData.character.traits.isSummon)
				{
					hitData.character.squad.AddVeterancyExperience(hitResult.damage.damage);
				}
			}
		}

		// Block stamina cost uses the raw hitDamage.damage, not the reduced result, times 2, and
		// doubled again for knockdown. For example, 10 raw knockdown damage costs 40 stamina.
		if (hitResult.outcome == HitOutcome.Block)
		{
			float blockStamina = hitData.hitDamage.damage * 2f;
			if (hitData.hitDamage.isKnockdown)
			{
				blockStamina = blockStamina * 2f;
			}
			character.ConsumeStamina(blockStamina);

			if (playAnimations)
			{
				if (animator)
				{
					charAnim.ResetAllTriggers();
					// A block turns into a stagger on an unresisted knockdown hit, or always when
					// exhausted. A stagger stuns the character and drops the player's block.
					bool doBlockStagger = false;
					if (hitData.hitDamage.isKnockdown && !character.traits.noBlockStagger)
					{
						doBlockStagger = true;
					}
					if (character.isExhausted)
					{
						doBlockStagger = true;
					}

					if (doBlockStagger)
					{
						animator.SetTrigger("BlockStagger");
						character.status.isStunned = true;
						if (character.playerControl)
						{
							character.playerControl.isBlocking = false;
						}
					} else
					{
						animator.SetTrigger("BlockHit");
					}
				}
			}
			if (!character.traits.noTurnOnHit && (hitData.hitOrigin != Vector3.zero))
			{
				charMove.TurnTowardsPositionInstant(hitData.hitOrigin);
			}

			if (distance <= SoundManager.combatSoundDistance)
			{
				MasterAudio.PlaySound3DAtVector3AndForget("BlockMetalMetal", hitData.hitPosition, blockSoundVoumeModifier);
			}

			if ((hitData.hitPosition != Vector3.zero) && (distance <= GlobalEffects.hitEffectDistance))
			{
				// The block effect plays with a 50 percent chance beyond 10 units, and always
				// within 10 units or when either side is a hero.
				float chanceCheck = 50;
				if (distance < 10)
				{
					chanceCheck = 100;
				}
				if (character.traits.isHero)
				{
					chanceCheck = 100;
				}

				if ((hitData.character != null) && (hitData.character.traits.isHero))
				{
					chanceCheck = 100;
				}

				if (RandomChance.ChanceCheck(chanceCheck))
				{
					Global.instance.effects.PlayBlockEffect(hitData.hitPosition, BlockEffectType.Metal);
				}
			}
		} else
		if (hitResult.outcome == HitOutcome.Hit)
		{
			//weapon hit
			character.CheckStatuses(false);
			if (playSounds)
			{
				if (distance <= SoundManager.combatSoundDistance)
				{
					SoundManager.instance.PlayHitSound(hitData.hitPosition, hitData.hitDamage.hitSoundType, character.charSound.armorMovementSoundType, character.charSound.customArmorHitSound, hitSoundVolumeModifier);
				}
			}

			// A living target gets a stun or flinch plus blood effects; the else branch handles a
			// target no longer alive.
			if (character.status.isAlive)
			{
				//stun
				bool stun = false;

				// A stun needs canStun and either depleted poise or an already grounded body. It
				// is skipped while a knockdown animation is running.
				if (character.canStun)
				{
					if ((character.stats.poise <= 0) || (character.status.isGrounded))
					{
						stun = true;
					}
					if (stun)
					{
						if (charAnim.beingKnockedDown)
						{
							stun = false;
						}
					}
				}

				//do stun
				if (stun)
				{
					if (playAnimations)
					{
						if (animator)
						{
							charAnim.ResetAllTriggers();

							//try to knockdown stun
							bool knockdown = false;
							// A knockdown needs a knockdown hit on a standing target without
							// noKnockdown. For the player, it is also skipped while KnockdownGetUp
							// is current or next. Otherwise a grounded target plays KnockdownHit
							// and a standing one plays GetHit.
							if (hitData.hitDamage.isKnockdown)
							{
								knockdown = true;
							}
							if (character.traits.noKnockdown || character.status.isGrounded)
							{
								knockdown = false;
							}

							if (knockdown && character.isPlayer)
							{
								if ((charAnim.animState.IsName("KnockdownGetUp")) || (charAnim.nextAnimState.IsName("KnockdownGetUp")))
								{
									knockdown = false;
								}
							}

							if (knockdown)
							{
								bool smashdown = hitData.hitDamage.smashDown;
								if (!smashdown)
								{
									if ((!character.traits.noTurnOnHit) && (hitData.hitOrigin != Vector3.zero))
									{
										charMove.TurnTowardsPositionInstant(hitData.hitOrigin);
									}
								}
								// Smashdown skips the turn toward the hit and stops the knockback
								// that was started above.
								character.Knockdown(hitData.hitDamage.smashDown);

								if (smashdown)
								{
									charMove.StopKnockback();
								}
							} else
							if (character.status.isGrounded)
							{
								animator.SetTrigger("KnockdownHit");
							} else
							{
								animator.SetTrigger("GetHit");
							}
						}
					}
					// After a stun, poise is refilled to max, so the next stun needs poise drained
					// again. Weapon colliders are turned off so the interrupted attack cannot
					// land.
					character.status.isStunned = true;
					character.DisableAllWeaponColliders();
					character.stats.poise = character.stats.maxPoise;
					if (character.playerControl)
					{
						character.playerControl.allowStunAct = false;
					}
				} else
				{
					if (playAnimations)
					{
						if (animator)
						{
							animator.SetTrigger("Flinch");
						}
					}
				}

				if ((distance <= 200f))
				{
					character.effects.HitEffect(hitData.hitPosition);
				}

				if (hitData.weaponCollider)
				{
					hitData.weaponCollider.BloodHitTrail(character.effects.bloodEffectType);
				}
				if ((hitData.weaponCollider) && (hitData.character && hitData.character.playerScript))
				{
					hitData.character.playerScript.SetGroundPulloutEffect(character.effects.bloodEffectType);
				}
			} else
			{
				// hasDied guards the kill counting here, so further hits on a corpse add no squad
				// kills before Die's own guard.
				bool die = true;
				if (character.status.hasDied)
				{
					die = false;
				}
				if (die)
				{
					if (hitData.weaponCollider  && (hitData.character && hitData.character.playerScript))
					{
						hitData.character.playerScript.SetGroundPulloutEffect(character.effects.bloodEffectType);
					}

					if ((distance <= 200f))
					{
						character.effects.HitEffect(hitData.hitPosition);
					}
					if (hitData.character)
					{
						if (hitData.character.squad)
						{
							hitData.character.squad.stats.kills++;
							SteamManager.CheckSquadKillsAchievements(hitData.character.squad);
						}
					}
					Die(hitData);
				}
			}
		}
	}

	/// <summary>
	/// Returns true only for an enemy attacker hitting a non-player that is not attacking and whose
	/// squad is not in combat. If there is no current target the result is true. Otherwise there is
	/// a 50 percent chance (Range(0,100) gives 0 to 99, so 0 to 49 pass) when the attacker targets
	/// this character and the current target does not.
	/// </summary>
	bool ShouldChangeToTarget(Character c)
	{
		if (c == null)
			return false;

		if (!this.character.IsEnemy(c))
			return false;

		if (this.character.isPlayer)
			return false;

		if (this.character.status.isAttacking)
			return false;

		if (this.character.squad != null)
		{
			if (this.character.squad.status.isInCombat)
				return false;
		}

		if (this.character.target == null)
			return true;

		if ((c.target != null) && (c.target == character) && (this.character.target.target != this.character) && (50f > UnityEngine.Random.Range(0, 100)))
			return true;

		return false;
	}

	/// <summary>
	/// Runs once per character: hasDied is set before OnDie, so the script already sees the
	/// character as dead. A grounded body plays KnockdownDie; otherwise it plays
	/// charAnim.deathAnimation, unless disableDieAnim is set.
	/// </summary>
	public void Die(HitData hitData=null)
	{
		if (character.status.hasDied)
			return;
		
		character.status.hasDied = true;
		character.status.isAlive = false;

		if (character.charScript)
		{
			character.charScript.OnDie();
		}
			
		if ((animator != null) && (!character.status.disableDieAnim))
		{
			charAnim.ResetAllTriggers();
			if (character.status.isGrounded)
			{
				animator.SetTrigger("KnockdownDie");
			} else
			{
				animator.SetTrigger(charAnim.deathAnimation);
			}
		}

		if (charAI)
		{
			charAI.Reset();
		}

		// With a death gib, the skinned mesh keeps updating offscreen.
		if (character.effects.deathGib)
		{
			character.effects.deathGib.Gib(hitData);
			if (character.skinnedMesh)
			{
				character.skinnedMesh.updateWhenOffscreen = true;
			}
		}

		character.effects.BloodDeathEffect();

		charSound.PlayDeathSound();

		character.DisableAllWeaponColliders();

		if (character.playerControl != null)
		{
			character.playerControl.Reset();
		}

		if (!character.isPlayer)
		{
			gameObject.layer = 10;
		}

		CancelInteraction();

		// In squads flagged squadDiesWithLeader, the leader's death kills the whole squad.
		if ((character.isSquadLeader) && (character.squad.traits.squadDiesWithLeader))
		{
			character.squad.KillSquad();
		}

		if (character.neutralCamp)
		{
			character.neutralCamp.stats.defenderCount--;
		}

		// Attacker deaths count as kills and defender deaths as losses.
		if (character.team == Team.Attacker)
		{
			GameManager.instance.gameStats.kills++;
		} else
		{
			GameManager.instance.gameStats.losses++;
		}

		character.DisableDelay(10f);
	}

	/// <summary>
	/// Spawns gibs as children of a new GibHolder object that carries a BodyRemover and is added to
	/// the world object list. It pushes each gib that has a rigidbody, attaches a blood pool for 90
	/// to 120 seconds, and destroys this GameObject even when character is null.
	/// </summary>
	public void GibCharacter(HitData hitData=null)
	{
		if (character != null)
		{
			List<GibModel> deathGibs = character.effects.SpawnGibs();
			GameObject gibHolder = new GameObject("GibHolder");
			gibHolder.transform.position = character.myTransform.position;
			gibHolder.transform.rotation = Quaternion.identity;
			BodyRemover bodyHolder = gibHolder.AddComponent<BodyRemover>();
			EntityManager.instance.worldObjects.Add(gibHolder);
			foreach (GibModel deathGib in deathGibs)
			{
				if (deathGib == null)
					continue;

				if (deathGib.rigBody == null)
					continue;

				if (gibHolder)
				{
					deathGib.transform.parent = gibHolder.transform;
					deathGib.noDuration = true;
					if (bodyHolder)
					{
						bodyHolder.gibs.Add(deathGib);
					}
				}

				// Gibs fly away from the hit origin. With knockback 10, the magnitude is 3 to 5.
				// Horizontal parts are 0.5 to 1.5 times the direction, and the upward part is 0.8
				// to 1.5 times the magnitude. Without usable hit data, a random scatter of up to 3
				// sideways and 1 to 5 upward is used.
				if ((hitData != null) && (hitData.hitOrigin != Vector3.zero) && (hitData.hitDamage.knockback > 0))
				{
					float knockForceMagnitude = hitData.hitDamage.knockback * UnityEngine.Random.Range(0.3f, 0.5f);
					Vector3 knockForceDir = (deathGib.transform.position - hitData.hitOrigin).normalized * knockForceMagnitude;
					deathGib.rigBody.AddForce(new Vector3(UnityEngine.Random.Range(knockForceDir.x * 0.5f, knockForceDir.x * 1.5f), UnityEngine.Random.Range(knockForceMagnitude * 0.8f, knockForceMagnitude * 1.5f), UnityEngine.Random.Range(knockForceDir.z * 0.5f, knockForceDir.z * 1.5f)), ForceMode.Impulse);
				} else
				{
					deathGib.rigBody.AddForce(new Vector3(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(1f, 5f), UnityEngine.Random.Range(-3f, 3f)), ForceMode.Impulse);
				}

				deathGib.rigBody.angularVelocity = new Vector3(UnityEngine.Random.Range(-45f, 45f), UnityEngine.Random.Range(-45f, 45f), UnityEngine.Random.Range(-45f, 45f));
			}
			BloodPool bp = character.effects.DeathBloodPool();

			bp.durationTimer = UnityEngine.Random.Range(90f, 120f);

			if (gibHolder)
			{
				bp.attachedToObject = true;
				bp.attachObject = gibHolder;
			}
		}

		GameObject.Destroy(gameObject);
	}

	private void UpdateAttacks()
	{
		foreach (AttackData attack in Attacks)
		{
			if (attack == null)
				continue;

			attack.Update();
		}
	}

	public void Disable()
	{
		this.enabled = false;
	}

	/// <summary>
	/// Turns toward the object and adds time. Once interactTime is reached it calls Interact once
	/// and cancels. After that, any change of currentInteraction calls InteractObjectChanged.
	/// </summary>
	void InteractLogic()
	{
		if (currentInteraction != null)
		{
			charMove.TurnTowardsPosition(currentInteraction.transform.position, character.stats.turnSpeed, true);
			interactionTimer += TimeManager.deltaTime;
			if (interactionTimer >= currentInteraction.interactTime)
			{
				currentInteraction.Interact(character);
				CancelInteraction();
			}
		}

		if (prevInteraction != currentInteraction)
		{
			InteractObjectChanged();
			prevInteraction = currentInteraction;
		}
	}

	void InteractObjectChanged()
	{
		
	}

	/// <summary>
	/// The timer is reset first, even for a null argument, so an interaction already running
	/// restarts its count. An interactTime of 0 or less fires at once and leaves currentInteraction
	/// unchanged.
	/// </summary>
	public void InteractWithObject(InteractObject interactObject)
	{
		interactionTimer = 0;
		if (interactObject == null)
		{
			return;
		}
		if (interactObject.interactTime <= 0)
		{
			interactObject.Interact(character);
			return;
		} else
		{
			currentInteraction = interactObject;
		}
	}

	/// <summary>
	/// Returns 1 when idle and 0 before any time has passed or when interactTime is 0 or less.
	/// Otherwise it returns the elapsed ratio; for example, 1.5 s of 3 s gives 0.5.
	/// </summary>
	float GetCurrentInteractionProgress()
	{
		if (currentInteraction == null)
		{
			return 1;
		}
		if ((interactionTimer <= 0) || (currentInteraction.interactTime <= 0))
		{
			return 0;
		} else
		{
			return interactionTimer / currentInteraction.interactTime;
		}
	}

	public void CancelInteraction()
	{
		currentInteraction = null;
		interactionTimer = 0;
	}
}
