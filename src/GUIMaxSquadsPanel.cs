/*
 * Shows the entity manager's maximum active squad count and lets a slider set it, floored to an
 * integer; Refresh resets the count to 15 and syncs the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIMaxSquadsPanel : MonoBehaviour 
{
	public Slider slider;
	public Text countText;

	private void Update()
	{
		if(countText && EntityManager.instance)
		{
			countText.text = EntityManager.instance.maxActiveSquads.ToString();
		}
	}

	public void Refresh()
	{
		if(EntityManager.instance)
		{
			EntityManager.instance.maxActiveSquads = 15;
		}

		if(slider)
		{
			slider.value = EntityManager.instance.maxActiveSquads;
		}

		// Called directly so the label shows the reset value at once.
		Update();
	}

	// value changed event function
	public void OnValueChanged()
	{
		if(slider == null || EntityManager.instance == null)
		{
			return;
		}

		EntityManager.instance.maxActiveSquads = Mathf.FloorToInt(slider.value);
	}
}
