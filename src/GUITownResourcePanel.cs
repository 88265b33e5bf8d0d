/*
 * Refreshes the town resource bar every frame. It calls UpdateInfo on each listed resource entry
 * and writes the gold total together with its income. It also shows the battle tester squad count
 * panel instead of the normal ones when that mode is on. The gold breakdown panel is refreshed and
 * shown only while showGoldInfo is set, and ToggleShowGoldInfo flips that flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUITownResourcePanel : MonoBehaviour
{
    public List<GUIResourceInfo> resourceInfoList = new List<GUIResourceInfo>();
    public GUIGoldInfoPanel goldInfoPanel;
    public bool showGoldInfo;
    public Text goldAmount;
    public Color goldColorPositive;
    public Color goldColorNegative;
    public GameObject countPanels;
    public GameObject battleTestetSquadCountPanel;

    public void Update() {
        UpdateResourceInfo();
        UpdateGold();
        SquadCountPanelLogic();
    }

    void UpdateResourceInfo() {
        foreach (GUIResourceInfo resourceInfo in resourceInfoList) {
            if (resourceInfo) {
                resourceInfo.UpdateInfo();
            }
        }
    }

    void UpdateGold() {
        if (goldAmount) {
            if (GameManager.instance.battleTesterMode) {
                // Battle tester mode replaces the gold figure with a placeholder, as
                // GUIResourceInfo does for town amounts.
                goldAmount.text = "-----";
            } else {
                // Gold is floored before display, so 12.9 shows 12 and -0.5 shows -1, while the
                // colour switches to the negative one only below zero.
                string goldText = TextTools.Bold(Mathf.FloorToInt(TownManager.instance.resources.gold).ToString());
                Color goldAmountColor = goldColorPositive;
                if (TownManager.instance.resources.gold < 0) {
                    goldAmountColor = goldColorNegative;;
                }
                goldAmount.color = goldAmountColor;
                string goldIncomeColor = "#64ff30";
                string goldIncomeSign = "+";
                if (TownManager.instance.stats.goldIncome < 0) {
                    goldIncomeColor = "#ff3a3a";
                    goldIncomeSign = string.Empty;
                }
                // Income is appended with inline colour tags. For example, gold 120 with income 15
                // gives a bold 120 followed by a green "(+15)". A negative income drops the plus
                // because ToString already prints a minus.
                goldText += " " + "<color=" + goldIncomeColor + ">(" + goldIncomeSign + TownManager.instance.stats.goldIncome.ToString() + ")</color>";
                goldAmount.text = goldText;
            }
        }
        if (goldInfoPanel != null) {
            // Panel visibility follows showGoldInfo every frame, and a hidden panel is not
            // updated.
            var isActive = showGoldInfo;
            if (isActive) {
                goldInfoPanel.UpdatePanel();
            }
            goldInfoPanel.gameObject.SetActive(isActive);
        }
    }

    void SquadCountPanelLogic() {
        if (countPanels) {
            // Exactly one of the two squad count panel sets is active at any time.
            countPanels.SetActive(GameManager.instance.battleTesterMode == false);
        }
        if (battleTestetSquadCountPanel) {
            battleTestetSquadCountPanel.SetActive(GameManager.instance.battleTesterMode);
        }
    }

    public void ToggleShowGoldInfo() {
        showGoldInfo = !showGoldInfo;
        SoundManager.PlayButtonClickSound();
    }

  
}
