/*
 * Shows the options manager's full-screen flag on an image and requests the opposite state on
 * click; the options screen calls UpdateToggle every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFullScreenToggle : MonoBehaviour
{
    public GameObject toggleImage;
    // Public Methods //
    public void UpdateToggle()
    {
        if (toggleImage)
        {
            toggleImage.SetActive(OptionsManager.instance.fullScreen);
        }
    }

    public void OnClick()
    {
        OptionsManager.instance.SetFullScreen(!OptionsManager.instance.fullScreen);
    }
}
