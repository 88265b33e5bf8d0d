/*
 * A click flips the invasion manager's endless-mode flag, and every frame the indicator object is
 * shown only while that flag is set.
 */
using UnityEngine;

public class GUIEndlessModeToggle: MonoBehaviour 
{
	public GameObject toggleIndicator;
	
	//=============================================================
	// general functions

	public void Update()
	{
		UpdateDisplay();
	}

	//=============================================================
	// update logic

	private void UpdateDisplay()
	{
		if(toggleIndicator)
		{
			// Polling each frame keeps the indicator in sync even when the flag is changed
			// elsewhere.
			toggleIndicator.SetActive(InvasionManager.instance.endlessMode);
		}
	}

	//=============================================================
	// event functions

	public void ClickToggle()
	{
		InvasionManager.instance.endlessMode = !InvasionManager.instance.endlessMode;
		SoundManager.PlayButtonClickSound();
	}
}
