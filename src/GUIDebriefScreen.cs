/*
 * Shows or hides the end-of-game screen, passing the outcome to its victory sub-screen.
 */
using UnityEngine;

// Must start active so Awake sets the instance; GameGUI.Init hides it.
public class GUIDebriefScreen : MonoBehaviour
{
    public static GUIDebriefScreen instance;

    /// <summary>
    /// Uses activeInHierarchy, so the screen also counts as inactive when a parent is hidden.
    /// </summary>
    public static bool isActive
    {
        get { return instance && instance.gameObject.activeInHierarchy; }
    }

    public bool isDefeat;
    public GUIDebriefScreenVictory screenVictory;

    void Awake()
    {
        instance = this;
    }

    public void ShowScreen(bool defeat)
    {
        isDefeat = defeat;

        gameObject.SetActive(true);
        if (screenVictory)
        {
            screenVictory.gameObject.SetActive(true);
            screenVictory.UpdateDisplay(defeat);
        }

        // Nothing modal may stay open over the debrief.
        GUIConfirmationBox.CloseBox();
        if (GUIInGameRewardsPanel.instance)
        {
            GUIInGameRewardsPanel.instance.ClosePanel();
        }
    }

    public void Hide()
    {
        if (screenVictory)
        {
            screenVictory.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);
    }
}
