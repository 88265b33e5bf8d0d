/*
 * Refreshed by the building HUD: passes its building to every task button to redraw, then sets the
 * progress bar to the current task's progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildingTaskPanel  : MonoBehaviour
{
	public Building building;

	public GUIHealthBar progressBar;

	public List<GUIBuildingTaskButton> taskButtons = new List<GUIBuildingTaskButton>();

	public void UpdatePanel(){
		UpdateButtons();
		UpdateProgressBar();
	}

	private void UpdateButtons(){
		foreach (GUIBuildingTaskButton element in taskButtons) {
			if(element){
				element.building = building;
				element.UpdateButton();
			}
		}
	}

	private void UpdateProgressBar(){
		if(progressBar == null || building == null || building.taskData.currentTask == null){
			return;
		}

		// Unlike the floating task marker, this bar fills as progress grows.
		progressBar.fillTopAmount = building.taskData.currentTask.GetProgressPercentage();
		progressBar.Update();
	}

}
