/*
 * Runs the game's lifecycle from a single persistent manager: startup loads settings and player
 * data, StartNewGame and StartNewGameBattleTester tear down any previous game through ClearGame
 * and then run a coroutine that rebuilds map, camera, units and invasion before setting
 * gameInProgress, and EndGame returns to the main menu. Each frame, Update derives defeat, the
 * paused state, elapsed time and the permanent-bodies flag from shared booleans such as
 * gameInProgress, isLoading, gameEnded, victoryInProgress and battleTesterMode. CurrentGameStats
 * holds per-game counters that ClearGame zeroes. Other managers are reached through their static
 * instance fields without null checks, so most of them must exist before these methods run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Per-game statistics, zeroed by Reset at the end of every ClearGame.
/// </summary>
[System.Serializable]
public class CurrentGameStats
{
    public int kills;
    public int losses;
    public int buildingsLost;
    public float gameDuration;

	public int lordDeaths;

    public bool heroRecruited;
    public bool towerBuilt;
    public bool itemsEquipped;


    public void Reset()
    {
        kills = 0;
        losses = 0;
        buildingsLost = 0;
        gameDuration = 0;

		lordDeaths = 0;

        heroRecruited = false;
        towerBuilt = false;
        itemsEquipped = false;
    }

    /// <summary>
    /// Sets itemsEquipped once the lord's inventory holds at least one item. It never sets the flag
    /// back to false, so a true value lasts until Reset. The check is skipped when no PlayerManager
    /// exists.
    /// </summary>
    public void CheckStats()
    {
        if (PlayerManager.instance)
        {
            if(PlayerManager.instance.lordInventory.GetAllItems().Count > 0)
            {
                itemsEquipped = true;
            }          
        }
    }
}

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first GameManager to wake; any later copy destroys its own GameObject.
    /// </summary>
    public static GameManager instance;

    public CurrentGameStats gameStats;

    //-

    public bool isLoading = false;
    public bool gameInProgress = false;
    public bool gameEnded = false;
    public bool gameStopped = false;
    /// <summary>
    /// True while the victory coroutine waits, which stops GameDurationLogic from counting that
    /// time.
    /// </summary>
    public bool victoryInProgress = false;
    public bool battleTesterMode = false;
    public static bool battleTesterPermanentBodies = false;

    /// <summary>
    /// Recomputed every frame by UpdatePermanentBodies, so assigning it directly lasts only until
    /// the next Update.
    /// </summary>
    public static bool permanantBodies = false;

    public bool testMode = false;

    public bool enableCheats = false;

    public bool loadSavedData = false; // debug

    public bool savedGameInProgress = false;

    /// <summary>
    /// True only when the static battle-tester option is on and the running session is in battle
    /// tester mode; ClearGame sets battleTesterMode to false, so a normal game always turns it off.
    /// </summary>
    private void UpdatePermanentBodies()
    {
        if(battleTesterPermanentBodies && instance.battleTesterMode)
        {
            permanantBodies = true;

        }
        else
        {
            permanantBodies = false;
        }
    }

    //-

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Keeps this object alive through LoadCleanScene, which replaces the scene in Single
            // mode.
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        //-

        Application.targetFrameRate = 60;

    }

    void Start()
    {
        //-

        InitApplication();
        // With testMode, wave 1 is generated straight away instead of going through the menu.
        // GameDefeatLogic never ends a test-mode game.
        gameInProgress = false;

        //-

        if (testMode)
        {
            gameInProgress = true;

            InvasionManager.instance.currentWave = 1;
            InvasionManager.instance.GenerateInvasionForce();
        }
    }

    void Update()
    {
        // Defeat runs first so that a gameEnded set this frame is already seen by the stopped and
        // duration checks in the same frame.
        GameDefeatLogic();

        GameStoppedLogic();

        GameDurationLogic();

        UpdatePermanentBodies();
    }

    public void InitApplication()
    {
        if (loadSavedData == true)
        {
            // If the settings fail to load, the options, input and sound managers each fall back
            // to their defaults.
            bool result = SaveLoad.instance.LoadSettingsData();

            if (result == false)
            {
                // the settings didn't load successfully
                // it could be that the .json didn't exist, or something was wrong with it so it couldn't be read

                OptionsManager.instance.DefaultSettings();
                InputManager.instance.DefaultSettings();
                SoundManager.instance.DefaultVolumeSettings();
            }

			if (testMode == false)
			{
				// In test mode, player data is not loaded even when saved data is enabled.
				SaveLoad.instance.LoadPlayerData();
			}
        }

        // Refreshed whether or not saved data was loaded, so the menu knows if a game can be
        // resumed.
        savedGameInProgress = SaveLoad.SavedGameInProgress();
    }

    //-

    public void StartNewGame()
    {
        // Blocks a second start while a game is running or still being built.
        if (gameInProgress || isLoading == true)
        {
            return;
        }

        // Equipped skills go back into the inventory and player data is saved before the old game
        // is cleared.
        PlayerManager.instance.AddEquippedSkillsToInventory();
        SaveLoad.instance.SavePlayerData();

        ClearGame();
        StartCoroutine(_StartNewGame());

    }

    IEnumerator _StartNewGame()
    {
        // Set first so that repeated start calls are rejected and GameStoppedLogic reports the
        // game as stopped while it is being built.
        isLoading = true;
        gameInProgress = false;

        if (GameGUI.instance.loadingScreen)
        {
            GameGUI.instance.loadingScreen.ShowScreen();
            // Keeps the loading screen up until the second wait has finished.
            GameGUI.instance.loadingScreen.pauseFade = true;
        }

        GameGUI.instance.mainMenuActive = false;
        MainMenuUI.instance.GoToBaseScreen();
        GameGUI.instance.MainMenuLogic();

        ClearGame();

        // SceneManager.LoadScene finishes on a later frame, so this wait lets the clean scene
        // replace the old one before the map is generated.
        yield return new WaitForSeconds(0.1f);


        if (GameGUI.instance.inGameUI)
        {
            GameGUI.instance.inGameUI.ResetUI();
        }       

        WorldMapManager.instance.mapGenerator.GenerateMap();
        EnvironmentManager.instance.SpawnBirdsFillInland();

        ControlManager.instance.controlMode = ControlMode.TacticalMode;

        //-

        ControlManager.instance.EnterTacticalControlMode();
        
        //-

        InvasionManager.instance.Reset();
        InvasionManager.instance.GenerateInvasionForce();
        
        //-

        InvasionManager.instance.PickRandomBoss();

        //-

        if (InvasionManager.instance.difficultyIndicator)
        {
            InvasionManager.instance.difficultyIndicator.UpdateDisplay();
        }

        // The keep exists only after PlaceStartBuilding, which is why the camera focus below
        // checks it for null.
        WorldMapManager.instance.mapGenerator.PlaceStartBuilding();
        TownManager.instance.SpawnLordSquad();
        TownManager.instance.SpawnStartSquad();        
        
        //-
        
        CameraControl.instance.ResetTacticalCamera(true);

        // Start and Update are called by hand so that the tactical camera jumps to its target at
        // once instead of on its next frame.
        CameraControl.instance.orbitCamTactical.Start();
        if (TownManager.instance.keep != null)
        {
            CameraTacticalTarget.instance.FocusTo(TownManager.instance.keep.centerPosition);
        }
        CameraControl.instance.orbitCamTactical.Update();
        
        //-
        yield return new WaitForSeconds(0.5f);

        PlayerManager.instance.ApplyGameStartLordItemBonuses();



        if (GameGUI.instance.loadingScreen)
        {
            GameGUI.instance.loadingScreen.pauseFade = false;
        }

        InvasionManager.instance.ShowStageMessage(false);

        gameStats.CheckStats();

        isLoading = false;
        // gameInProgress is set only here, once the keep has been placed; GameDefeatLogic treats a
        // missing keep as a defeat only while a game is in progress.
        gameInProgress = true;

        // The new game is saved once it is playable.
        SaveLoad.SaveCurrentGame();

		SteamManager.InitGameValues();
    }


    /// <summary>
    /// Same entry guard as StartNewGame, but player data is not saved first.
    /// </summary>
    public void StartNewGameBattleTester()
    {
        if (gameInProgress || isLoading == true)
        {
            return;
        }

        ClearGame();
        StartCoroutine(_StartNewGameBattleTester());

    }

    IEnumerator _StartNewGameBattleTester()
    {
        isLoading = true;
        gameInProgress = false;

        if (GameGUI.instance.loadingScreen)
        {
            GameGUI.instance.loadingScreen.ShowScreen();
            GameGUI.instance.loadingScreen.pauseFade = true;
        }

        GameGUI.instance.mainMenuActive = false;
        MainMenuUI.instance.GoToBaseScreen();
        GameGUI.instance.MainMenuLogic();
        ClearGame();

        // Set after ClearGame, because ClearGame resets battleTesterMode to false.
        battleTesterMode = true;
        InvasionManager.instance.difficulty = DifficultyLevel.Hard;


        yield return new WaitForSeconds(0.1f);


        if (GameGUI.instance.inGameUI)
        {
            GameGUI.instance.inGameUI.ResetUI();
        }

        WorldMapManager.instance.mapGenerator.GenerateMapBattleTester();
        EnvironmentManager.instance.SpawnBirdsFillInland();

        ControlManager.instance.controlMode = ControlMode.TacticalMode;

        //-

        ControlManager.instance.EnterTacticalControlMode();

        //-     
      
        if (InvasionManager.instance.difficultyIndicator)
        {
            InvasionManager.instance.difficultyIndicator.UpdateDisplay();
        }

        PlayerManager.instance.ClearLordInventoryToList();

        //-

        CameraControl.instance.ResetTacticalCamera(true);

        CameraControl.instance.orbitCamTactical.Start();
        // No keep is placed in this mode, so the camera is focused on the world origin.
        CameraTacticalTarget.instance.FocusTo(Vector3.zero);
        CameraControl.instance.orbitCamTactical.Update();

        GUIBattleTesterUnitOptionsPanel.ResetScroll();
        GUIBattleTesterUnitOptionsPanel.CheckMysteriousCaveSquads();

        //-
        yield return new WaitForSeconds(0.5f);

        if (GameGUI.instance.loadingScreen)
        {
            GameGUI.instance.loadingScreen.pauseFade = false;
        }

        isLoading = false;
        gameInProgress = true;
    }

    //-

    public void EndGame()
    {
        // Clears the game, reinitialises the lord inventory and saves player data, then recomputes
        // savedGameInProgress, because the save calls made before this may have changed it.
        GameGUI.instance.mainMenuActive = true;
        ClearGame();
        gameInProgress = false;
        gameEnded = false;

        PlayerManager.instance.lordInventory.Init();
        SaveLoad.instance.SavePlayerData();

        savedGameInProgress = SaveLoad.SavedGameInProgress();

        GameGUI.instance.mainMenuActive = true;
        GameGUI.instance.mainMenuUI.Refresh();
        GameGUI.instance.MainMenuLogic();
    }

    /// <summary>
    /// Saves the current game before the teardown, so it can be resumed later.
    /// </summary>
    public void EndGameSaveGame()
    {
        SaveLoad.SaveCurrentGame();
        EndGame();
    }

    /// <summary>
    /// Deletes the current save before the teardown, so the game cannot be resumed.
    /// </summary>
    public void EndGameDeleteSave()
    {
        SaveLoad.DeleteCurrentGame();
        EndGame();
    }

    //-

    void GameStoppedLogic()
    {
        // Any one of these conditions pauses tactical and battle play: no game, the main menu
        // open, loading, an open confirmation box, an ended game or the debrief screen.
        if (gameInProgress == false || GameGUI.instance.mainMenuActive || isLoading == true || GUIConfirmationBox.isOpen
            || gameEnded == true || GUIDebriefScreen.isActive == true)
        {
            // tactical/battle mode paused
            gameStopped = true;
        }
        else
        {
            gameStopped = false;
        }
    }

    /// <summary>
    /// Resets the end and victory flags and battleTesterMode, reloads the clean scene and resets
    /// every manager and UI. It does not change gameInProgress or isLoading; callers set those.
    /// </summary>
    public void ClearGame()
    {
        gameEnded = false;
        victoryInProgress = false;
        battleTesterMode = false;

        LoadCleanScene();

        EnvironmentManager.instance.Reset();
        WorldMapManager.instance.ClearMap();
        TownManager.instance.Reset();

        InvasionManager.instance.Reset();

        EntityManager.instance.ClearEntities();

        GameGUI.instance.ClearUI();

        TimeManager.instance.Reset();

        GUIDebriefScreen.instance.Hide();
        GUIInGameRewardsPanel.instance.ClosePanel();
        MainMenuScene.instance.ResetScene();

        // The firework spawner may not exist, so it is checked for null.
        if (FireworkSpawner.instance != null)
        {
            FireworkSpawner.instance.Stop();
        }

        gameStats.Reset();
    }

    public void LoadCleanScene()
    {
        SceneManager.LoadScene("CleanScene", LoadSceneMode.Single);
    }

    //-

    void GameDefeatLogic()
    {
        // Test mode and battle tester mode never end in defeat.
        if (testMode == true || battleTesterMode == true)
        {
            return;
        }

        if (gameInProgress == true)
        {
            if (TownManager.instance.keep == null || TownManager.instance.keep.status.isDestroyed == true)
            {
                // gameEnded latches, so DoDefeat runs only once per lost game. The flag clears
                // again once gameInProgress is false.
                if (gameEnded == false)
                {
                    DoDefeat();
                }

                gameEnded = true;
            }
        }
        else
        {
            gameEnded = false;
        }
    }

    IEnumerator _DoVictory()
    {
        victoryInProgress = true;

        InvasionManager.instance.invasionForce.Clear();

        MusicSoundManager.instance.PlayRandomTrackOfType(MusicTrackType.Victory);

        // Waits 13.8 seconds after the victory music starts, then shows the debrief as a win.
        yield return new WaitForSeconds(13.8f);

        GUIDebriefScreen.instance.ShowScreen(false);

        victoryInProgress = false;

		SteamManager.CheckVictoryAchievements();
    }

    public void DoVictory()
    {
        StartCoroutine(_DoVictory());
    }

    public void DoDefeat()
    {
        MusicSoundManager.instance.PlayRandomTrackOfType(MusicTrackType.Defeat);

        // Shows the debrief as a defeat and deletes the current save, so a lost game cannot be
        // reloaded.
        GUIDebriefScreen.instance.ShowScreen(true);

		if (GameGUI.instance.mainMenuActive)
		{
			GameGUI.instance.mainMenuActive = false;
		}

        SaveLoad.DeleteCurrentGame();
    }

    //-

    void GameDurationLogic()
    {
        // Time.deltaTime is scaled by Time.timeScale, so the recorded duration is scaled game time
        // rather than wall-clock time.
        bool keepTime = true;

        if (gameInProgress == false || victoryInProgress == true || gameEnded == true)
        {
            keepTime = false;
        }

        if (keepTime == true)
        {
            gameStats.gameDuration += Time.deltaTime;
        }

    }

	/// <summary>
	/// Saves settings and player data before the Steam shutdown and Application.Quit.
	/// </summary>
	public void QuitApplication()
	{
		SaveLoad.instance.SaveSettingsData();
		SaveLoad.instance.SavePlayerData();
		SteamManager.ShutDown();
		Application.Quit();
	}
}
