/*
 * Serializable attack data for characters. AttackData holds one attack's settings and a cooldown
 * that its owner must tick through Update. Its ExecuteAttack plays a random animator trigger,
 * resets several status and stat fields on the character and restarts the cooldown. SpecialAttack
 * is a separate named attack with its own cooldown; it can be used only when active, off cooldown
 * and given a non-empty animation. AttackDataList builds a new filtered list on every call. It
 * drops null entries and any entry whose chance roll fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class AttackData
{
    public bool useCustomRange = false;
    public float customRange;
    public float range;

    public bool noTurnOnStart = false;
    public bool run = false;
    public float aiWeight;
    public float cooldown;
    public float cooldownDuration;
    public bool groundAttack;
    public bool hasChance;
    public float chance;

    public List<string> animatorTriggers = new List<string>();

    /// <summary>
    /// A cooldownDuration of zero or less means the attack is never on cooldown, even if cooldown
    /// is still positive.
    /// </summary>
    public bool onCooldown
    {
        get
        {
            if(cooldownDuration <= 0f)
            {
                return false;
            }

            if(cooldown <= 0f)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Not a MonoBehaviour, so Unity does not call this; the owner must call it each frame or the
    /// cooldown never drops.
    /// </summary>
    public void Update()
    {
        if(cooldown > 0f)
        {
            cooldown -= TimeManager.deltaTime;
        }
    }
 
    public string GetAnimatorTrigger()
    {
        string triggerValue = string.Empty;

        if(animatorTriggers.Count <= 0)
        {
            return triggerValue;
        }

        // Random.Range excludes its int maximum, so three triggers give index 0, 1 or 2.
        return animatorTriggers[UnityEngine.Random.Range(0, animatorTriggers.Count)];
    }

    public void ExecuteAttack(Character character, bool ignoreCan = false)
    {
        if(character == null)
        {
            return;
        }

        // ignoreCan lets a caller skip the character's canAttack gate.
        if(!ignoreCan && !character.canAttack)
        {
            return;
        }

        if (noTurnOnStart == false)
        {
            character.status.attackTurn = true;
        }
        else
        {
            character.status.attackTurn = false;
        }

        string trigger = GetAnimatorTrigger();

        if (character.animator)
        {
            character.animator.SetTrigger(trigger);
            // isAttacking is set only when an animator exists.
            character.status.isAttacking = true;
        }

        // Reset on every executed attack, with or without an animator; damageModifier goes back to
        // a neutral 1.
        character.status.isGroundAttacking = false;
        character.status.isKnockingDown = false;
        character.status.isSmashingDown = false;
        character.stats.useCustomKnockback = false;
        character.stats.damageModifier = 1f;

        // The cooldown is left untouched for attacks with no duration.
        if(cooldownDuration > 0f)
        {
            cooldown = cooldownDuration;
        }
    }
}

[System.Serializable]
public class SpecialAttack
{
    public string attackName;
    public string description;
    public Sprite icon;

    public string animation;

    public float cooldown;
    public float cooldownDuration;
    public bool isActive;

    public bool onCooldown
    {
        get
        {
            if (cooldownDuration > 0f && cooldown > 0f)
            {
                return true;
            }
            return false;
        }
    }

    public bool canUse
    {
        get
        {
            if(!isActive)
            {
                return false;
            }

            if (onCooldown)
            {
                return false;
            }

            if(animation == string.Empty)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A negative overshoot is clamped on the next call, e.g. 0.01 - 0.016 = -0.006, then 0.
    /// </summary>
    public void Update()
    {
        if (cooldown > 0f)
        {
            cooldown -= TimeManager.deltaTime;
        }
        else if(cooldown < 0f)
        {
            cooldown = 0f;
        }
    }

    /// <summary>
    /// Only starts the cooldown; it does not play the animation.
    /// </summary>
    public void ExecuteAttack()
    {
        cooldown = cooldownDuration;
    }

    public void ResetCooldown()
    {
        cooldown = cooldownDuration;
    }
}

[System.Serializable]
public class AttackDataList
{
    public List<AttackData> attackList = new List<AttackData>();

    /// <summary>
    /// Chance is rolled again on every call, so two calls can return different lists.
    /// </summary>
    public List<AttackData> GetAttacks()
    {
        List<AttackData> attacks = new List<AttackData>();

        foreach(AttackData attackData in attackList)
        {
            if(attackData == null)
            {
                continue;
            }

            if(attackData.hasChance)
            {
                if(RandomChance.ChanceCheck(attackData.chance))
                {
                    attacks.Add(attackData);
                }
                continue;
            }

            attacks.Add(attackData);
        }

        return attacks;
    }
}
