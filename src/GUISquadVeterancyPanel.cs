/*
 * Shows a squad's veterancy rank name, rank tooltip and experience bar, plus a label with exact
 * experience numbers that appears only on hover. The label logic runs before the null check, so
 * the label is hidden when no squad is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISquadVeterancyPanel : MonoBehaviour
{
	public Squad squad;
	public GUIHealthBar experienceBar;
	public TooltipElement rankTooltip;

	public Text rankText;


	public GameObject experienceCountPanel;
	public Text experienceCount;
	public void UpdatePanel()
	{
		ExperiencePanelLogic();

		if(squad == null)
		{
			return;
		}

		if(rankTooltip != null)
		{
			rankTooltip.title = Squad.GetVeterancyName(squad.stats.veterancyRank, false);
			rankTooltip.description = Squad.GetVeterancyDescription(squad.stats.veterancyRank, false);
		}

		if(rankText)
		{
			rankText.text = Squad.GetVeterancyName(squad.stats.veterancyRank, true);
		}

		if(experienceBar)
		{
			// Squads without veterancy, and squads at Elite rank, show a full bar.
			if(squad.hasVeterancy == false || squad.stats.veterancyRank == SquadVeterancyRank.Elite)
			{
				experienceBar.fillTopAmount = 1;
			}
			else
			{
				// Experience is divided by the amount needed for the current rank, so 150 of 300
				// fills half the bar.
				experienceBar.fillTopAmount = squad.stats.veterancyExperience / squad.VeterancyXPRequired(squad.stats.veterancyRank);
			}

			experienceBar.Update();
		}

		
	}

	private void ExperiencePanelLogic()
	{
		
		
		if(experienceCountPanel == null)
		{
			return;
		}

		bool show = false;

		if(experienceBar != null)
		{
			if(GameGUI.instance.hoverObject == experienceBar.gameObject && squad != null)
			{
				show = true;
			}			
		}

		if(show)
		{
			if(experienceCount)
			{
				if(squad.stats.veterancyRank == SquadVeterancyRank.Elite)
				{
					experienceCount.text = "--- / ---";
				}
				else
				{
					// Experience is floored for display, so 149.7 shows as 149.
					experienceCount.text = Mathf.FloorToInt(squad.stats.veterancyExperience) + " / " + squad.VeterancyXPRequired(squad.stats.veterancyRank);
				}
			}

			experienceCountPanel.SetActive(true);
		}
		else
		{
			experienceCountPanel.SetActive(false);
		}
	}
}
