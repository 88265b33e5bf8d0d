/*
 * Links a UI Toggle to one on/off graphics option. Start loads the stored value into the toggle,
 * OnValueChanged saves the toggle state and reapplies graphics, and Update keeps a separate image
 * in step with the toggle each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIGraphicsOptionToggle : MonoBehaviour
{
    public Toggle toggle;
    public GraphicsOptionType optionType;
    public GameObject toggleImage;

    // Private Methods //
    void Update()
    {
        // Update Toggle Visuals //
        if (toggle && toggleImage)
        {
            toggleImage.gameObject.SetActive(toggle.isOn);
        }
    }

    void Start() { Init(); }
    void Init()
    {
        if (toggle)
        {
            toggle.isOn = OptionsManager.instance.graphicsOptions.GetOption(optionType);
        }
    }

    // Public Methods //
    public void OnValueChanged()
    {
        OptionsManager.instance.graphicsOptions.SetOption(optionType, toggle.isOn);
        // Runs after SetOption so the graphics update sees the new value.
        OptionsManager.instance.UpdateGraphics();
    }
}
