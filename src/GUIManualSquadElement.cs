/*
 * Fills one manual squad tile from its assigned squad, setting the icon sprite and the tooltip's
 * title and description; while no squad is set, nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIManualSquadElement : MonoBehaviour
{
    public Squad squad;

    public Image icon;

    public TooltipElement tooltipElement;

    public void UpdateElement()
    {
        if (squad == null)
            return;

        if (icon != null)
        {
            icon.sprite = squad.icon;
        }

        if(tooltipElement != null)
        {
            tooltipElement.title = squad.squadName;
            tooltipElement.description = squad.description;
        }

    }


}
