/*
 * Fills four optional gold text fields from the town's stats whenever UpdatePanel is called.
 * Nothing in the class refreshes it by itself, so a caller must invoke UpdatePanel after the stats
 * change. Upkeep values are shown as deductions, and zero values show a dash placeholder. Income
 * also switches between two inspector colours depending on its sign.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIGoldInfoPanel : MonoBehaviour
{

    public Text taxAmount;
    public Text militaryUpkeepAmount;
    public Text buildingUpkeepAmount;
    public Text incomeAmount;

    public Color incomePositiveColor;
    public Color incomeNegativeColor;

    void Start()
    {

    }

    public void UpdatePanel() {
        if (taxAmount) {
            taxAmount.text = "+" + TownManager.instance.stats.goldTax;
        }
        if (buildingUpkeepAmount) {
            string s = string.Empty;
            // Only a positive upkeep gets a minus sign in front of it. Zero and negative values
            // both fall through to the placeholder.
            if (TownManager.instance.stats.goldUpkeepBuilding > 0) {
                s = "-" + TownManager.instance.stats.goldUpkeepBuilding.ToString();
            } else {
                s = "---";
            }
            buildingUpkeepAmount.text = s;
        }
        if (militaryUpkeepAmount) {
            string s = string.Empty;
            if (TownManager.instance.stats.goldUpkeepMilitary > 0) {
                s = "-" + TownManager.instance.stats.goldUpkeepMilitary.ToString();
            } else {
                s = "---";
            }
            militaryUpkeepAmount.text = s;
        }
        if (incomeAmount) 
        {
            string s = string.Empty;
            // The colour starts as the positive one, so zero income (shown as dashes) uses it, and
            // only a negative income switches it. For example, -12 shows "-12" because ToString
            // already carries the sign, while 12 shows "+12".
            var col = incomePositiveColor;
            if (TownManager.instance.stats.goldIncome == 0) {
                s = "---";
            } else if (TownManager.instance.stats.goldIncome > 0) {
                s = "+" + TownManager.instance.stats.goldIncome.ToString();
            } else {
                s = TownManager.instance.stats.goldIncome.ToString();
                col = incomeNegativeColor;
            }
            incomeAmount.text = s;
            incomeAmount.color = col;
        }
    }
}
