/*
 * Drives the action-mode prompt: every frame it shows or hides a label naming the key that leaves
 * action mode, and UpdateUI also refreshes the player HUD and resets its health bar fill. The
 * label appears only while the control mode is action mode and the player is missing or dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionUI : MonoBehaviour {
	public GUIPlayerHud playerHud;
	public GUICrosshair crosshair;
	public GUIInteractHud interactHud;
	public Text exitActionModeInstructions;

	void Update() {
		ExitActionModeInstructionsLogic();
	}

	public void UpdateUI() {
		if ( playerHud ) {
			playerHud.Update();
			playerHud.ResetHealthBarBottomFill();
		}
		ExitActionModeInstructionsLogic();
	}
	
	private void ExitActionModeInstructionsLogic() {
		if ( exitActionModeInstructions == null ) return;
		bool showInstructions = false;
		if ( ControlManager.instance.controlMode == ControlMode.ActionMode ) {
			if ( EntityManager.instance.player == null || EntityManager.instance.player.status.isAlive == false )
				showInstructions = true;
		}
		if ( showInstructions ) {
			// The text is rebuilt only while shown, so the key name follows the current binding of
			// ToggleControlMode whenever the prompt appears.
			exitActionModeInstructions.text = "<color=#ffe22a>(" + InputManager.GetKeyName( InputManager.instance.GetKeyCode( InputFunction.ToggleControlMode ) ) + ")</color> " + 
									   LanguageManager.GetLocalization( "EXIT_ACTION_MODE" );
		}
		exitActionModeInstructions.gameObject.SetActive( showInstructions );
	}
}
