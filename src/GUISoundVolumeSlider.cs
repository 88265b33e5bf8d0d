/*
 * Ties a slider to one volume channel: Init copies the SoundManager value for volumeType into the
 * slider, and OnValueChanged writes the slider's value back through ApplyValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISoundVolumeSlider : MonoBehaviour
{
    public Slider slider;
    public SoundVolumeType volumeType;

    void Start() { Init(); }
    void Init()
    {
        if (slider)
        {
            slider.value = SoundManager.instance.volumeData.GetVolume(volumeType);
        }
    }
    void ApplyValue(float value)
    {
        if (SoundManager.instance == null)
        {
            return;
        }

        // Only Effects and Music are written; any other volume type changes nothing here.
        if (volumeType == SoundVolumeType.Effects)
        {
            SoundManager.instance.volumeData.effects = value;
        }
        if (volumeType == SoundVolumeType.Music)
        {
            SoundManager.instance.volumeData.music = value;
        }
    }

    public void OnValueChanged()
    {
        if (slider == null)
        {
            return;
        }

        ApplyValue(slider.value);
    }
}
