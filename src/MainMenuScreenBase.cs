/*
 * Main menu front screen. UpdatePanel chooses which buttons appear, based on whether a game is in
 * progress, battle tester mode and whether a saved game exists. Navigation handlers set
 * MainMenuUI's state and redraw its screens. Handlers for destructive actions hand a GameManager
 * method to a confirmation box instead of calling it directly. Every click handler except
 * ClickExitGame plays the click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScreenBase : MonoBehaviour
{
    public GameObject buttonNewGame;
    public GameObject buttonReturnToGame;
    public GameObject buttonContinueGame;
    public GameObject buttonSurrender;
    public GameObject buttonBattleTester;
    public GameObject buttonEndGame;
    public GameObject buttonExitGame;
	public GameObject buttonEndGameBattleTester;
	public GUIDebriefScreenStats gameStats;

    /// <summary>
    /// Nothing here calls this; it has to be called again whenever game or save state changes, or
    /// the buttons go stale.
    /// </summary>
    public void UpdatePanel()
    {
		// During a game, Return is always shown. A normal game adds End Game, Surrender and the
		// stats panel. Battle tester mode shows the battle tester end button instead. New Game,
		// Continue, Exit and Battle Tester stay hidden.
		if (GameManager.instance.gameInProgress)
		{
			if (buttonNewGame)
			{
				buttonNewGame.SetActive(false);
			}

			if (buttonReturnToGame)
			{
				buttonReturnToGame.SetActive(true);
			}

			if (buttonEndGame)
			{
                buttonEndGame.SetActive(!GameManager.instance.battleTesterMode);
			}

            if (buttonEndGameBattleTester)
            {
                buttonEndGameBattleTester.SetActive(GameManager.instance.battleTesterMode);
            }

			if (buttonExitGame)
			{
				buttonExitGame.SetActive(false);
			}

			if (buttonContinueGame)
			{
				buttonContinueGame.SetActive(false);
			}

			if (buttonSurrender)
			{
                buttonSurrender.SetActive(!GameManager.instance.battleTesterMode);
			}

			if (buttonBattleTester)
			{
				buttonBattleTester.SetActive(false);
			}

			if (gameStats)
			{
                gameStats.gameObject.SetActive(!GameManager.instance.battleTesterMode);
			}
		}
		else
		{
			// Outside a game, New Game, Exit and Battle Tester show. Continue shows only when a
			// saved game exists, and every in-game control is hidden.
			if (buttonNewGame)
			{
				buttonNewGame.SetActive(true);
			}

			if (buttonReturnToGame)
			{
				buttonReturnToGame.SetActive(false);
			}

			if (buttonEndGame)
			{
				buttonEndGame.SetActive(false);
			}

            if (buttonEndGameBattleTester)
            {
                buttonEndGameBattleTester.SetActive(false);
            }

			if (buttonExitGame)
			{
				buttonExitGame.SetActive(true);
			}

			if (buttonContinueGame)
			{
				buttonContinueGame.SetActive(GameManager.instance.savedGameInProgress);
			}

			if (buttonSurrender)
			{
				buttonSurrender.SetActive(false);
			}

			if (buttonBattleTester)
			{
				buttonBattleTester.SetActive(true);
			}

			if (gameStats)
			{
				gameStats.gameObject.SetActive(false);
			}
		}
    }

	public void ClickNewGame()
	{
		// The state is set before UpdateScreens so the redraw uses the new screen.
		MainMenuUI.instance.menuState = MainMenuState.NewGame;
		MainMenuUI.instance.UpdateScreens();

		SoundManager.PlayButtonClickSound();
	}

	public void ClickReturnToGame()
	{
		MainMenuUI.instance.ReturnToGame();

		SoundManager.PlayButtonClickSound();
	}

	public void ClickContinueGame()
	{
		// The saved game check is repeated here, so a stale button without a save only plays the
		// sound.
		if (GameManager.instance.savedGameInProgress)
		{
			SaveLoad.LoadCurrentGame();
		}

		SoundManager.PlayButtonClickSound();
	}

	public void ClickOptions()
	{
		MainMenuUI.instance.menuState = MainMenuState.Options;
		MainMenuUI.instance.UpdateScreens();

		SoundManager.PlayButtonClickSound();
	}

	public void ClickControls()
	{
		MainMenuUI.instance.menuState = MainMenuState.Controls;
		MainMenuUI.instance.UpdateScreens();

		SoundManager.PlayButtonClickSound();
	}

    public void ClickManual()
    {
        if (GUIManual.instance != null)
        {
            GUIManual.instance.OpenManual(TutorialBookSectionType.Introduction, true);
        }
            
        SoundManager.PlayButtonClickSound();
    }

	public void ClickSurrender()
	{
		// Without a game in progress the click does nothing except play the sound.
		if (GameManager.instance.gameInProgress)
		{
            GUIConfirmationBox.OpenBox(GameManager.instance.DoDefeat, null,
				LanguageManager.GetLocalization("CONFIRM_SURRENDER"), null);
		}

		SoundManager.PlayButtonClickSound();
	}

    public void ClickBattleTester()
    {
        GUIConfirmationBox.OpenBox(GameManager.instance.StartNewGameBattleTester, null,
            LanguageManager.GetLocalization("CONFIRM_START_BATTLETESTER"), null);

        SoundManager.PlayButtonClickSound();
    }

	public void ClickEndGame()
	{
        // A normal game passes EndGameSaveGame here, while battle tester mode passes EndGame.
        GUIConfirmationBox.OpenBox(GameManager.instance.EndGameSaveGame, null,
			LanguageManager.GetLocalization("CONFIRM_END_GAME"), null);
			
		SoundManager.PlayButtonClickSound();
	}

	public void ClickEndGameBattleTester()
	{
        GUIConfirmationBox.OpenBox(GameManager.instance.EndGame, null,
			LanguageManager.GetLocalization("CONFIRM_END_BATTLETESTER"), null);
			
		SoundManager.PlayButtonClickSound();
	}

	public void ClickExitGame()
	{
		// This quits at once, with no confirmation and no click sound.
		GameManager.instance.QuitApplication();
	}
}
