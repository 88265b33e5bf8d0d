/*
 * Shows and flips one aim-inversion flag in the gameplay options. XAxis picks invertAimX when true
 * and invertAimY when false; Update sets the indicator active to match every frame, and OnClick
 * negates the same flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIInvertAimToggle : MonoBehaviour
{
    public GameObject toggle;
    /// <summary>
    /// Chooses the flag that both Update and OnClick read and write.
    /// </summary>
    public bool XAxis;

    // Private Methods //
    void Update()
    {
        if (toggle)
        {
            if (XAxis)
            {
                toggle.SetActive(OptionsManager.instance.gameplayOptions.invertAimX);
            }
            else
            {
                toggle.SetActive(OptionsManager.instance.gameplayOptions.invertAimY);
            }
        }
    }

    // Public Methods //
    public void OnClick()
    {
        if (XAxis)
        {
            OptionsManager.instance.gameplayOptions.invertAimX = !OptionsManager.instance.gameplayOptions.invertAimX;
        }
        else
        {
            OptionsManager.instance.gameplayOptions.invertAimY = !OptionsManager.instance.gameplayOptions.invertAimY;
        }
    }

    // Events //
    private void OnEnable()
    {
        // Can be removed if not using options manager to auto update
        if (OptionsManager.instance == null)
        {
            return;
        }

        // Syncs the indicator as soon as the object is enabled; the return above skips this while
        // no options manager exists, since Update reads from it.
        Update();
    }
}
