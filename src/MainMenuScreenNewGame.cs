/*
 * On open, turns endless mode off, sets difficulty to medium, resets the squad limit and refreshes
 * the difficulty buttons before showing itself. Starting a game asks for confirmation when a saved
 * game is in progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuScreenNewGame: MonoBehaviour
{
	public GUIMaxSquadsPanel maxSquadsPanel;
	public List<GUIDifficultyLevelButton> difficultyLevelButtons = new List<GUIDifficultyLevelButton>();

	private void Start()
	{
	}

	private void Update()
	{
		UpdateDisplay();
	}

	// update display
	public void UpdateDisplay()
	{
	}

	//=============================================================
	// event functions

	// event when opening the new game screen
	public void OpenScreen()
	{
		if(InvasionManager.instance)
		{
			InvasionManager.instance.endlessMode = false;
            InvasionManager.instance.difficulty = DifficultyLevel.Medium;
		}

		if(maxSquadsPanel)
		{
			maxSquadsPanel.Refresh();
		}

		foreach(GUIDifficultyLevelButton button in difficultyLevelButtons)
		{
			if(button)
			{
				// Updated by hand so the selection indicators are right before the screen becomes
				// active.
				button.Update();
			}
		}

		gameObject.SetActive(true);
	}

	public void ClickStartGame()
	{
		// confirmation box for overwriting currently saved game
		if(GameManager.instance.savedGameInProgress)
		{
			// StartNewGame is handed to the box as a callback; with no saved game it runs at once.
			GUIConfirmationBox.OpenBox(GameManager.instance.StartNewGame, null, LanguageManager.GetLocalization("CONFIRM_NEW_GAME"), null);
		}
		else
		{
			GameManager.instance.StartNewGame();
		}

		SoundManager.PlayButtonClickSound();
	}
}
