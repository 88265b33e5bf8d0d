/*
 * Drives the game through GameScene objects to check start-up, menu navigation, logging when a
 * click handler throws, quitting and the handling of save files. Each test opens a scene in a
 * using block so it is disposed when the test ends. Tests that check persistence pass the first
 * scene's dataPath to a second scene, so it starts from the files the first one left. Input is
 * given to Run as text commands (click a handler, press a key, run frames), and logged text is
 * read back through output.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GameStartsToTheMainMenu()
    {
        using (new GameScene())
        {
            Assert.True(GameGUI.instance.mainMenuActive);
            Assert.True(MainMenuUI.instance.screenBase.gameObject.activeInHierarchy);
            Assert.False(MainMenuUI.instance.screenBase.buttonContinueGame.activeSelf);
            Assert.False(GameGUI.instance.inGameUI.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ASavedGameMakesContinueAvailable()
    {
        // Declared outside the first block so the path outlives the first scene and can seed the
        // second.
        string dataPath;
        using (var first = new GameScene())
        {
            dataPath = first.dataPath;
            // Saving inside the first scene is what should make Continue appear in the next scene.
            SaveLoad.SaveCurrentGame();
        }
        using (new GameScene(dataPath))
        {
            Assert.True(GameManager.instance.savedGameInProgress);
            Assert.True(MainMenuUI.instance.screenBase.buttonContinueGame.activeSelf);
        }
    }

    [Fact]
    public void MenuScreensOpenAndGoBack()
    {
        using (var game = new GameScene())
        {
            MainMenuUI menu = MainMenuUI.instance;
            game.Run("click MainMenuScreenBase.ClickOptions");
            Assert.True(menu.screenOptions.gameObject.activeSelf);
            Assert.False(menu.screenBase.gameObject.activeSelf);
            game.Run("press Escape");
            Assert.Equal(MainMenuState.Base, menu.menuState);
            Assert.True(menu.screenBase.gameObject.activeSelf);

            // Two commands in one Run call: Controls is opened and then closed by Back before the
            // check.
            game.Run("click MainMenuScreenBase.ClickControls", "click MainMenuUI.ClickBack");
            Assert.False(menu.screenControls.gameObject.activeSelf);
            game.Run("click MainMenuScreenBase.ClickNewGame");
            Assert.True(menu.screenNewGame.gameObject.activeSelf);
            game.Run("press Escape");
            Assert.True(menu.screenBase.gameObject.activeSelf);
        }
    }

    [Fact]
    public void AClickWhoseHandlerThrowsIsLoggedAndTheGameGoesOn()
    {
        using (var game = new GameScene())
        {
            // The settings file cannot be written, so going back from the options throws.
            Directory.CreateDirectory(SaveLoad.GetSettingsSavePath());
            // One frame runs after the two clicks, before the log is searched for the exception.
            game.Run("click MainMenuScreenBase.ClickOptions", "click MainMenuUI.ClickBack", "frames 1");
            Assert.Contains("Exception: System.UnauthorizedAccessException", game.output.ToString());
        }
    }

    [Fact]
    public void QuitKeepsSettingsAndPlayerDataAndEndsTheProgram()
    {
        string dataPath;
        using (var game = new GameScene())
        {
            dataPath = game.dataPath;
            // 0.25 is set so the second scene can show the value was read back from the settings
            // file.
            SoundManager.instance.volumeData.music = 0.25f;
            PlayerManager.instance.playerStats.mysteriousCaveDestroyed = true;
            game.Run("click MainMenuScreenBase.ClickExitGame");
            Assert.True(Application.quitRequested);
            Assert.True(File.Exists(SaveLoad.GetSettingsSavePath()));
            Assert.True(File.Exists(SaveLoad.GetPlayerSavePath()));
        }
        using (new GameScene(dataPath))
        {
            Assert.Equal(0.25f, SoundManager.instance.volumeData.music);
            Assert.True(PlayerManager.instance.playerStats.mysteriousCaveDestroyed);
        }
    }

    [Fact]
    public void DamagedSavesAreWrittenOver()
    {
        // The test makes the folder itself so the damaged files are in place before the scene
        // starts.
        string dataPath = Directory.CreateTempSubdirectory("game-test").FullName;
        Directory.CreateDirectory(dataPath + "/Saves");
        foreach (string file in new[] { "Settings.dat", "Player.dat", "Game.sav" })
            File.WriteAllText(dataPath + "/Saves/" + file, "damaged");
        using (var game = new GameScene(dataPath))
        {
            // Options, back, then a new game with 60 frames; the second scene checks that these
            // steps replaced every damaged file.
            game.Run("click MainMenuScreenBase.ClickOptions", "press Escape", "click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
            Assert.Contains("Could not load the settings save data", game.output.ToString());
        }
        using (var game = new GameScene(dataPath))
        {
            Assert.Contains("Settings Data loaded", game.output.ToString());
            Assert.Contains("Player Data loaded", game.output.ToString());
            // A non-null result shows Game.sav can now be read.
            Assert.NotNull(SaveLoad.GetGameDataFromFile("Game"));
        }
    }
}
