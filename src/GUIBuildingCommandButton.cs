/*
 * One slot in a building's command bar, bound to the task at its index in the building's task
 * list. UpdateButton hides the slot when there is no task there or the task is disabled, otherwise
 * shows the task's icon and tooltip; a click queues that task and plays a click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildingCommandButton : MonoBehaviour {
	public Building building;
	public int index;
	public TooltipElement tooltipElement;
	public Image icon;
	
	public void UpdateButton() {
		BuildingTask task = GetTask();
		if ( task == null || task.isDisabled ) {
			gameObject.SetActive( false );
			return;
		}

		if ( icon ) {
			if ( task == null ) {
				icon.sprite = null;
			}
			else {
				icon.sprite = task.GetIcon();
			}
		}

		UpdateTooltipElement( task );

		gameObject.SetActive( true );
	}

	public BuildingTask GetTask() {
		if ( building == null ) return null;
		// An index past the end, such as 3 with three tasks, yields null so the slot hides instead
		// of throwing.
		if ( building.taskData.tasks.Count <= 0 || index >= building.taskData.tasks.Count )
			return null;
		return building.taskData.tasks[ index ];
	}

	private void UpdateTooltipElement( BuildingTask task ) {
		if ( tooltipElement == null || task == null ) return;
		task.ApplyToTooltipElement( tooltipElement );
	}

	public void OnClick() {
		BuildingTask task = GetTask();
		if ( task ) {
			task.QueueTask();
		}
		SoundManager.PlayButtonClickSound();
	}
}
