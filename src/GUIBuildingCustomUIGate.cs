/*
 * Gate panel that shows an open button while the gate's craftingReady status is false and a close
 * button while it is true, forwarding clicks to the gate component. Init must run first, since it
 * looks up that component on the building.
 */
using UnityEngine;

public class GUIBuildingCustomUIGate : GUIBuildingCustomUI {
	private BuildingGate gateScript;

	public GameObject openButton;
	public GameObject closeButton;

	public override void UpdateUI() {
		base.UpdateUI();
		if ( gateScript == null ) return;
		
		if ( openButton ) {
			openButton.SetActive( !gateScript.status.craftingReady );
		}

		if ( closeButton ) {
			closeButton.SetActive( gateScript.status.craftingReady );
		}
	}
	
	public override void Init() {
		base.Init();
		
		if ( building ) {
			gateScript = building.gameObject.GetComponent<BuildingGate>();
		}

		RefreshUI();
	}
	
	public void ClickOpen() {
		if ( gateScript ) {
			gateScript.OpenGate();
		}
	}
	
	public void ClickClose() {
		if ( gateScript ) {
			gateScript.CloseGate();
		}
	}
}
