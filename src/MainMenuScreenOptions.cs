/*
 * Runs the options screen: the language list is built once on Start, while the resolution panel
 * and the full-screen toggle are refreshed every frame from Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScreenOptions : MonoBehaviour
{
    public GUIResolutionOptionsPanel resolutionsPanel;
    public GUILanguagesPanel languagesPanel;
    public GUIFullScreenToggle fullScreenToggle;

    private void Start()
    {
        if (languagesPanel != null)
        {
            languagesPanel.RefreshElements();
        }
    }

    public void Update()
    {
        if (resolutionsPanel)
        {
            resolutionsPanel.UpdatePanel();
        }

        if (fullScreenToggle)
        {
            fullScreenToggle.UpdateToggle();
        }
    }
}
