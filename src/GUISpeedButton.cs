/*
 * A game speed button. A speed of 0 or less sets the pause toggle; any other speed sets it as the
 * target time scale and clears the pause. UpdateButton tints the icon when the current time scale
 * equals this speed exactly. It also hides speeds above 1 while TimeManager limits speed, unless
 * cheats are on.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISpeedButton : MonoBehaviour
{
    public float speed; //0 = pause
    public GameObject selectedIndicator;

    public Image icon;
    public Color iconColorActive;
    public Color iconColor;

	public void UpdateButton()
	{
        if (TimeManager.instance == null)
        {
            return;
        }

		if (icon)
		{
			Color targetColor = iconColor;

			if (TimeManager.instance.timeScale == speed)
			{
				targetColor = iconColorActive;
			}

			icon.color = targetColor;
		}

        // With cheats enabled this branch is skipped, so fast buttons keep whatever active state
        // they already have.
        if (!GameManager.instance.enableCheats && speed > 1)
        {
            gameObject.SetActive(!TimeManager.instance.limitSpeed);
        }
	}

    public void OnClick()
    {
        if (TimeManager.instance == null)
        {
            return;
        }

        if (speed <= 0)
        {
            TimeManager.instance.togglePause = true;
        }
        else
        {
            TimeManager.instance.targetTimeScale = speed;
            TimeManager.instance.togglePause = false;
        }

        SoundManager.PlayButtonClickSound();
    }
}
