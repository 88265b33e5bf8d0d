/*
 * Construction side panel. Every frame it shows either the building options or the battle-tester
 * unit list, with the matching title, according to battle tester mode, and writes an instructions
 * box for whatever is being placed. A building being placed takes priority over a battle-tester
 * squad, and with neither the box is hidden. The instructions name the rotate key and the right
 * mouse button as cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIConstructionPanel : MonoBehaviour {
	public GUIBuildingConstructOption hoverOption;
	public Text instructionsText;
	public Text titleNormal;
	public Text titleBattleTester;
	public GameObject buildingOptionsPanel;
	public GameObject battleTesterUnitPanel;

	void Update() {
		UpdateInstructions();
		UpdateTitle();
		UpdateOptionsPanel();
	}

	public void UpdateDisplay() {
		UpdateInstructions();
	}

	private void UpdateInstructions() {
		if ( instructionsText == null ) return;

		if ( ControlManager.instance.currentConstructBuilding != null ) {
			string instructions = string.Empty;
			// Layout: the item name in bold yellow, a blank line, then a rotate line and a cancel
			// line, each starting with its key in yellow parentheses.
			instructions += ( ControlManager.instance.currentConstructBuilding.LocalizedName() ).ApplyColor( Color.yellow ).Bold() + "\n\n";
			instructions += ( "(" + InputManager.GetKeyName( InputManager.instance.GetKeyCode( InputFunction.RotateBuilding ) ) + ")" ).ApplyColor( Color.yellow ) + " " +
							LanguageManager.GetLocalization( "BUILDING_ROTATE" );
			instructions += "\n";
			instructions += ( "(" + InputManager.GetKeyName( KeyCode.Mouse1 ) + ")" ).ApplyColor( Color.yellow ) + " " +
							LanguageManager.GetLocalization( "BUILDING_CANCEL" );

			instructionsText.text = instructions;
			instructionsText.gameObject.SetActive( true );
		}
		else if ( ControlManager.instance.currentBattleTesterSquad != null ) {
			string instructions = string.Empty;
			// Same layout as the building case but with the squad's name and the battle-tester
			// rotate text; the rotate key is still the one bound to RotateBuilding.
			instructions += ( ControlManager.instance.currentBattleTesterSquad.LocalizedName ).ApplyColor( Color.yellow ).Bold() + "\n\n";
			instructions += ( "(" + InputManager.GetKeyName( InputManager.instance.GetKeyCode( InputFunction.RotateBuilding ) ) + ")" ).ApplyColor( Color.yellow ) + " " +
							LanguageManager.GetLocalization( "BATTLETESTER_ROTATE" );
			instructions += "\n";
			instructions += ( "(" + InputManager.GetKeyName( KeyCode.Mouse1 ) + ")" ).ApplyColor( Color.yellow ) + " " +
							LanguageManager.GetLocalization( "BUILDING_CANCEL" );

			instructionsText.text = instructions;
			instructionsText.gameObject.SetActive( true );
		}
		else {
			instructionsText.gameObject.SetActive( false );
		}
	}

	private void UpdateOptionsPanel() {
		if ( buildingOptionsPanel ) {
			buildingOptionsPanel.gameObject.SetActive( !GameManager.instance.battleTesterMode );
		}
		if ( battleTesterUnitPanel ) {
			battleTesterUnitPanel.gameObject.SetActive( GameManager.instance.battleTesterMode );
		}
	}

	private void UpdateTitle() {
		if ( titleNormal ) {
			titleNormal.gameObject.SetActive( !GameManager.instance.battleTesterMode );
		}
		if ( titleBattleTester ) {
			titleBattleTester.gameObject.SetActive( GameManager.instance.battleTesterMode );
		}
	}

	/// <summary>
	/// Open, close and reset refresh only the instructions; the titles and option panels are set by
	/// Update while the panel is active.
	/// </summary>
	public void OpenPanel() {
		UpdateDisplay();
		gameObject.SetActive( true );
	}

	public void ClosePanel() {
		UpdateDisplay();
		gameObject.SetActive( false );
	}

	public void ResetPanel() {
		UpdateDisplay();
	}

	/// <summary>
	/// Returns the construct option under the pointer, or null when nothing is hovered or the
	/// hovered object has no such component.
	/// </summary>
	private GUIBuildingConstructOption CurrentHoverOption() {
		if ( GameGUI.instance.hoverObject == null ) return null;
		return GameGUI.instance.hoverObject.GetComponent<GUIBuildingConstructOption>();
	}

	public void ClickClearLand() {
		ControlManager.instance.EnterClearLandMode( true );
		SoundManager.PlayButtonClickSound();
	}
}
