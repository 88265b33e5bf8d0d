/*
 * One slot in the building task panel, showing either the building's current task or the queued
 * task at index. UpdateButton fetches that entry, sets the icon and tooltip from it, and for queue
 * slots hides the button when the entry is missing; clicking cancels the entry on the building.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildingTaskButton  : MonoBehaviour
{	
	public Building building;

	public bool currentTask;
	public int index;

	public TooltipElement tooltipElement;
	public Image icon;

	public void UpdateButton(){
		BuildingTaskQueue taskQueue = GetTaskQueue();

		if(icon){
			icon.sprite = taskQueue == null ? null : taskQueue.GetIcon();
		}

		UpdateTooltipElement(taskQueue);

		// The current-task slot stays visible even when empty; only queue slots hide.
		if(!currentTask){
			if(taskQueue == null){
				gameObject.SetActive(false);
			}else{
				gameObject.SetActive(true);
			}
		}
	}

	private BuildingTaskQueue GetTaskQueue(){
		if(building == null){
			return null;
		}
		
		if(currentTask){
			return building.taskData.currentTask;
		}
		
		if(building.taskData.taskQueue.Count > 0 && index < building.taskData.taskQueue.Count){
			return building.taskData.taskQueue[index];
		}
		
		return null;
	}

	private void UpdateTooltipElement(BuildingTaskQueue taskQueue){
		if(tooltipElement && taskQueue != null && taskQueue.task != null){
			taskQueue.task.ApplyToTooltipElement(tooltipElement);
		}
	}

	public void OnClick(){
		BuildingTaskQueue taskQueue = GetTaskQueue();
		if(taskQueue != null){
			taskQueue.CancelTask(building);
		}

		SoundManager.PlayButtonClickSound();
	}
}
