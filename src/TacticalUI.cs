/*
 * Runs the tactical-mode HUD each frame. It shows the squad HUD or the building HUD for the
 * current selection, shows the construction panel only when neither HUD is up and no attack is
 * running, refreshes the speed buttons, and shows a clear button in battle tester mode. The
 * construction-panel check runs before the HUD check, so it sees HUD visibility from the previous
 * frame. The HUD check then closes the panel directly when a selection exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TacticalUI : MonoBehaviour
{
	public GUIBuildingHud buildingHud;
	public GUISquadHud squadHud;

	
	public GUIConstructionPanel constructionPanel;

	public GameObject battleTesterClearButton;

	public List<GUISpeedButton> speedButtons = new List<GUISpeedButton>();

    public void Update()
    {
        ConstructionPanelLogic();
		SelectionHudLogic();		
		UpdateSpeedButtons();


		if(battleTesterClearButton)
		{
			battleTesterClearButton.SetActive(GameManager.instance.battleTesterMode);
		}
    }

	public void EnableUI(bool enable = true)
	{
		if(enable)
		{
			// One last refresh happens before the object changes state, and in both cases the HUDs
			// are closed afterwards.
			Update();
			UpdateSpeedButtons();
			gameObject.SetActive(true);
		}
		else
		{
			Update();
			UpdateSpeedButtons();
			gameObject.SetActive(false);
		}		

		if(buildingHud)
		{
			buildingHud.CloseHud();
		}

		if(squadHud)
		{
			squadHud.gameObject.SetActive(false);
		}
	}

	

	private void ConstructionPanelLogic()
	{
		if(constructionPanel == null)
		{
			return;
		}

		bool showPanel = true;

		if(InvasionManager.instance.attackInProgress)
		{
			showPanel = false;
		}
		
		if(squadHud && squadHud.gameObject.activeInHierarchy)
		{
			showPanel = false;
		}

		if(buildingHud && buildingHud.gameObject.activeInHierarchy)
		{
			showPanel = false;
		}

		
		if(showPanel)
		{
			// OpenPanel and ClosePanel are called only when the active state has to change.
			if(constructionPanel.gameObject.activeSelf == false)
			{
				constructionPanel.OpenPanel();
			}	
		}
		else
		{
			if(constructionPanel.gameObject.activeSelf)
			{
				constructionPanel.ClosePanel();
			}
		}


	}

	private void SelectionHudLogic()
	{
		if(squadHud)
		{
			if(ControlManager.instance.selectedSquads.Count > 0)
			{
				squadHud.UpdateHud();
				squadHud.gameObject.SetActive(true);

				if(constructionPanel)
				{
					constructionPanel.ClosePanel();
				}
			}
			else
			{
				squadHud.gameObject.SetActive(false);
			}
		}

		if(buildingHud)
		{
			if(ControlManager.instance.selectedBuilding != null)
			{
				if(buildingHud.gameObject.activeSelf == false)
				{
					buildingHud.OpenHud(ControlManager.instance.selectedBuilding);
				}

				if(constructionPanel)
				{
					constructionPanel.ClosePanel();
				}
			}
			else
			{
				if(buildingHud.gameObject.activeSelf)
				{
				 	buildingHud.CloseHud();
				}
			}
		}
	}

	private void UpdateSpeedButtons()
	{
		foreach(var speedButton in speedButtons)
		{
			if(speedButton)
			{
				speedButton.UpdateButton();
			}
		}
	}

	public void ClickBattleTesterClear()
	{		
		// Removes all squads, characters and world objects in one step; the button for this is
		// visible only in battle tester mode.
		EntityManager.instance.ClearAllSquads();
		EntityManager.instance.ClearCharacters();
		EntityManager.instance.ClearWorldObjects();

		SoundManager.PlayButtonClickSound();
	}

}
