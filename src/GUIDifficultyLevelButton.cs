/*
 * Each button holds one difficulty. A click sets that difficulty on the invasion manager, and
 * every frame the indicator shows only on the button that matches the current difficulty.
 */
using UnityEngine;

public class GUIDifficultyLevelButton: MonoBehaviour 
{
	public DifficultyLevel difficulty;
	public GameObject selectIndicator;
	
	//=============================================================
	// general functions

	public void Update()
	{
		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		// If the indicator or the manager is missing, the indicator is left as it was.
		if(selectIndicator && InvasionManager.instance)
		{
			if(InvasionManager.instance.difficulty == difficulty)
			{
				selectIndicator.gameObject.SetActive(true);
			}
			else
			{
				selectIndicator.gameObject.SetActive(false);
			}
		}
	}

	//=============================================================
	// event functions

	public void OnClick()
	{
		if(InvasionManager.instance)
		{
			InvasionManager.instance.difficulty = difficulty;
		}

		SoundManager.PlayButtonClickSound();
    } 
}
