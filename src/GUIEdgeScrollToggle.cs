using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the tick object while edge scrolling is on, polled every frame from the shared gameplay
/// options.
/// </summary>
public class GUIEdgeScrollToggle : MonoBehaviour
{
    public GameObject toggle;

    // Private Methods //
    void Update()
    {
        if (toggle)
        {
            toggle.SetActive(OptionsManager.instance.gameplayOptions.edgeScrolling);
        }
    }

    // Public Methods //
    public void OnClick()
    {
        // Flips the stored option; the tick follows on the next Update.
        OptionsManager.instance.gameplayOptions.edgeScrolling = !OptionsManager.instance.gameplayOptions.edgeScrolling;
    }

    // Events //
    private void OnEnable()
    {
        // Can be removed if not using options manager to auto update
        if (OptionsManager.instance == null)
        {
            return;
        }

        // Syncs the tick immediately on enable instead of waiting a frame.
        Update();
    }
}
