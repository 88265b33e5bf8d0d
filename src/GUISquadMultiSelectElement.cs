/*
 * Shows one slot of the multi-selection panel: the slot's index picks a squad from
 * ControlManager's selected list, and the element copies that squad's icon, health, troop fill and
 * name into its widgets. It hides itself when the index has no squad, and while visible it reads
 * the mouse to change the selection or focus the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUISquadMultiSelectElement : MonoBehaviour
{
	public int index;
	public Image icon;
	public TooltipElement tooltipElement;
	public GUIHealthBar healthBar;

	private Squad squad;
	public void UpdateElement()
	{
		squad = GetSquad();

		if(squad)
		{
			if(icon)
			{
				icon.sprite = squad.smallIcon;
			}

			if(healthBar)
			{
				healthBar.fillTopAmount = squad.stats.health / squad.stats.maxHealth;

				if(healthBar.fillBottom)
				{
					// The int fields are cast to float so the ratio is not truncated; 3 troops of
					// 8 give 0.375 instead of 0.
					healthBar.fillBottomAmount = (float)squad.troopCount / (float)squad.stats.maxTroops;
				}

				healthBar.Update();
			}

			if(tooltipElement)
			{
				tooltipElement.title = squad.squadName;
			}

			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);

		}

		if(gameObject.activeInHierarchy)
		{
			ClickLogic();
		}
	}

	public Squad GetSquad()
	{
		if(index < 0 || index >= ControlManager.instance.selectedSquads.Count )
		{
			return null;
		}

		return ControlManager.instance.selectedSquads[index];
	}

	public void ClickLogic()
	{
		if(GameGUI.instance.hoverObject == gameObject)
		{
			if(squad == null)
			{
				return;
			}

			if(Input.GetMouseButtonDown(0))
			{
				// Shift with a left-click drops just this squad, while a plain left-click makes it
				// the only selected squad.
				if(Input.GetKey(KeyCode.LeftShift))
				{
					ControlManager.instance.selectedSquads.Remove(squad);
				}
				else
				{
					ControlManager.instance.selectedSquads.Clear();
					ControlManager.instance.selectedSquads.Add(squad);
				}
			}
			else if(Input.GetMouseButtonDown(1))
			{
				CameraTacticalTarget.instance.FocusTo(squad.myTransform.position);
			}		
		}
	}
}
