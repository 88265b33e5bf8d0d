/*
 * A rebinding panel that waits for a key press and assigns it to one input function. ShowPanel
 * stores the function, fills in its localized name and current key, and activates the panel. Unity
 * calls Update only while the panel is active, so key polling happens only then. The first allowed
 * key pressed is saved through InputManager. Functions left sharing that key are then gathered,
 * the panel hides, and the unbind message lists them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIChangeKeyBindingPanel : MonoBehaviour
{
	public InputFunction inputFunction = InputFunction.None;
	public Text inputFunctionName;
	public Text inputKeyText;

    public MainMenuScreenControls controlScreen;
	
	void Update()
	{
		ChangeKeyLogic();
	}

	public void UpdatePanel()
	{
		if (inputFunctionName)
		{
            inputFunctionName.text = LanguageManager.GetLocalization(InputManager.GetFunctionName(inputFunction));
		}

		if (inputKeyText)
		{
			inputKeyText.text = InputManager.instance.GetKeyCode(inputFunction).ToString();
		}
	}

	public void ShowPanel(InputFunction function)
	{
		inputFunction = function;
		UpdatePanel();

		gameObject.SetActive(true);
	}

	public void ChangeKeyLogic()
	{
		KeyCode pressedKey = CurrentPressedKey();

		if (pressedKey != KeyCode.None && !InputManager.IsRestrictedKey(pressedKey, inputFunction))
		{
			InputManager.instance.SetKey(inputFunction, pressedKey);
			List<InputFunction> unbindedList = InputManager.instance.CheckIdenticalKey(inputFunction, true);

			// Hiding has to come after SetKey and CheckIdenticalKey, because HidePanel resets
			// inputFunction to None.
			HidePanel();

			if (controlScreen && controlScreen.unbindMessage)
			{
				controlScreen.unbindMessage.Show(unbindedList);
			}
		}	
	}

	KeyCode CurrentPressedKey()
	{
		KeyCode result = KeyCode.None;

		// This returns the first key in KeyCode enum order that went down this frame, so if
		// several keys go down together, enum order picks the winner.
		foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
		{
			if (Input.GetKeyDown(key))
            {
                return key;
            }
		}

		return result;
	}

	public void HidePanel()
	{
		inputFunction = InputFunction.None;
		gameObject.SetActive(false);
	}
}
