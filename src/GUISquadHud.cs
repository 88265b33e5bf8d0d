/*
 * Switches the squad HUD between its multi-select and single-select panels according to how many
 * squads ControlManager has selected. When none are selected, the HUD hides itself. UpdateHud must
 * be called from outside; it refreshes the chosen panel before activating it and also refreshes
 * the command panel. While a character can be controlled, it shows a hint naming the key bound to
 * toggling control mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISquadHud : MonoBehaviour
{
    public GUISquadMultiSelectPanel multiPanel;
    public GUISquadSingleSelectPanel singlePanel;
    public Text squadName;
    public GUISquadCommandPanel commandPanel;
    public Text actionModeInstructions;

    public void UpdateHud()
    {
        if(ControlManager.instance.selectedSquads.Count > 0) {
            // With more than one squad selected, the name field shows a localized
            // multiple-selection label instead of a squad name.
            if(ControlManager.instance.selectedSquads.Count > 1) {
                if(multiPanel) {
                    multiPanel.UpdatePanel();
                    multiPanel.gameObject.SetActive(true);
                }
                if(singlePanel) {
                    singlePanel.gameObject.SetActive(false);
                }
                if(squadName) {
                    squadName.text = LanguageManager.GetLocalization("SQUAD_MULTIPLE_SELECTED");
                }
            } else {
                if(multiPanel) {
                    multiPanel.gameObject.SetActive(false);
                }
                if(singlePanel) {
                    singlePanel.UpdatePanel();
                    singlePanel.gameObject.SetActive(true);
                }
                var squad = ControlManager.instance.selectedSquads[0];
                // Exactly one squad is selected here; if that entry tests false, the name text
                // keeps its previous value.
                if (squad && squadName) {
                    squadName.text = squad.LocalizedName;
                }
            }
            if(commandPanel) {
                commandPanel.UpdatePanel();
            }
            if(actionModeInstructions) {
                if(ControlManager.instance.targetControlCharacter != null) {
                    // Builds a yellow "(key)" prefix from the key currently bound to
                    // ToggleControlMode, followed by the localized hint.
                    actionModeInstructions.text = TextTools.ApplyColor("(" + InputManager.GetKeyName(InputManager.instance.GetKeyCode(InputFunction.ToggleControlMode)) + ")", Color.yellow) + " " + LanguageManager.GetLocalization("CONTROL_HERO");
                    actionModeInstructions.gameObject.SetActive(true);
                } else {
                    actionModeInstructions.gameObject.SetActive(false);
                }
            }
            gameObject.SetActive(true);
        } else {
            if(actionModeInstructions) {
                actionModeInstructions.gameObject.SetActive(false);
            }
            // The HUD deactivates itself here, so only a later outside call to UpdateHud brings it
            // back.
            gameObject.SetActive(false);
        }

    }
}
