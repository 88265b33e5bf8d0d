/*
 * Base MonoBehaviour for a character ability that has a timed cooldown. Each frame, Update calls
 * CooldownLogic, which lowers cooldown by TimeManager.deltaTime while it is positive. StartCast
 * checks CheckCanCasting and calls ControlManager.instance.ResetCasting. It then either calls Cast
 * at once (quickCast) or stores itself as ControlManager.instance.castAbility. Cast checks again,
 * restarts the cooldown from cooldownTime, runs the ResetCastValues hook and sets abilityCasted on
 * the character's playerControl.
 */
using UnityEngine;
using System;

public class AbilityScript : MonoBehaviour
{
    [HideInInspector] public Character character;
    public string abilityName;
    public string description;
    public Sprite icon;
    /// <summary>
    /// Remaining cooldown time. It is only decreased while positive, so it can end slightly below
    /// zero, e.g. 0.01 - 0.016 = -0.006.
    /// </summary>
    public float cooldown;
    /// <summary>
    /// Full duration copied into cooldown on each successful Cast; zero or less turns the cooldown
    /// check off.
    /// </summary>
    public float cooldownTime;

    public bool quickCast;
    public float castRange;
    public bool instantAICast = false;

    [HideInInspector] public Vector3 targetPosition;
    public bool targetGetNavPos = false;
    public bool hideRangeIndicator = false;
    public bool hideTargetIndicator = false;

    public bool onCooldown
    {
        get
        {
            if(cooldownTime > 0 && cooldown > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Inverse of onCooldown; unlike CheckCanCasting it does not require a character.
    /// </summary>
    public bool canUse
    {
        get
        {
            if (onCooldown)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    [HideInInspector] public AbilityScript abilityScript;

    public virtual void Awake()
    {
        // Filled only when not assigned already; GetComponent returns the first AbilityScript on
        // the object, which need not be this one when several are attached.
        if (abilityScript == null)
        {
            abilityScript = gameObject.GetComponent<AbilityScript>();
        }
    }

    public virtual void Start ()
    {
	
	}
	
	public virtual void Update ()
    {
        CooldownLogic();
    }

    public virtual void CooldownLogic()
    {
        if (cooldown > 0)
        {
            cooldown -= TimeManager.deltaTime;
        }
    }

    public virtual void StartCast()
    {
        if (!CheckCanCasting())
        {
            return;
        }

        // Reached only when the check passes, and before either branch.
        ControlManager.instance.ResetCasting();

        if (quickCast)
        {
            Cast();
        }
        else
        {
            // A non-quick ability is not cast here; it is only stored on ControlManager.
            ControlManager.instance.castAbility = this;
        }
    }

    public virtual bool Cast()
    {
        // Checked again because Cast is public and may run later than StartCast. With warnings on,
        // a failure can show its message a second time.
        if (!CheckCanCasting())
        {
            return false;
        }

        cooldown = cooldownTime;
        // The cooldown is already running when the subclass hook runs.
        ResetCastValues();

        if (character && character.playerControl)
        {
            character.playerControl.abilityCasted = true;
        }

        return true;
    }

    public virtual void ResetCastValues()
    {

    }

    /// <summary>
    /// A null character fails silently; an active cooldown fails and shows a localized warning when
    /// showWarnings is true.
    /// </summary>
    public virtual bool CheckCanCasting(bool showWarnings = true)
    {
        if(character == null)
        {
            return false;
        }

        if (cooldownTime > 0 && cooldown > 0)
        {
            if (showWarnings)
            {
                GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_COOLDOWN_ABILITY"), true);
            }
            return false;
        }

        return true;
    }

    public void GenericStatusMessage(AbilityCastStatus status)
    {
        // The English text is used as the localization key; any other status leaves the message
        // empty, so nothing is shown.
        string message = string.Empty;

        if(status == AbilityCastStatus.OnCooldown)
        {
            message = "Ability on cooldown.";
        }
        else if(status == AbilityCastStatus.InvalidPosition)
        {
            message = "Invalid cast position.";
        }

        if(message != string.Empty)
        {
            GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization(message), true);
        }
    }

    public virtual string GetAbilityName()
    {
        return LanguageManager.GetLocalization(abilityName);
    }

    public virtual string GetAbilityDescription()
    {
        return LanguageManager.GetLocalization(description);
    }
}

[System.Serializable]
public class AbilityAIData
{

}
