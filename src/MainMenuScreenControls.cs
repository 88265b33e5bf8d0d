/*
 * Each frame hands this screen to every listed key-bind element and asks it to update. It also
 * hides the change-key panel or the unbind message, and offers restoring default bindings behind a
 * confirmation box.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuScreenControls: MonoBehaviour
{
	public GUIChangeKeyBindingPanel changeKeyPanel;

	public GUIKeyUnbindMessage unbindMessage;

	public List<GUIKeyBindElement> keyBindElements = new List<GUIKeyBindElement>();

	//=============================================================
	// general functions

	public void Update()
	{
		UpdateElements();
	}

	//=============================================================
	// update logic

	public void UpdateElements()
	{
		foreach(GUIKeyBindElement element in keyBindElements)
		{
			if(element)
			{
				// The back-reference is set again every frame, so elements added to the list need
				// no other setup.
				element.controlScreen = this;
				element.UpdateElement();
			}
		}
	}

	public void UpdateElementNames()
	{
		foreach(GUIKeyBindElement element in keyBindElements)
		{
			if(element)
			{
				element.UpdateName();
			}
		}
	}

	//=============================================================
	// event functions

	public void HideChangeKeyPanel()
	{
		if(changeKeyPanel)
		{
			changeKeyPanel.HidePanel();
		}
	}

	public void HideUnbindMessage()
	{
		if(unbindMessage)
		{
			unbindMessage.Hide();
		}
	}

	public void ClickDefault()
	{
		// DefaultSettings is passed to the box as a callback rather than called here, while the
		// change-key panel is hidden right away.
		GUIConfirmationBox.OpenBox(InputManager.instance.DefaultSettings, null, LanguageManager.GetLocalization("CONFIRM_DEFAULT_CONTROLS"), null);

		HideChangeKeyPanel();
		SoundManager.PlayButtonClickSound();
	}
}
