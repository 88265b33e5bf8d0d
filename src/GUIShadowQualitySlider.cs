/*
 * Ties a slider to the shadow quality level: Start loads the stored level, and a change stores the
 * new level and reapplies graphics.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIShadowQualitySlider : MonoBehaviour
{
    public Slider slider;

    void Start()
    {
        if (slider)
        {
            slider.value = OptionsManager.instance.graphicsOptions.shadowQuality;
        }
    }

    public void OnValueChanged()
    {
        if (slider == null)
        {
            return;
        }

        // Clamped to the range 1 to 4 and then floored, so 2.7 stores 2 and 0.5 stores 1.
        OptionsManager.instance.graphicsOptions.shadowQuality = Mathf.FloorToInt(Mathf.Clamp(slider.value, 1f, 4f));
        OptionsManager.instance.UpdateGraphics();
    }
}
