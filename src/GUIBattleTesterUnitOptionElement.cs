/*
 * One selectable squad in the battle tester's unit list: Init copies the squad's icon, name and
 * description into the button and activates it, and a click makes that squad the one to place and
 * turns clear-land mode off.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleTesterUnitOptionElement : MonoBehaviour {
	public Squad squad;

	public Image icon;
	public TooltipElement tooltipElement;

	public void Init() {
		if ( squad == null ) return;
		if ( icon ) {
			icon.sprite = squad.smallIcon;
		}
		if ( tooltipElement ) {
			tooltipElement.title = squad.squadName;
			tooltipElement.description = squad.description;
		}
		gameObject.SetActive( true );
	}

	public void OnClick() {
		ControlManager.instance.clearLandMode = false;
		ControlManager.instance.currentBattleTesterSquad = squad;
		SoundManager.PlayButtonClickSound();
	}
}
