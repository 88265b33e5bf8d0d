/*
 * One row of the controls list. It shows a function's localized name and its bound key, and a
 * click opens the shared change-key panel for that function. The row does not refresh itself;
 * UpdateElement and UpdateName have to be called.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIKeyBindElement : MonoBehaviour
{
	public InputFunction inputFunction = InputFunction.None;
	public Text inputFunctionName;
	public Text inputKeyText;

    public MainMenuScreenControls controlScreen;

	public void UpdateElement()
	{
		if (inputKeyText)
		{
			KeyCode key = InputManager.instance.GetKeyCode(inputFunction);
			Color textColor = Color.white;

			// An unbound function (KeyCode.None) is drawn in red so missing bindings stand out.
			if (key == KeyCode.None)
			{
				textColor = Color.red;
			}

			inputKeyText.text = InputManager.GetKeyName(key);
			inputKeyText.color = textColor;
		}
	}

	public void UpdateName()
	{
		if (inputFunctionName)
		{
            inputFunctionName.text = LanguageManager.GetLocalization(InputManager.GetFunctionName(inputFunction));
		}
	}

	public void OnClick()
	{
		if (controlScreen && controlScreen.changeKeyPanel)
		{
			controlScreen.changeKeyPanel.ShowPanel(inputFunction);
		}
	}
}
