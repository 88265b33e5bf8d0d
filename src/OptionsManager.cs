/*
 * Keeps a single OptionsManager holding the current resolution, full-screen flag, graphics options
 * and gameplay options, and pushes them into Unity's Screen and QualitySettings when its update
 * methods are called. Bloom alone is synced continuously, copied into the post-processing profile
 * each frame. DefaultSettings rebuilds everything from cloned defaults and applies it. GetSaveData
 * and LoadData move the state to and from an OptionsData record, which also carries the active
 * language ID. The serializable classes below are the data those records contain.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class OptionsManager : MonoBehaviour
{
    public static OptionsManager instance;
    public Resolution resolution;
    public bool fullScreen;
    public GraphicsOptionData graphicsOptions;
    public GraphicsOptionData defaultGraphicsOptions;
    public PostProcessingProfile postProcessProfile;
    public GameplayOptionsData gameplayOptions;
    public GameplayOptionsData defaultGameplayOptions;

    private void Awake()
    {
        // Keeps the first instance. A later duplicate destroys only this component, not its
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        PostProcessingLogic();
    }

    void PostProcessingLogic()
    {
        if (postProcessProfile == null)
        {
            return;
        }
        // Reapplied every frame, so a bloom toggle in graphicsOptions reaches the shared profile
        // without a separate apply call.
        postProcessProfile.bloom.enabled = graphicsOptions.bloom;
    }

    #region RESOLUTION + FULLSCREEN

    public void UpdateResolution()
    {
        // Reads the stored resolution and fullScreen fields, so it must be called after
        // ApplyResolutionData for new values to take effect.
        Screen.SetResolution(resolution.width, resolution.height, fullScreen, resolution.refreshRate);
    }

    public void ApplyResolutionData(ResolutionData data)
    {
        // A null entry leaves the current resolution as it is.
        if (data == null)
        {
            return;
        }
        resolution.width = data.width;
        resolution.height = data.height;
        resolution.refreshRate = data.refreshRate;
    }

    public void SetFullScreen(bool setVal)
    {
        fullScreen = setVal;
        // Takes effect at once, while ApplyResolutionData only stores values until
        // UpdateResolution runs.
        Screen.fullScreen = fullScreen;
    }

    #endregion

    #region GRAPHICS

    public void UpdateGraphics()
    {
        // Shadow tiers are as follows. A value of 1 or less gives low resolution, distance 20 and
        // no cascades. A value of 2 gives medium, 40 and two cascades. A value of 3 gives high, 70
        // and two cascades. A value of 4 or more gives high, 150 and four cascades. For example,
        // shadowQuality 3 sets the shadow distance to 70.
        if (graphicsOptions.shadowQuality <= 1)
        {
            QualitySettings.shadowResolution = ShadowResolution.Low;
            QualitySettings.shadowDistance = 20;
            QualitySettings.shadowCascades = 0;
        }
        else if (graphicsOptions.shadowQuality == 2)
        {
            QualitySettings.shadowResolution = ShadowResolution.Medium;
            QualitySettings.shadowDistance = 40;
            QualitySettings.shadowCascades = 2;
        }
        else if (graphicsOptions.shadowQuality == 3)
        {
            QualitySettings.shadowResolution = ShadowResolution.High;
            QualitySettings.shadowDistance = 70;
            QualitySettings.shadowCascades = 2;
        }
        else if (graphicsOptions.shadowQuality >= 4)
        {
            QualitySettings.shadowResolution = ShadowResolution.High;
            QualitySettings.shadowDistance = 150;
            QualitySettings.shadowCascades = 4;
        }
       
        // Clamped to 0 through 8, so a saved value of 16 is applied as 8.
        QualitySettings.antiAliasing = Mathf.Clamp(graphicsOptions.antiAliasing, 0, 8);
        if (graphicsOptions.vSync)
        {
            // A vSyncCount of 1 waits for every vertical blank, and 0 turns vSync off.
            QualitySettings.vSyncCount = 1;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
        }
        QualitySettings.softParticles = graphicsOptions.softParticles;
    }

    #endregion

    public void UpdateGameplay()
    {

    }

    public void DefaultSettings()
    {
        resolution = Screen.currentResolution;
        fullScreen = true;
        // The clones keep the default assets unchanged when the player later edits the current
        // options.
        graphicsOptions = defaultGraphicsOptions.Clone();
        gameplayOptions = defaultGameplayOptions.Clone();
        UpdateResolution();
        UpdateGraphics();
        UpdateGameplay();
    }

    #region SAVE AND LOAD

    public OptionsData GetSaveData()
    {
        OptionsData data = new OptionsData();
        data.resolution = ResolutionData.GetData(resolution);
        data.fullScreen = fullScreen;
        // Stores the live option objects, not copies, so later edits also change this record.
        data.graphicsOptions = graphicsOptions;
        data.gameplayOptions = gameplayOptions;
        data.languageID = LanguageManager.instance.activeLanguage.languageID;
        return data;
    }

    public void LoadData(OptionsData data)
    {
        if (data == null)
        {
            return;
        }
        // Graphics settings are applied before the resolution, and the language list is loaded
        // before one is chosen by its saved ID.
        ApplyResolutionData(data.resolution);
        fullScreen = data.fullScreen;
        graphicsOptions = data.graphicsOptions;
        gameplayOptions = data.gameplayOptions;
        UpdateGraphics();
        UpdateResolution();
        LanguageManager.instance.LoadLanguages();
        LanguageManager.instance.LoadLanguage(data.languageID);
    }

    #endregion
}

#region OPTIONS DATA

[System.Serializable]
public class OptionsData
{
    public ResolutionData resolution;
    public bool fullScreen;
    public GraphicsOptionData graphicsOptions;
    public GameplayOptionsData gameplayOptions;
    public string languageID;
}

[System.Serializable]
public class GraphicsOptionData
{
    public int shadowQuality = 0;
    public int antiAliasing = 0;
    public bool vSync = false;
    public bool softParticles = false;
    public bool depthOfField = false;
    public bool bloom = true;


    public GraphicsOptionData Clone()
    {
        // Copies all six fields into a new object, so the result can be changed without touching
        // the source.
        GraphicsOptionData newData = new GraphicsOptionData();
        newData.shadowQuality = shadowQuality;
        newData.antiAliasing = antiAliasing;
        newData.vSync = vSync;
        newData.softParticles = softParticles;
        newData.depthOfField = depthOfField;
        newData.bloom = bloom;
        return newData;
    }

    /// <summary>
    /// Handles only the four bool options. Any other option type is ignored here, and GetOption
    /// returns false for it.
    /// </summary>
    public void SetOption(GraphicsOptionType optionType, bool value)
    {
        if (optionType == GraphicsOptionType.vSync)
        {
            vSync = value;
        }
        else if (optionType == GraphicsOptionType.SoftParticles)
        {
            softParticles = value;
        }
        else if (optionType == GraphicsOptionType.DepthOfField)
        {
            depthOfField = value;
        }
        else if (optionType == GraphicsOptionType.Bloom)
        {
            bloom = value;
        }
    }

    public bool GetOption(GraphicsOptionType optionType)
    {
        if (optionType == GraphicsOptionType.vSync)
        {
            return vSync;
        }
        else if (optionType == GraphicsOptionType.SoftParticles)
        {
            return softParticles;
        }
        else if (optionType == GraphicsOptionType.DepthOfField)
        {
            return depthOfField;
        }
        else if (optionType == GraphicsOptionType.Bloom)
        {
            return bloom;
        }
        return false;
    }
}

[System.Serializable]
public class ResolutionData
{
    public int width;
    public int height;
    public int refreshRate;

    /// <summary>
    /// Copies the width, height and refresh rate out of Unity's Resolution into serializable int
    /// fields.
    /// </summary>
    public static ResolutionData GetData(Resolution resolution)
    {
        ResolutionData data = new ResolutionData();
        data.width = resolution.width;
        data.height = resolution.height;
        data.refreshRate = resolution.refreshRate;
        return data;
    }
}

[System.Serializable]
public class GameplayOptionsData
{
    public bool invertAimY = false;
    public bool invertAimX = false;
    public bool disableResidents = false;
    public bool edgeScrolling = false;
    public float aimSpeed = 1f;
    public float cameraPanSpeed = 1f;

    public GameplayOptionsData Clone()
    {
        // Copies all six fields, so edits to the clone leave the source unchanged.
        GameplayOptionsData newData = new GameplayOptionsData();
        newData.aimSpeed = aimSpeed;
        newData.cameraPanSpeed = cameraPanSpeed;
        newData.edgeScrolling = edgeScrolling;
        newData.invertAimY = invertAimY;
        newData.invertAimX = invertAimX;
        newData.disableResidents = disableResidents;
        return newData;
    }
}

#endregion
