using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the tick object while residents are disabled; the tick is polled every frame, so it
/// follows changes made from anywhere.
/// </summary>
public class GUIDisableResidentsToggle : MonoBehaviour
{
    public GameObject toggle;

    // Private Methods //
    void Update()
    {
        if (toggle)
        {
            toggle.SetActive(OptionsManager.instance.gameplayOptions.disableResidents);
        }
    }

    // Public Methods //
    public void OnClick()
    {
        // Flips the stored option; Update picks up the new state on the next frame.
        OptionsManager.instance.gameplayOptions.disableResidents = !OptionsManager.instance.gameplayOptions.disableResidents;
    }

    // Events //
    private void OnEnable()
    {
        // Can be removed if not using options manager to auto update
        if (OptionsManager.instance == null)
        {
            return;
        }

        // Syncs the tick as soon as the panel opens so it never flashes a stale state for one
        // frame.
        Update();
    }
}
