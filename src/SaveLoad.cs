/*
 * Persists three kinds of data under a "Saves" folder in Unity's persistent data path: settings
 * and player data as fixed .dat files, and game sessions as named .sav files, all written and read
 * with BinaryFormatter. Saving gathers state from the singleton managers into serializable
 * container classes. Loading deserializes through SaveDataBinder and pushes each part back into
 * those managers. Game loading runs as a coroutine on the shared instance, so the static
 * LoadGameFromFile depends on Awake having set instance first. The coroutine clears the current
 * game, then rebuilds map, buildings, squads, commands, camps, town, invasion and inventory in
 * that order before restoring the view and the lord's cooldowns.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using System;
using System.Linq;

public class SaveLoad : MonoBehaviour 
{
	//Instance
	public static SaveLoad instance;

    //constants
    const string settingsSaveName = "Settings";
    /// <summary>
    /// Base file names: the settings and player names get a .dat extension from their path helpers,
    /// and the game name gets .sav through GameSaveFilePath.
    /// </summary>
    const string playerDataSaveName = "Player";
    const string gameDataSaveName = "Game";

    /// <summary>
    /// The first SaveLoad to wake becomes the shared instance; any later one leaves instance
    /// unchanged.
    /// </summary>
    void Awake()
    {
        //instance
        if (instance == null)
            instance = this;
    }

    void Update()
    {

    }

    /*Settings and Player Data*/
    #region Settings and Player Data

    /*
     * SAVING
     */

    //Settings--------------------------------
	public void SaveSettingsData()
	{
        BinaryFormatter formatter = new BinaryFormatter();
        // File.Create does not create missing directories, so the Saves folder is made on first
        // save.
        if (!Directory.Exists(GameSaveFolderPath))
        {
            Directory.CreateDirectory(GameSaveFolderPath);
        }

        // File.Create truncates an existing file, so each save fully replaces the previous
        // settings file.
        FileStream stream = File.Create(GetSettingsSavePath());

        SaveDataSettings data = new SaveDataSettings();

        //Set input data
        data.inputSettings = InputManager.instance.settings.Clone();
       
        //Set Options data
        data.optionsData = OptionsManager.instance.GetSaveData();

        //Set Sounds data
		data.soundVolumeData = SoundManager.instance.volumeData;

        formatter.Serialize(stream, data);
        stream.Close();

        Debug.Log("Data saved");
    }

    /*
     * LOADING 
     */
    public bool LoadSettingsData()
    {
        // With no settings file, returns false without touching any manager, so they keep their
        // current values.
        if (!File.Exists(GetSettingsSavePath()))
            return false;
        else
        {
            try
            {
                SaveDataSettings data = null;

                BinaryFormatter formatter = new BinaryFormatter();
                // Type lookup during Deserialize goes through SaveDataBinder instead of the
                // formatter's default resolution.
                formatter.Binder = new SaveDataBinder();
                using (FileStream stream = File.Open(GetSettingsSavePath(), FileMode.Open))
                {
                    // If the file's root object is not a SaveDataSettings, the cast throws and the
                    // catch below turns it into a false return.
                    data = (SaveDataSettings)formatter.Deserialize(stream);
                }

                //Set Options data
                OptionsManager.instance.LoadData(data.optionsData);

                //input
                InputManager.instance.settings = data.inputSettings.Clone();

                //Sounds
                SoundManager.instance.volumeData = data.soundVolumeData;
                // Volumes are only assigned above; UpdateVolumes is what applies them.
                SoundManager.instance.UpdateVolumes();

                Debug.Log("Settings Data loaded");
            }
            catch
            {
                // Any exception while reading or applying returns false, but managers updated
                // before the failure keep their new values; for example, options stay loaded if
                // the input step throws.
                Debug.Log("Could not load the settings save data");
                return false;
            }

            return true;
        }
    }

    public static string GetSettingsSavePath()
    {
        // For example, this yields persistentDataPath + "/Saves/Settings.dat".
        return GameSaveFolderPath + "/" + settingsSaveName + ".dat";
    }

    //Player--------------------------------
    public void SavePlayerData()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        if (!Directory.Exists(GameSaveFolderPath))
        {
            Directory.CreateDirectory(GameSaveFolderPath);
        }

        // Same create-and-truncate pattern as the settings save, targeting Player.dat.
        FileStream stream = File.Create(GetPlayerSavePath());

        SaveDataPlayer data = new SaveDataPlayer();

        data.playerManagerData = PlayerManager.instance.GetSaveData();

        formatter.Serialize(stream, data);
        stream.Close();

        Debug.Log("Player Data saved");
    }

    /// <summary>
    /// Mirrors LoadSettingsData: false for a missing file or any read or apply failure, true once
    /// PlayerManager has taken the data.
    /// </summary>
    public bool LoadPlayerData()
    {
        if (!File.Exists(GetPlayerSavePath()))
            return false;
        else
        {
            try
            {
                SaveDataPlayer data = null;

                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SaveDataBinder();
                using (FileStream stream = File.Open(GetPlayerSavePath(), FileMode.Open))
                {
                    data = (SaveDataPlayer)formatter.Deserialize(stream);
                }

                PlayerManager.instance.LoadData(data.playerManagerData);

                Debug.Log("Player Data loaded");
            }
            catch
            {
                Debug.Log("Could not load the player data");
                return false;
            }

            return true;
        }
    }

    public static string GetPlayerSavePath()
    {
        // For example, this yields persistentDataPath + "/Saves/Player.dat".
        return GameSaveFolderPath + "/" + playerDataSaveName + ".dat";
    }

    #endregion

    #region Game Data

    /// <summary>
    /// Save the current game without specifying the file name.
    /// </summary>
    public static void SaveCurrentGame()
    {
        // The unnamed current game is the "Game" slot, stored as Saves/Game.sav.
        SaveGame(gameDataSaveName);
    }

    /// <summary>
    /// Load the current game without specifying the file name.
    /// </summary>
    public static void LoadCurrentGame()
    {
        LoadGameFromFile(gameDataSaveName);
    }

    /// <summary>
    /// Check if a current game can be loaded
    /// </summary>
    public static bool SavedGameInProgress()
    {
        // Deserializes the whole file just to test it, so a file that exists but cannot be read
        // counts as no game in progress.
        if (GetGameDataFromFile(gameDataSaveName) != null)
            return true;

        return false;
    }

    /// <summary>
    /// Delete the current saved game
    /// </summary>
    public static void DeleteCurrentGame()
    {
        DeleteSaveFile(gameDataSaveName);
    }

    //Saving
    public static void SaveGame(string fileName)
    {
        // An empty name returns without creating any file.
        if (fileName == string.Empty)
            return;

        BinaryFormatter formatter = new BinaryFormatter();

        if (!Directory.Exists(GameSaveFolderPath))
        {
            Directory.CreateDirectory(GameSaveFolderPath);
        }

        FileStream stream = File.Create(GameSaveFilePath(fileName));

        // GetGameData also rewrites EntityManager's lists as a side effect, removing duplicates
        // and, for buildings, nulls.
        SaveDataGame data = GetGameData();

        formatter.Serialize(stream, data);
        stream.Close();

        Debug.Log("Game Saved");
    }

    //The game data is get
    public static SaveDataGame GetGameData()
    {
        SaveDataGame data = new SaveDataGame();
        data.gameStats = GameManager.instance.gameStats;

        //map
        data.mapData = MapSaveData.GetData();

        //buildings
		EntityManager.instance.allBuildings.RemoveAll(obj => obj == null);
        // Distinct drops repeated references, so a building listed twice is saved once; the
        // deduplicated list replaces the manager's own list.
        EntityManager.instance.allBuildings = EntityManager.instance.allBuildings.Distinct().ToList();
        foreach (Building building in EntityManager.instance.allBuildings)
		{
		    if (building == null)
                continue;

		    // Only buildings that are placed and not destroyed are written; others remain in the
		    // manager's list but are left out of the save.
		    if (!building.status.placed)
                continue;

		    if (building.status.isDestroyed)
		        continue;

			BuildingSaveData saveData = BuildingSaveData.GetData(building);
			data.buildingDataList.Add (saveData);
		}

		//squads
		EntityManager.instance.allSquads = EntityManager.instance.allSquads.Distinct().ToList();
		// Nulls are not removed from the squad list beforehand, so they are skipped here instead.
		foreach (Squad squad in EntityManager.instance.allSquads)
		{
			if (squad == null)
                continue;

			SquadSaveData sData = SquadSaveData.GetData(squad);
			data.squadDataList.Add(sData);
		}


		//neutral camps
		EntityManager.instance.allNeutralCamps = EntityManager.instance.allNeutralCamps.Distinct().ToList();
		foreach (NeutralCamp camp in EntityManager.instance.allNeutralCamps)
		{
			if (camp == null)
                continue;

			// Camps follow the same pattern as squads: deduplicate, skip nulls, then add one
			// record per camp.
			NeutralCampSaveData neutralData = NeutralCampSaveData.GetData(camp);
			data.neutralCampDataList.Add(neutralData);
		}

		//town
		data.townData = TownSaveData.GetData();

		//invasion
		data.invasionData = InvasionSaveData.GetData();

        //lord inventory
        data.lordInventoryData = PlayerManager.instance.lordInventory.SaveData();

		return data;
    }

    //Load a game directly from savedata
    public void LoadGame(SaveDataGame data)
    {
        // Starting a coroutine needs a MonoBehaviour, which is why this is an instance method and
        // the static loader calls it through instance.
        if (data == null)
            return;

        StartCoroutine(_LoadGame(data));
    }

    //coroutine
    IEnumerator _LoadGame(SaveDataGame data)
    {
        if (data == null)
            yield break;
        
        // Both flags stay in this state for the whole load and are flipped back only at the end of
        // the coroutine.
        GameManager.instance.isLoading = true;
        GameManager.instance.gameInProgress = false;

        if (GameGUI.instance.loadingScreen)
        {
            GameGUI.instance.loadingScreen.ShowScreen();
            // pauseFade holds the loading screen visible until it is cleared near the end of the
            // load.
            GameGUI.instance.loadingScreen.pauseFade = true;
        }

        GameGUI.instance.mainMenuActive = false;
        GameGUI.instance.MainMenuLogic();

        if (GameGUI.instance.inGameUI)
            GameGUI.instance.inGameUI.ResetUI();

        //clear current
        GameManager.instance.ClearGame();

        // Pauses 0.1 seconds of scaled time between ClearGame and the rebuild, so rebuilding
        // starts in a later frame.
        yield return new WaitForSeconds(0.1f);

        //GAME STATS
        GameManager.instance.gameStats = data.gameStats;

        //MAP
        if (data.mapData != null)
            data.mapData.LoadMap();

        //Produce Buildings first
        foreach (BuildingSaveData bData in data.buildingDataList)
        {
            if (bData == null)
                continue;

            // Buildings are created first because the housing update and the squad loading below
            // come after them.
            bData.LoadBuilding();
        }

        // Once every building exists, each housing building recalculates through UpdateHousing.
        foreach (Building building in EntityManager.instance.GetBuildingsOfType(BuildingType.Housing))
        {
            if (building == null)
                continue;

            BuildingHousing buildingHousing = building.GetComponent<BuildingHousing>();

            if (buildingHousing)
            {
                buildingHousing.UpdateHousing();
            }
        }

        //Load squads after the buildings have loaded
        CharacterSaveData lordData = null;

        //squads
        foreach (SquadSaveData sData in data.squadDataList)
        {
            if (sData == null)
                continue;

            sData.LoadSquad();


            // The first troop of a lord squad is kept so its cooldowns can be reapplied after the
            // later delay; if several squads are flagged, the last one wins.
            if (sData.lordSquad)
            {
                if (sData.troops.Count > 0)
                    lordData = sData.troops[0];
            }
        }

        //load commands
        foreach (SquadSaveData sData in data.squadDataList)
        {
            // Commands are loaded in a second pass, only after every squad in the list has already
            // been loaded.
            if (sData == null || sData.commandData == null)
                continue;

            sData.LoadCommandData();
        }

        //neutral camps
        foreach (NeutralCampSaveData campData in data.neutralCampDataList)
        {
            if (campData == null)
                continue;

            campData.LoadCamp();
        }

        //town
        TownManager.instance.UpdateNeutralZoneTiles();

        if (data.townData != null)
            data.townData.LoadData();

        // Both update timers restart at zero after their data is restored.
        TownManager.instance.townUpdateTimer = 0;

        //invasion
        if (data.invasionData != null)
            data.invasionData.LoadData();

        InvasionManager.instance.invasionUpdateTimer = 0;

        if (InvasionManager.instance.difficultyIndicator)
            InvasionManager.instance.difficultyIndicator.UpdateDisplay();

        // The environment is set instantly to match the attack state, and birds are spawned only
        // when no attack is in progress.
        EnvironmentManager.instance.InstantSet(InvasionManager.instance.attackInProgress);

        if (!InvasionManager.instance.attackInProgress)
        {
            EnvironmentManager.instance.SpawnBirdsFillInland();
        }

        //Lord Inventory
        if (data.lordInventoryData != null)
        {
            // The inventory is replaced only when the save holds one; otherwise PlayerManager's
            // current inventory is left as is.
            PlayerManager.instance.lordInventory = data.lordInventoryData.LoadInventory();
        }

        //minimap
        Minimap.instance.UpdateBaseMap();
        Minimap.instance.UpdateEntityMap();
        Minimap.instance.UpdateResourceMap();

        //View prepares
        ControlManager.instance.controlMode = ControlMode.TacticalMode;
        // The mode field is set before entering the mode, then the tactical camera is reset.
        ControlManager.instance.EnterTacticalControlMode();
        CameraControl.instance.ResetTacticalCamera(true);
        // Start and Update are called directly so the orbit camera takes its position right away
        // instead of waiting for Unity to call them.
        CameraControl.instance.orbitCamTactical.Start();
        CameraControl.instance.orbitCamTactical.Update();

        MainMenuUI.instance.GoToBaseScreen();

        //STATS
        GameManager.instance.gameStats.CheckStats();

        // Lord cooldowns are applied after a further 0.5 seconds, using the lord found on
        // TownManager.lordSquad together with the saved troop record.
        yield return new WaitForSeconds(0.5f);

        //Adjust lord cooldown
        if (lordData != null)
        {
            Debug.Log("Load lord");

            if (TownManager.instance.lordSquad != null)
            {
                Character lordCharacter = TownManager.instance.lordSquad.leader;

                if (lordCharacter)
                {
                    //ability cooldown
                    if (lordCharacter.equipment.ability != null)
                    {
                        lordCharacter.equipment.ability.cooldown = lordData.cooldownAbility;
                    }

                    //Special attack
                    if (lordCharacter.playerControl != null)
                    {
                        // Both special-attack cooldowns are written whenever playerControl exists;
                        // only the ability cooldown checks its own object for null.
                        lordCharacter.playerControl.specialAttack1.cooldown = lordData.cooldownSkill1;
                        lordCharacter.playerControl.specialAttack2.cooldown = lordData.cooldownSkill2;
                    }
                }
            }
        }

        if (GameGUI.instance.loadingScreen)
        {
            // Releasing pauseFade lets the loading screen fade out now that the scene is rebuilt.
            GameGUI.instance.loadingScreen.pauseFade = false;
        }


        GameManager.instance.isLoading = false;
        GameManager.instance.gameInProgress = true;

        //Update achievements
        SteamManager.InitGameValues();

        Debug.Log("End Load");
    }

    //Loading
    public static void LoadGameFromFile(string fileName)
	{
		// A missing file does nothing, and any exception raised before the coroutine is started is
		// swallowed, so the caller gets no signal that loading failed.
		if(File.Exists(GameSaveFilePath(fileName))
		)
		{
			try
			{
				SaveDataGame data = null;

				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new SaveDataBinder();
				using (FileStream stream = File.Open(GameSaveFilePath(fileName), FileMode.Open))
				{
					data = (SaveDataGame)formatter.Deserialize(stream);
				}

				//finish load
				instance.LoadGame(data);
			}
			catch
			{}
        }
	}

    /// <summary>
    /// Returns null for an empty name, a missing file or a failed read, which is the test
    /// SavedGameInProgress relies on.
    /// </summary>
    public static SaveDataGame GetGameDataFromFile(string fileName)
    {
        if (fileName == string.Empty)
            return null;

        string filePath = GameSaveFilePath(fileName);

        if (!File.Exists(filePath))
            return null;

        SaveDataGame data = null;

        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            using (FileStream stream = File.Open(filePath, FileMode.Open))
            {
                data = (SaveDataGame)formatter.Deserialize(stream);
            }
        }
        catch
        {
            Debug.Log("Failed to get game data - " + fileName);
            return null;
        }

        return data;
    }

    //Paths
    /// <summary>
    /// Get the default save path from the file name
    /// </summary>
    public static string GameSaveFilePath(string fileName)
    {
        // For example, "Slot1" maps to persistentDataPath + "/Saves/Slot1.sav".
        return GameSaveFolderPath + "/" + fileName + ".sav";
    }

    public static string GameSaveFolderPath
    {
        // Computed on every access rather than cached.
        get { return Application.persistentDataPath + "/Saves"; }
    }

    //DELETING--------------------------------
    public static void DeleteSaveFile(string fileName)
    {
        if (fileName == string.Empty)
            return;

        string filePath = GameSaveFilePath(fileName);

        if (File.Exists(filePath))
        {
            // Deletion runs only when the file exists, so deleting a slot that was never saved
            // does nothing.
            File.Delete(filePath);
        }
    }

    #endregion
}

//SAVEDATA----------------------
[System.Serializable]
public class SaveDataSettings
{
    /// <summary>
    /// Filled by SaveSettingsData and read back field by field in LoadSettingsData.
    /// </summary>
    public InputSettings inputSettings;
	public SoundVolumeData soundVolumeData;
    public OptionsData optionsData;
}

[System.Serializable]
public class SaveDataPlayer
{
    public PlayerManagerData playerManagerData;
}

[System.Serializable]
public class SaveDataGame
{
	/// <summary>
	/// Restored into GameManager first during loading, and its CheckStats runs once the view is set
	/// up.
	/// </summary>
	public CurrentGameStats gameStats;

    public MapSaveData mapData;
    public TownSaveData townData;
    public InvasionSaveData invasionData;
    public LordInventoryData lordInventoryData;

    /// <summary>
    /// The lists start empty so GetGameData can add to them directly.
    /// </summary>
    public List<BuildingSaveData> buildingDataList = new List<BuildingSaveData>();
    public List<SquadSaveData> squadDataList = new List<SquadSaveData>();
    public List<NeutralCampSaveData> neutralCampDataList  = new List<NeutralCampSaveData>();
    
    //variables incompatible with current gameversion
    public bool incompatVarA;
}
