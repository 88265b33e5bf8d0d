/*
 * Drives the reinforce button for the squad that the single-select panel assigns. It shows the
 * queued count and the progress, tints the icon by whether anything is queued, and passes the cost
 * to the tooltip. It hides itself when the squad cannot be reinforced. A left-click queues a
 * reinforcement and a right-click cancels one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUISquadReinforceButton : MonoBehaviour
{
	public Squad squad;
	public Text queueCountText;
	public GUIHealthBar progressBar;

	public Image icon;
	public Color iconQueuedColor;
	public Color iconNoQueuedColor;

	public TooltipElement tooltipElement;

	public void UpdateButton()
	{
		if(squad == null)
		{
			return;
		}

		if(queueCountText)
		{
			string countString = string.Empty;

			// A queue of zero or less leaves the label empty rather than showing 0.
			if(squad.reinforcementData.amount > 0)
			{
				countString = squad.reinforcementData.amount.ToString();
			}

			queueCountText.text = countString;
		}

		if(progressBar)
		{
			float progress = 0;

			// Both values must be positive to avoid dividing by zero; progress 3 of 12 fills the
			// bar to 0.25.
			if(squad.reinforcementData.requiredProgress > 0 && squad.reinforcementData.progress > 0)
			{
				progress = squad.reinforcementData.progress / squad.reinforcementData.requiredProgress;
			}

			progressBar.fillTopAmount = progress;
			progressBar.Update();
		}

		if(icon)
		{
			if(squad.reinforcementData.amount > 0)
			{
				icon.color = iconQueuedColor;
			}
			else
			{
				icon.color = iconNoQueuedColor;
			}
		}

		if(tooltipElement)
		{
			tooltipElement.cost = squad.reinforcementData.cost;
		}

		// A squad whose maximum is one troop or fewer gets no button, and neither does battle
		// tester mode.
		if(!squad.reinforcementData.canReinforce || GameManager.instance.battleTesterMode || squad.stats.maxTroops <= 1)
		{
			this.gameObject.SetActive(false);

		}
		else
		{
			this.gameObject.SetActive(true);
		}

		ClickLogic();
	}

	public void ClickLogic()
	{
		if(GameGUI.instance.hoverObject == gameObject)
		{
			if(squad == null)
			{
				return;
			}

			if(Input.GetMouseButtonDown(0))
			{
				squad.QueueReinforcement(true);

				SoundManager.PlayButtonClickSound();
			}
			else if(Input.GetMouseButtonDown(1))
			{
				squad.CancelReinforcement(true);

				SoundManager.PlayButtonClickSound();
			}
		}
	}
}
