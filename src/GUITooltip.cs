/*
 * Fills a shared tooltip panel from whichever TooltipElement is assigned, and hides the panel when
 * none is. UpdateTooltip writes the localized title and description, then the cost, upkeep and
 * cast rows. It then recomputes the layout so the panel fits the new content before it is
 * activated. The cost panel collapses to a height of 1 when none of its rows is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUITooltip : MonoBehaviour
{
	public TooltipElement toolTipElement;

	public Text titleText;
	public Text descriptionText;

	VerticalLayoutGroup virtLayoutGroup;
	ContentSizeFitter contentSizeFitter;
	
	public List<GUIResourceInfo> resourceInfos = new List<GUIResourceInfo>();

	public RectTransform costInfoPanel;	

	public GameObject castInfo;
	public Text cooldownText;

	public GameObject upkeepInfo;
	public Text upkeepText;

	private float defaultCostPanelHeight = 15;

	public void UpdateTooltip()
	{

		// A height of zero or less is replaced by the cost panel's own height, which is then
		// reused whenever costs are shown again.
		if(defaultCostPanelHeight <= 0 && costInfoPanel)
		{
			defaultCostPanelHeight = costInfoPanel.sizeDelta.y;
		}

		if(toolTipElement == null)
		{
			gameObject.SetActive(false);
			return;
		}

		UpdateTitle();
		UpdateDescription();

		UpdateCosts();
		UpdateUpkeepInfo();
		UpdateCastingInfo();

		if(virtLayoutGroup)
		{
			virtLayoutGroup.CalculateLayoutInputVertical();
		}

		if(contentSizeFitter)
		{
			contentSizeFitter.SetLayoutVertical();
		}

		gameObject.SetActive(true);
	}

	private void UpdateDescription()
	{
		if(descriptionText)
		{			
			string description = string.Empty;
			
			description = LanguageManager.GetLocalization(toolTipElement.description);
			
			// Replacements run in list order on the localized text, so each one works on the
			// output of the ones before it.
			foreach(var stringRep in toolTipElement.stringReplacements)
			{
				description = stringRep.ApplyReplacement(description);
			}

			descriptionText.text = description;

			RectTransform textTransform = descriptionText.transform as RectTransform;
			// The text's height is set to its preferred height so the layout pass that follows
			// sizes the tooltip to the wrapped text.
			textTransform.sizeDelta = new Vector2(textTransform.rect.width, descriptionText.preferredHeight);
		}
	}

	private void UpdateTitle()
	{
		if(titleText)
		{
			titleText.text = LanguageManager.GetLocalization(toolTipElement.title);
		}
	}

	private void UpdateCosts()
	{
		foreach(var cost in resourceInfos)
		{
			if(cost)
			{
				// When costs are shown, this method does not activate the rows, so the anyShown
				// check below reads whatever state UpdateInfo leaves them in.
				if(toolTipElement.showCosts)
				{
					cost.resourceData = toolTipElement.cost;

					cost.UpdateInfo();
					cost.Update();
				}
				else
				{
					cost.gameObject.SetActive(false);
				}
				
			}
		}

		if(costInfoPanel)
		{
			bool anyShown = false;
			foreach(var cost in resourceInfos)
			{
				if(cost && cost.gameObject.activeSelf)
				{
					anyShown = true;
					break;
				}
			}

			if(anyShown)
			{
				costInfoPanel.sizeDelta = new Vector2(costInfoPanel.sizeDelta.x, defaultCostPanelHeight);
			}
			else
			{
				costInfoPanel.sizeDelta = new Vector2(costInfoPanel.sizeDelta.x, 1);
			}
		}
	}

	private void UpdateCastingInfo()
	{
		if(toolTipElement.showCastInfo)
		{
			if(cooldownText)
			{
				cooldownText.text = toolTipElement.cooldownTime.ToString();
			}
			if(castInfo)
			{
				castInfo.SetActive(true);
			}
		}
		else
		{
			if(castInfo)
			{
				castInfo.SetActive(false);
			}
		}
	}

	private void UpdateUpkeepInfo()
	{
		if(toolTipElement.showUpkeep)
		{
			if(upkeepInfo)
			{
				upkeepInfo.SetActive(true);
			}

			if(upkeepText)
			{
				upkeepText.text = toolTipElement.upkeep.ToString();
			}
		}
		else
		{
			if(upkeepInfo)
			{
				upkeepInfo.SetActive(false);
			}
		}
	}
}
