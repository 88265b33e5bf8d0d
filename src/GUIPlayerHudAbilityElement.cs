/*
 * Renders one ability slot: its icon, key-binding label, cooldown panel, countdown text and
 * cooldown fill. It plays a cast animation while ControlManager's current cast ability is this
 * slot's ability. The owner assigns ability and calls UpdateElement every frame. With no ability
 * the element deactivates itself; otherwise it ends the call by reactivating itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIPlayerHudAbilityElement : MonoBehaviour
{
    AbilityScript _ability;
    /// <summary>
    /// Selects the key binding: 1 uses Skill1, 2 uses Skill2, and any other value uses CastAbility.
    /// </summary>
    public int index = 0;
    public Image icon;
    public Text keyBindText;
    
    public GUIHealthBar cooldownBar;
    public Text cooldownText;
    public GameObject cooldownPanel;

    public Animation castAnim;

    public AbilityScript ability
    {
        get
        {
            return _ability;
        }
        set
        {
            _ability = value;
        }
    }

    public void UpdateElement()
    {
        if(ability == null)
        {
            gameObject.SetActive(false);
            return;
        }
        
        if (icon)
        {
            icon.sprite = ability.icon;
        }

        if (keyBindText)
        {
            InputFunction inputFunction = InputFunction.CastAbility;

            if(index == 1)
            {
                inputFunction = InputFunction.Skill1;
            }
            else if(index == 2)
            {
                inputFunction = InputFunction.Skill2;
            }

            keyBindText.text = InputManager.GetKeyName(InputManager.instance.GetKeyCode(inputFunction));
        }

        if (cooldownPanel)
        {
            if (!ability.onCooldown)
            {
                cooldownPanel.SetActive(false);
            }
            else
            {
                cooldownPanel.SetActive(true);
            }
        }

        if (cooldownText)
        {
            // Rounded up, so 0.4 seconds left shows as 1.
            cooldownText.text = Mathf.CeilToInt(ability.cooldown).ToString();
        }

        if (cooldownBar)
        {
            if (ability.onCooldown)
            {
                // Remaining over total cooldown, e.g. 3 of 12 seconds gives 0.25. Off cooldown the
                // fill keeps its last value and is not reset.
                cooldownBar.fillTopAmount = ability.cooldown / ability.cooldownTime;
            }

            cooldownBar.Update();
        }

        // The icon colour is reset to white only when the ability is not being cast. While it is
        // cast, the colour is left to whatever else changed it.
        if(ControlManager.instance.castAbility == ability)
        {
            if (castAnim && !castAnim.isPlaying)
            {
                castAnim.Play();
            }
        }
        else
        {
            if (castAnim && castAnim.isPlaying)
            {
                castAnim.Stop();
            }

            if (icon)
            {
                icon.color = Color.white;
            }
        }


        gameObject.SetActive(true);
    }
}
