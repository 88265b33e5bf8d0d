/*
 * Shows the stored anti-aliasing setting on the slider at start, and writes each slider change
 * back, clamped to 0..8 and floored, before reapplying graphics.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIAntiAliasingSlider: MonoBehaviour 
{
	public Slider slider;

	private void Start()
	{
		if(slider)
		{
			slider.value = OptionsManager.instance.graphicsOptions.antiAliasing;
		}
	}

	// value changed event function
	public void OnValueChanged()
	{
		if(slider == null)
		{
			return;
		}

		OptionsManager.instance.graphicsOptions.antiAliasing = Mathf.FloorToInt(Mathf.Clamp(slider.value, 0f, 8f));
		OptionsManager.instance.UpdateGraphics();
	}
}
