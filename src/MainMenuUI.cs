/*
 * Drives the main menu's screens. EnableUI opens the menu on the base screen, menuState selects
 * the screen, and UpdateScreens activates only the matching one. LateUpdate turns Escape into one
 * step: close a confirmation box, go back to the base screen, or return to a running game. Leaving
 * Options or Controls through ClickBack writes the settings.
 */
using UnityEngine;

public class MainMenuUI : MonoBehaviour
{
    public static MainMenuUI instance;

    public MainMenuState menuState;

    public MainMenuScreenBase screenBase;
    public MainMenuScreenNewGame screenNewGame;
    public MainMenuScreenOptions screenOptions;
    public MainMenuScreenControls screenControls;

    /// <summary>
    /// Frame on which EnableUI last showed the menu. It starts at -1, which no frame count matches.
    /// </summary>
    int enabledFrame = -1;
    /// <summary>
    /// GUIManual.isActive as seen on the previous LateUpdate, so the frame in which the manual
    /// closes still counts as taken.
    /// </summary>
    bool manualWasActive;

    void Awake()
    {
        instance = this;
    }

    // LateUpdate, after every Update: an Escape that GameGUI used to open the menu this frame, or
    // that closed the manual, is not taken again here.
    void LateUpdate()
    {
        // This reads the old manualWasActive before the next line updates it. If Escape closes the
        // manual on frame N, the value from N-1 is true and the key is ignored.
        bool taken = manualWasActive || Time.frameCount == enabledFrame;
        manualWasActive = GUIManual.isActive;

        if (taken || manualWasActive || !Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }

        // Each Escape does one thing, and an open confirmation box is closed before any menu
        // navigation.
        if (GUIConfirmationBox.isOpen)
        {
            GUIConfirmationBox.instance.CloseConfirmationBox();
        }
        else if (menuState != MainMenuState.Base)
        {
            ClickBack();
        }
        else
        {
            // With no game in progress, ReturnToGame changes nothing, so Escape on the base screen
            // leaves the menu up.
            ReturnToGame();
        }
    }

    public void EnableUI(bool enable)
    {
        // LateUpdate runs only while this object is active, so disabling it also stops Escape
        // handling.
        gameObject.SetActive(enable);

        if (enable)
        {
            enabledFrame = Time.frameCount;
            // Each opening resets the menu to the base screen, whatever state it was left in.
            GoToBaseScreen();
        }
    }

    // Shows only the screen of the current state.
    public void UpdateScreens()
    {
        if (screenBase)
        {
            screenBase.gameObject.SetActive(menuState == MainMenuState.Base);
            if (menuState == MainMenuState.Base)
            {
                screenBase.UpdatePanel();
            }
        }

        if (screenNewGame)
        {
            if (menuState == MainMenuState.NewGame)
            {
                screenNewGame.OpenScreen();
            }
            else
            {
                screenNewGame.gameObject.SetActive(false);
            }
        }

        if (screenOptions)
        {
            screenOptions.gameObject.SetActive(menuState == MainMenuState.Options);
        }

        if (screenControls)
        {
            // A key prompt left open would keep capturing keys.
            if (menuState != MainMenuState.Controls)
            {
                screenControls.HideChangeKeyPanel();
            }
            screenControls.gameObject.SetActive(menuState == MainMenuState.Controls);
            if (menuState == MainMenuState.Controls)
            {
                // Function names in the active language.
                screenControls.UpdateElementNames();
            }
        }
    }

    public void GoToBaseScreen()
    {
        menuState = MainMenuState.Base;
        UpdateScreens();
    }

    public void ReturnToGame()
    {
        if (GameManager.instance.gameInProgress)
        {
            GameGUI.instance.mainMenuActive = false;
        }
    }

    public void Refresh()
    {
        if (screenBase)
        {
            screenBase.UpdatePanel();
        }
    }

    public void ClickBack()
    {
        // Settings are otherwise only written on quit.
        if (menuState == MainMenuState.Options || menuState == MainMenuState.Controls)
        {
            SaveLoad.instance.SaveSettingsData();
        }

        GoToBaseScreen();
        SoundManager.PlayButtonClickSound();
    }
}
