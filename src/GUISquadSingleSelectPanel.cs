/*
 * Shows the first selected squad in detail: icon, health text tinted by remaining health, troop
 * count, upkeep, kills and tooltip text. It then hands the same squad to the reinforce button and
 * the veterancy panel and lets them refresh. Clicking the icon with either mouse button focuses
 * the camera on the squad. Nothing changes while no squad is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISquadSingleSelectPanel : MonoBehaviour
{
	public Squad squad;
	
	public Image icon;

	public Text healthCountText;
	public Color healthTextColorFull;
	public Color healthTextColorLow;

	public Text troopCountText;
	public Text squadUpkeepText;

	public Text killCount;
	public TooltipElement squadInfoTooltip;

	public GUISquadReinforceButton reinforceButton;
	public GUISquadVeterancyPanel veterancyPanel;
	public void UpdatePanel()
	{
		squad = GetSquad();

		if(squad == null)
		{
			return;
		}

		if(icon)
		{
			icon.sprite = squad.icon;

			if(GameGUI.instance.hoverObject == icon.gameObject)
			{
				if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
				{
					CameraTacticalTarget.instance.FocusTo(squad.myTransform.position);
				}
			}
		}

		if(healthCountText)
		{
			float healthPercent = squad.stats.health/squad.stats.maxHealth;
			// The color moves from the low color to the full color as health rises; at half health
			// it sits halfway between them.
			Color lerpColor = Color.Lerp(healthTextColorLow, healthTextColorFull, healthPercent);
			// Health is rounded up for display, so 12.3 shows as 13 and a squad with any health
			// left never reads 0.
			healthCountText.text = Mathf.CeilToInt(squad.stats.health) + " / " + squad.stats.maxHealth;
			healthCountText.color = lerpColor;
		}

		if(troopCountText)
		{
			// Both counts display as at least 1, so a squad with 0 troops shows 1 rather than 0.
			troopCountText.text = Mathf.Clamp(squad.troopCount, 1, int.MaxValue) + " / " + Mathf.Clamp(squad.stats.maxTroops, 1, int.MaxValue);
		}

		if(reinforceButton)
		{
			reinforceButton.squad = squad;
			reinforceButton.UpdateButton();
		}

		if(squadUpkeepText)
		{
			squadUpkeepText.text = squad.stats.goldUpkeep.ToString();
		}
		

		if(squadInfoTooltip)
		{
			squadInfoTooltip.title = squad.squadName;
			squadInfoTooltip.description = squad.description;
		}

		if(killCount)
		{
			killCount.text = squad.stats.kills.ToString();
		}

		if(veterancyPanel)
		{
			veterancyPanel.squad = squad;

			if(squad.hasVeterancy && !GameManager.instance.battleTesterMode)
			{
				veterancyPanel.UpdatePanel();
				veterancyPanel.gameObject.SetActive(true);	
			}
			else
			{
				veterancyPanel.gameObject.SetActive(false);
			}
		}
	}

	private Squad GetSquad()
	{

		if(ControlManager.instance.selectedSquads.Count > 0)
		{
			return ControlManager.instance.selectedSquads[0];
		}

		return null;
	}
}
