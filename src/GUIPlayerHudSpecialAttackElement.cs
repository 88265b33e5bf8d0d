/*
 * Renders one special-attack slot the same way the ability slot works. It is hidden when no attack
 * is set or the attack is inactive. Otherwise the icon, key label, cooldown panel, countdown and
 * fill are refreshed, and the element is shown. GUIPlayerHud assigns the attack and calls
 * UpdateElement each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIPlayerHudSpecialAttackElement : MonoBehaviour
{
    SpecialAttack _specialAttack;
    public int specialAttackNumber;

    public Image icon;
    public Text keyBindText;
    public GUIHealthBar cooldownBar;
    public Text cooldownText;
    public GameObject cooldownPanel;

    public SpecialAttack specialAttack
    {
        get
        {
            return _specialAttack;
        }
        set
        {
            _specialAttack = value;
        }
    }

    public void UpdateElement()
    {
        // Returns before the final SetActive(true), so an inactive attack stays hidden until a
        // later call finds it active.
        if (specialAttack == null || !specialAttack.isActive)
        {
            gameObject.SetActive(false);
            return;
        }

        if (icon)
        {
            icon.sprite = specialAttack.icon;
        }

        if (keyBindText)
        {
            // Number 2 uses Skill2 and any other number uses Skill1, matching how GUIPlayerHud
            // picks specialAttack2 or specialAttack1.
            InputFunction inputFunction = InputFunction.Skill1;

            if(specialAttackNumber == 2)
            {
                inputFunction = InputFunction.Skill2;
            }

            keyBindText.text = InputManager.GetKeyName(InputManager.instance.GetKeyCode(inputFunction));
        }

        if (cooldownPanel)
        {
            if (!specialAttack.onCooldown)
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
            // Rounded up, so 0.3 seconds left shows as 1.
            cooldownText.text = Mathf.CeilToInt(specialAttack.cooldown).ToString();
        }

        if (cooldownBar)
        {
            if (specialAttack.onCooldown)
            {
                // Example: 5 of 20 seconds remaining gives 0.25. Once the cooldown ends the fill
                // is left at its last value.
                cooldownBar.fillTopAmount = specialAttack.cooldown / specialAttack.cooldownDuration;
            }

            cooldownBar.Update();
        }
        

        gameObject.SetActive(true);
    }
}
