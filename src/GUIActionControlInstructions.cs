/*
 * Builds a three-line control hint for Block, Dash and Attack Ground and writes it to a Text when
 * the component is enabled. Each line shows the bound key's localized name in parentheses, bold
 * and tinted with inputColor, followed by the localized function name.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIActionControlInstructions : MonoBehaviour
{
	public Text text;
    public Color inputColor;

	//Mono Behavior
	//----------------------

	private void UpdateDisplay() {
		//Null check
		if (text == null || InputManager.instance == null || LanguageManager.instance == null) {
			// If any reference is missing, the previous text stays as it is.
			return;
		}

		// Each entry is appended with a leading newline except the first, so the result has
		// exactly three lines.
		string displayString = string.Empty;

		//Block
		displayString += TextTools.Bold(TextTools.ApplyColor("("+LanguageManager.GetLocalization(InputManager.GetKeyName(InputManager.instance.GetKeyCode(InputFunction.Block)))+")", inputColor)) + " " + LanguageManager.GetLocalization(InputManager.GetFunctionName(InputFunction.Block));

		//Dash
		displayString += "\n" + TextTools.Bold(TextTools.ApplyColor("("+LanguageManager.GetLocalization(InputManager.GetKeyName(InputManager.instance.GetKeyCode(InputFunction.Dash)))+")", inputColor)) + " " + LanguageManager.GetLocalization(InputManager.GetFunctionName(InputFunction.Dash));

		//Attack Ground
		displayString += "\n" + TextTools.Bold(TextTools.ApplyColor("("+LanguageManager.GetLocalization(InputManager.GetKeyName(InputManager.instance.GetKeyCode(InputFunction.AttackGround)))+")", inputColor)) + " " + LanguageManager.GetLocalization(InputManager.GetFunctionName(InputFunction.AttackGround));

		//Set Text
		text.text = displayString;
	}

	//Mono
	//----------------

	private void OnEnable() {
		// The text is rebuilt only here, so a key change made while the component stays enabled
		// shows only after it is disabled and enabled again.
		UpdateDisplay();
	}
}
