/*
 * One choice in the resolution list: it labels itself as width x height, and on click it stores
 * its resolution in the options manager, closes the panel's list and applies the setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIResolutionElement : MonoBehaviour
{
    public GUIResolutionOptionsPanel resolutionPanel;
    public Resolution resolution;
    public Text textDisplay;

    public void UpdateElement()
    {
        if (textDisplay)
        {
            textDisplay.text = resolution.width + " x " + resolution.height;
        }
    }

    // Events //
    public void OnClick()
    {
        OptionsManager.instance.resolution = resolution;

        if (resolutionPanel)
        {
            resolutionPanel.HideResolutionElements();
        }

        OptionsManager.instance.UpdateResolution();
    }
}
