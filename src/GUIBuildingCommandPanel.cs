/*
 * Passes its building to every assigned command button and has each refresh itself, so the buttons
 * show that building's tasks; null buttons are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIBuildingCommandPanel : MonoBehaviour {
	public Building building;
	public List<GUIBuildingCommandButton> commandButtons = new List<GUIBuildingCommandButton>();

	public void UpdatePanel() {
		UpdateButtons();
	}

	private void UpdateButtons() {
		foreach ( GUIBuildingCommandButton button in commandButtons ) {
			if ( button ) {
				button.building = building;
				button.UpdateButton();
			}
		}
	}
}
