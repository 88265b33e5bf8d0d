/*
 * World-anchored marker for a building's active task: each frame it shows the task icon and an
 * inverted progress bar and follows the building on the canvas. It destroys itself once the
 * building is gone or destroyed, or has no active task.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildingTaskDisplay  : MonoBehaviour
{
	public Building building;
	
	public Image icon;
	public GUIHealthBar progressBar;

	private RectTransform rectTransform;
	
	void Awake(){
		rectTransform = transform as RectTransform;
	}
	
	public void Update(){
		if(building == null || building.status.isDestroyed || building.taskData.currentTask == null || building.taskData.currentTask.isNull) {
			Destroy(gameObject);
			return;
		}

		if(rectTransform == null){
			rectTransform = transform as RectTransform;
		}

		UpdateDisplay();
		
		FollowLogic ();
	}
	
	// Displays the current building stats.
	public void UpdateDisplay(){
		if(building.taskData.currentTask == null){
			return;
		}

		if(icon){
			icon.sprite = building.taskData.currentTask.GetIcon();
		}
		if(progressBar){
			// The bar empties as work proceeds: a progress of 0.25 leaves a fill of 0.75.
			progressBar.fillTopAmount = 1f - building.taskData.currentTask.GetProgressPercentage();
			progressBar.Update();
		}
	}
	
	private void FollowLogic(){
		if(building){
			Vector3 realPos = building.centerPosition;
			realPos = new Vector3(realPos.x, 5f, realPos.z);
			
			if (rectTransform == null) {
				rectTransform = (RectTransform)transform;
			}
			Vector3 pos = GameGUI.instance.WorldToCanvasPoint(realPos);
			// Raised 5 units on the canvas above the point the other building markers use.
			rectTransform.localPosition = new Vector3(pos.x, pos.y + 5f, pos.z);
		}
	}
}
