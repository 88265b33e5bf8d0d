/*
 * Base for per-building panels: UpdateUI shows the building's localized description, Init calls
 * RefreshUI, and subclasses override these hooks to add their own controls.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildingCustomUI : MonoBehaviour {
	public Building building;
	public Text description;
	public bool hideDefault;

	public virtual void UpdateUI() {
		if ( description && building ) {
			description.text = building.LocalizedDescription();
		}
	}
	
	public virtual void Init () {
		RefreshUI();
	}
	
	public virtual void RefreshUI() {
		
	}
}
