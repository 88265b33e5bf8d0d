/*
 * Keeps a UI marker over a disabled building, moving it each frame to the building's canvas
 * position, and destroys the marker once the building is gone, destroyed or no longer disabled.
 */
using UnityEngine;

public class GUIBuildingDisableIndicator  : MonoBehaviour
{
	public Building building;

	private RectTransform rectTransform;

	void Awake(){
		rectTransform = transform as RectTransform;
	}

	public void Update(){
		if(building == null || building.status.isDestroyed || !building.status.isDisabled){
			Destroy(gameObject);
			return;
		}
		
		FollowLogic ();
	}

	private void FollowLogic(){
		if(rectTransform == null){
			rectTransform = transform as RectTransform;
		}
		
		if(building){
			Vector3 realPos = building.centerPosition;
			// Height is pinned at 5 so the marker projects from a fixed height whatever the
			// building's own center height.
			realPos = new Vector3(realPos.x, 5f, realPos.z);
			
			if (rectTransform == null) {
				rectTransform = (RectTransform)transform;
			}
			Vector3 pos = GameGUI.instance.WorldToCanvasPoint(realPos);
			rectTransform.localPosition = new Vector3(pos.x, pos.y, pos.z);
		}
	}
}
