/*
 * Root of the in-game HUD. Each frame it shows the pause indicator only when the time scale is 0
 * or less in tactical control mode, and it hides the status panels in battle tester mode. EnableUI
 * switches the whole object, and while it is off none of this updates.
 */
using UnityEngine;

public class IngameUI : MonoBehaviour
{
	public GameObject pauseIndicator;
    public GameObject statusPanels;

	void Update()
	{
		PauseIndicatorLogic();

        if (statusPanels)
        {
            statusPanels.SetActive(!GameManager.instance.battleTesterMode);
        }
	}

	public void EnableUI(bool enable)
	{
		gameObject.SetActive(enable);
	}
		
	public void ResetUI()
	{
	}
	
	void PauseIndicatorLogic()
	{
		if (pauseIndicator == null)
		{
			return;
		}

		if (TimeManager.instance.timeScale <= 0f && ControlManager.instance.controlMode == ControlMode.TacticalMode)
		{
			pauseIndicator.SetActive(true);
		}
		else
		{
			pauseIndicator.SetActive(false);
		}
	}
}
