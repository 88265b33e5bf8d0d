using UnityEngine;

// The throne room behind the main menu, shown only while the menu is up and no game runs.
public class MainMenuScene : MonoBehaviour
{
    public static MainMenuScene instance;

    public GameObject sceneRoot;

    // Public: GameGUI calls it while this object may still be inactive.
    public void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void UpdateLogic()
    {
        if (sceneRoot == null)
        {
            return;
        }

        bool show = GameGUI.instance.mainMenuActive && !GameManager.instance.gameInProgress && !GameManager.instance.isLoading;
        if (sceneRoot.activeSelf != show)
        {
            sceneRoot.SetActive(show);
        }
    }

    // UpdateLogic turns it back on; the guards reset their cloth in OnEnable.
    public void ResetScene()
    {
        if (sceneRoot)
        {
            sceneRoot.SetActive(false);
        }
    }
}
