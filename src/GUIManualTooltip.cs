/*
 * Shows or hides a tooltip panel according to the element hovered in the game GUI, filling its
 * title and description with localized text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIManualTooltip : MonoBehaviour {
    public Text title;
    public Text description;
	public void UpdateTooltip() {
		TooltipElement ttElement = GameGUI.instance.hoverTooltipElement;
		if(ttElement != null)
		{
			this.gameObject.SetActive(true);
            // Unassigned text fields are skipped, so a panel may lack either field.
            if (title)
            {
                title.text = LanguageManager.GetLocalization(ttElement.title);
            }
            if (description)
            {
                description.text = LanguageManager.GetLocalization(ttElement.description);
            }
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
	public void Close()
	{
		this.gameObject.SetActive(false);
	}
}
