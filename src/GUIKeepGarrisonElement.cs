/*
 * One garrisoned squad in the keep panel. Init shows the squad's icon, name, description and gold
 * upkeep; each frame, while this element is the hovered object, a left click deploys the squad and
 * a right click disbands it, checked in that order so only one acts per frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIKeepGarrisonElement : MonoBehaviour {
	public Squad squad;
	public Image icon;
	public TooltipElement tooltipElement;

	private void Update() {
		if ( gameObject.activeInHierarchy ) {
			ClickLogic();
		}
	}

	public void Init() {
		if ( squad == null ) return;
		if ( icon ) {
			icon.sprite = squad.smallIcon;
		}
		if ( tooltipElement ) {
			tooltipElement.title = squad.squadName;
			tooltipElement.description = squad.description;
			tooltipElement.upkeep = squad.stats.goldUpkeep;
		}
	}

	public void ClickLogic() {
		if ( GameGUI.instance.hoverObject == gameObject ) {
			if ( Input.GetMouseButtonDown( 0 ) ) {
				TownManager.instance.DeployFromKeepGarrison( squad );
			}
			else if ( Input.GetMouseButtonDown( 1 ) ) {
				TownManager.instance.DisbandFromKeepGarrison( squad );
			}
		}
	}
}
