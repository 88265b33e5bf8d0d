/*
 * Each frame this reads the player character from EntityManager and pushes its health, stamina,
 * ability and special-attack state into the assigned UI widgets, skipping any widget left
 * unassigned. The health and stamina bars each have two fills. The top fill tracks the current
 * percentage. The bottom fill jumps up with it at once but drains at 0.3 per second when it falls,
 * leaving a trailing bar behind a loss. The ability and special-attack elements are handed their
 * current objects, then told to redraw, and they hide themselves when that object is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIPlayerHud : MonoBehaviour
{
    public GUIHealthBar healthBar;
    public Text healthText;
    public GUIHealthBar staminaBar;
    public GameObject staminaExhaustIndicator;

    public GUIPlayerHudAbilityElement abilityElement;

    public List<GUIPlayerHudSpecialAttackElement> specialAttackElements = new List<GUIPlayerHudSpecialAttackElement>();

    public void Update()
    {
        UpdateHealthBars();
        UpdateSpecialAttackElements();
    }

    void UpdateHealthBars()
    {
        Character player = EntityManager.instance.player;

        if (player == null)
        {
            return;
        }

        if (healthBar)
        {
            healthBar.fillTopAmount = player.stats.healthPercentage;

            // Example: health drops from 0.8 to 0.5. The bottom fill stays at 0.8 and loses 0.3
            // per second, so it reaches about 0.5 after one second, while any rise snaps it up to
            // the top fill at once.
            if(healthBar.fillTopAmount >= healthBar.fillBottomAmount)
            {
                healthBar.fillBottomAmount = healthBar.fillTopAmount;
            }
            else
            {
                healthBar.fillBottomAmount -= 0.3f * Time.deltaTime;
            }

            healthBar.Update();
        }

        if (healthText)
        {
            // Rounded up, so 0.2 health left shows as 1 rather than 0.
            healthText.text = Mathf.CeilToInt(player.stats.health) + " / " + player.stats.maxHealth;
        }

        if (staminaBar)
        {
            staminaBar.fillTopAmount = player.stats.staminaPercentage;

            if (staminaBar.fillTopAmount >= staminaBar.fillBottomAmount)
            {
                staminaBar.fillBottomAmount = staminaBar.fillTopAmount;
            }
            else
            {
                staminaBar.fillBottomAmount -= 0.3f * Time.deltaTime;
            }

            staminaBar.Update();
        }

        if (staminaExhaustIndicator)
        {
            staminaExhaustIndicator.gameObject.SetActive(player.isExhausted);
        }
    }

    void UpdateSpecialAttackElements()
    {
        Character player = EntityManager.instance.player;

        // The ability element is also skipped when playerControl is missing, even though it reads
        // only the equipment.
        if (player == null || player.playerControl == null)
        {
            return;
        }

        if (abilityElement)
        {
            abilityElement.ability = player.equipment.ability;

            if(abilityElement != null)
            {
                abilityElement.UpdateElement();
            }
        }

        foreach(GUIPlayerHudSpecialAttackElement element in specialAttackElements)
        {
            if(element == null)
            {
                continue;
            }

            // Any number other than 2, including 0, falls through to specialAttack1.
            if(element.specialAttackNumber == 2)
            {
                element.specialAttack = player.playerControl.specialAttack2;

            }
            else
            {
                element.specialAttack = player.playerControl.specialAttack1;
            }
            

            element.UpdateElement();
        }
    }

    public void ResetHealthBarBottomFill()
    {
        if(healthBar == null)
        {
            return;
        }

        healthBar.fillBottomAmount = healthBar.fillTopAmount;
        healthBar.Update();
    }

}
