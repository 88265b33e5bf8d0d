/*
 * Drives the command area for the current selection. UpdatePanel refreshes every listed ability
 * button. It shows the disband button only when a single defender squad is selected and that squad
 * is not the town's lord squad. ClickStop sends a stop command to each selected squad.
 * ClickDisband repeats the disband check and then opens a confirmation box whose confirm action
 * disbands the squad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUISquadCommandPanel : MonoBehaviour
{
    public GameObject disbandButton;
    public List<GUISquadAbilityButton> abilityButtons = new List<GUISquadAbilityButton>();

    void Awake()
    {

    }

    public void UpdatePanel()
    {
        UpdateAbilityButtons();
        UpdateCommandButtons();
    }

    void UpdateCommandButtons()
    {
        Squad singleQuad = GetSingleSelectSquad();

        if(disbandButton) {
            // These are the same three conditions that ClickDisband checks, so the button appears
            // exactly when a click can act.
            if(singleQuad != null && singleQuad != TownManager.instance.lordSquad && singleQuad.team == Team.Defender) {
                disbandButton.SetActive(true);
            } else {
                disbandButton.SetActive(false);
            }
        }
    }

    void UpdateAbilityButtons() {
        foreach (var abilityButton in abilityButtons) {
            if (abilityButton) {
                abilityButton.UpdateButton();
            }
        }
    }

    List<Squad> GetCommandSquads()
    {
        var list = new List<Squad>();
        // The loop in ClickStop iterates this copy, so changes to ControlManager's selection
        // during CommandStop do not disturb it.
        list.AddRange(ControlManager.instance.selectedSquads);
        return list;
    }

    Squad GetSingleSelectSquad()
    {
        if(ControlManager.instance.selectedSquads.Count == 1) {
            return ControlManager.instance.selectedSquads[0];
        }
        return null;
    }

    public void ClickStop()
    {
        var squads = GetCommandSquads();
        foreach (var squad in squads) {
            if (squad) {
                squad.CommandStop();
            }
        }
        SoundManager.PlayButtonClickSound();
    }

    public void ClickDisband()
    {
        Squad singleQuad = GetSingleSelectSquad();
        if(singleQuad != null && singleQuad != TownManager.instance.lordSquad && singleQuad.team == Team.Defender) {
            // DisbandSquad is passed as the confirm action and null as the cancel action. The
            // squad's name is coloured light blue inside the localized message.
            GUIConfirmationBox.OpenBox(singleQuad.DisbandSquad, null, string.Format(LanguageManager.GetLocalization("CONFIRM_DISBAND_SQUAD"), TextTools.ApplyColor(singleQuad.LocalizedName, new Color(0.5f, 0.5f, 1.0f))));
        }
        // The click sound plays even when the checks fail and no box opens.
        SoundManager.PlayButtonClickSound();
    }
}
