/*
 * Keep panel that hides the garrison list while the keep has any active tasks and shows it
 * otherwise; RefreshUI rebuilds the garrison elements before applying that check.
 */
using UnityEngine;

public class GUICustomUIKeep : GUIBuildingCustomUI {
	public GUIKeepGarrisonPanel garrisonPanel;

	public override void UpdateUI() {
		base.UpdateUI();
		
		if ( garrisonPanel ) {
			if ( building != null && building.GetActiveTasks( true, true ).Count > 0 ) {
				// Construction is still going on, do not
				// allow garrison access
				garrisonPanel.gameObject.SetActive( false );
			}
			else {
				garrisonPanel.gameObject.SetActive( true );
			}
		}
	}
	
	public override void RefreshUI() {
		if ( garrisonPanel ) {
			garrisonPanel.RefreshElements();
		}
		UpdateUI();
	}
}
