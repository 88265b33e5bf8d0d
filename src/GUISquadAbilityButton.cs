/*
 * Shows and triggers the ability of the leader of the single selected squad. UpdateButton is
 * called from outside and resolves the ability through GetSquad, GetCharacter and GetAbility. It
 * hides the button when any link in that chain is missing, which includes the case where zero or
 * several squads are selected. Otherwise it fills the tooltip, icon and cooldown displays, and
 * plays the casting animation while ControlManager's castAbility is this ability. OnClick resolves
 * the same chain again and starts the cast.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISquadAbilityButton : MonoBehaviour
{
    public Image icon;
    public TooltipElement tooltipElement;
    public Animation castingAnim;
    public Image backgroundImage;
    public GUIHealthBar cooldownBar;
    public Text cooldownAmount;

    public void UpdateButton()
    {
        AbilityScript ability = GetAbility();
        if(ability == null) {
            gameObject.SetActive(false);
            return;
        }
        if (tooltipElement) {
            tooltipElement.showCosts = false;
            tooltipElement.showCastInfo = true;
            tooltipElement.title = ability.abilityName;
            tooltipElement.description = ability.description;
            tooltipElement.cooldownTime = ability.cooldownTime;
        }
        if (icon) {
            icon.sprite = ability.icon;
        }
        if (cooldownBar) {
            if (ability.cooldown <= 0) {
                cooldownBar.gameObject.SetActive(false);
            } else {
                // This is the fraction of the cooldown still remaining; for example, 3 of 10
                // seconds left fills the bar to 0.3.
                cooldownBar.fillTopAmount = ability.cooldown / ability.cooldownTime;
                cooldownBar.gameObject.SetActive(true);
            }
        }
        if (cooldownAmount) {
            if (ability.cooldown <= 0) {
                cooldownAmount.gameObject.SetActive(false);
            } else {
                // Rounds up, so 0.2 seconds left still reads 1 and the display never shows 0 while
                // the cooldown is running.
                cooldownAmount.text = Mathf.CeilToInt(ability.cooldown).ToString();
                cooldownAmount.gameObject.SetActive(true);
            }
        }
        if (ControlManager.instance.castAbility == ability) {
            if (castingAnim && !castingAnim.isPlaying) {
                castingAnim.Play();
            }
        } else {
            if (castingAnim != null && castingAnim.isPlaying) {
                castingAnim.Stop();
            }
            // The background colour is reset only on this non-casting branch; the casting branch
            // leaves it unchanged.
            if (backgroundImage) {
                backgroundImage.color = Color.white;
            }
        }
        gameObject.SetActive(true);
    }

    AbilityScript GetAbility()
    {
        Character character = GetCharacter();
        if (character == null) {
            return null;
        } else {
            return character.equipment.ability;
        }
    }

    Character GetCharacter()
    {
        Squad squad = GetSquad();
        if(squad == null) {
            return null;
        }
        return squad.leader;
    }

    Squad GetSquad()
    {
        // Requires exactly one selected squad; an empty selection or a multi-selection yields no
        // ability.
        if(ControlManager.instance.selectedSquads.Count != 1) {
            return null;
        }
        return ControlManager.instance.selectedSquads[0];
    }

    public void OnClick()
    {
        AbilityScript ability = GetAbility();
        if(ability == null) {
            return;
        }
        ability.StartCast();
        SoundManager.PlayButtonClickSound();
    }

}
