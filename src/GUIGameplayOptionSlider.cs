/*
 * Binds one slider to one gameplay speed setting chosen by optionType: Start copies the stored
 * value into the slider, and OnValueChanged writes the slider's value back to the same field.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIGameplayOptionSlider : MonoBehaviour
{
    public Slider slider;
    public GameplayOptionSliderType optionType;

    // Unity Methods //
    void Start()
    {
        if (slider)
        {
            // Any other option type leaves the slider at the value set in the scene.
            if (optionType == GameplayOptionSliderType.AimSpeed)
            {
                slider.value = OptionsManager.instance.gameplayOptions.aimSpeed;
            }
            else if (optionType == GameplayOptionSliderType.CameraPanSpeed)
            {
                slider.value = OptionsManager.instance.gameplayOptions.cameraPanSpeed;
            }
        }
    }

    // Public Methods //
    public void OnValueChanged()
    {
        // Reads slider with no null check, so slider must be assigned before the slider can raise
        // this event.
        if (optionType == GameplayOptionSliderType.AimSpeed)
        {
            OptionsManager.instance.gameplayOptions.aimSpeed = slider.value;
        }
        else if (optionType == GameplayOptionSliderType.CameraPanSpeed)
        {
            OptionsManager.instance.gameplayOptions.cameraPanSpeed = slider.value;
        }
    }
}
