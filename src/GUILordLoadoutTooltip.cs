/*
 * Each frame fills the loadout tooltip's title and description from whatever the cursor is on,
 * using the loadout panel's drag and hover state. A dragged or hovered item shows its localized
 * name and description, and an empty hovered slot shows its slot type's text. Otherwise the
 * tooltip falls back, in order, to a TooltipElement, the endless-mode toggle, a difficulty button,
 * and finally blank text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUILordLoadoutTooltip: MonoBehaviour 
{
	public Text titleText;
	public Text descText;
	public GameObject endlessModeToggle;

	//=============================================================
	// general functions

	private void Update()
	{
		UpdateDisplay();
	}

	//=============================================================
	// update logic

	// update display
	private void UpdateDisplay()
	{
		GUILordLoadoutPanel lordLoadoutPanel = GUILordLoadoutPanel.instance;

		// hover slot
		GUILordItemSlot hoverSlot = null;
		if(lordLoadoutPanel)
		{
			hoverSlot = lordLoadoutPanel.hoverItemSlot;
		}

		// which lord item is hovered
		LordItem hoverLordItem = null;

		if(lordLoadoutPanel)
		{
			// 1. priority goes to dragging items
			if(lordLoadoutPanel.dragItem)
			{
				hoverLordItem = lordLoadoutPanel.dragItem;
			}
			else if(lordLoadoutPanel.dragSlot)
			{
				hoverLordItem = lordLoadoutPanel.dragSlot.item;
			}
			// 2. hover an item slot
			else if(hoverSlot)
			{
				// A hovered slot with an item shows that item; an empty slot falls through to the
				// slot-info branch below.
				hoverLordItem = lordLoadoutPanel.hoverItemSlot.item;
			}
			// 3. hover an item element
			else if(lordLoadoutPanel.hoverItemElement)
			{
				hoverLordItem = lordLoadoutPanel.hoverItemElement.item;
			}
		}

		if(hoverLordItem)
		{
			if(titleText)
			{
				// The text comes from the item's own localized properties rather than a key
				// lookup.
				titleText.text = hoverLordItem.LocalizedName;
			}
			if(descText)
			{
				descText.text = hoverLordItem.LocalizedDescription;
			}
		}
		// no lord item, but show item slot info instead
		else if(hoverSlot && hoverSlot.item == null)
		{
			if(titleText)
			{
				titleText.text = LanguageManager.GetLocalization(LordItem.GetItemSlotName(hoverSlot.itemType));
			}
			if(descText)
			{
				descText.text = LanguageManager.GetLocalization(LordItem.GetItemSlotDesc(hoverSlot.itemType));
			}
		}
		else
		{
			// show tooltip elements
			TooltipElement tooltipElement = null;

			if(GameGUI.instance.hoverObject != null)
			{
				tooltipElement = GameGUI.instance.hoverObject.GetComponent<TooltipElement>();
			}

			// A TooltipElement on the hovered object takes precedence over the toggle and
			// difficulty buttons; its title and description are localization keys.
			if(tooltipElement != null)
			{
				if(titleText)
				{
					titleText.text = LanguageManager.GetLocalization(tooltipElement.title);
				}
				if(descText)
				{
					descText.text = LanguageManager.GetLocalization(tooltipElement.description);
				}
			}
			else if(endlessModeToggle && GameGUI.instance.hoverObject == endlessModeToggle)
			{
				if(titleText)
				{
					titleText.text = LanguageManager.GetLocalization("ENDLESSMODE_NAME");
				}
				if(descText)
				{
					descText.text = LanguageManager.GetLocalization("ENDLESSMODE_DESC");
				}
			}
			else 
			{
				GUIDifficultyLevelButton levelButton = null;
				
				if(GameGUI.instance.hoverObject != null)
				{
					levelButton = GameGUI.instance.hoverObject.GetComponent<GUIDifficultyLevelButton>();
				}
				
				if(levelButton != null)
				{
					if(titleText)
					{
						// Difficulty texts come from the invasion manager rather than localization
						// keys.
						titleText.text = InvasionManager.GetDifficultyName(levelButton.difficulty, true);
					}
					if(descText)
					{
						descText.text = InvasionManager.GetDifficultyDescription(levelButton.difficulty, true);
					}
				}
				// nothing show general description
				else
				{
					// Clearing both texts stops the previous frame's tooltip from lingering.
					if(titleText)
					{
						titleText.text = string.Empty;
					}
					if(descText)
					{
						descText.text = string.Empty;
					}
				}
			}
		}
	}
}
