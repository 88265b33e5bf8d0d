/*
 * Positions a health bar over a building on the canvas each frame and sets its fill to health over
 * maxHealth, destroying itself when the building is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildingHealthBar  : MonoBehaviour
{
	public GUIHealthBar healthBar;
	public Building building;

	private RectTransform rectTransform;

	void Awake(){
		rectTransform = transform as RectTransform;
	}

	public void Update(){
		// Destroy takes effect later in the frame, so the calls below still run; each of them
		// checks for a missing building itself.
		if(building == null){
			Destroy(gameObject);
		}
		
		FollowLogic ();
		BarLogic ();
	}
	
	public void BarLogic(){
		if (building == null) {
			return;
		}

		if(healthBar){
			// For example, 30 health of 120 gives a fill of 0.25.
			healthBar.fillTopAmount = building.stats.health / building.stats.maxHealth;
		}
	}

	private void FollowLogic(){
		if(building){
			Vector3 realPos = building.centerPosition;
			realPos = new Vector3(realPos.x, 5f, realPos.z);

			if (rectTransform == null) {
				rectTransform = (RectTransform)transform;
			}
			rectTransform.localPosition = GameGUI.instance.WorldToCanvasPoint(realPos);
		}
	}
}
