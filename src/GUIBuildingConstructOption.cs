/*
 * A construction menu entry for one building: every frame it shows the building's icon, on Start
 * it fills the tooltip with name, description, construction cost and gold upkeep, and a click
 * starts placing a new instance of that building.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIBuildingConstructOption : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public Building building;
	public Image icon;
	public TooltipElement tooltipElement;

	private void Start() {
		UpdateOption();
	}

	private void Update() {
		UpdateDisplay();
	}

	public void UpdateDisplay() {
		if ( icon ) {
			if ( building ) {
				icon.sprite = building.icon;
			}
			else {
				icon.sprite = null;
			}
		}
	}
	
	/// <summary>
	/// The tooltip is filled only here, so if building changes later it keeps the old values until
	/// this runs again.
	/// </summary>
	public void UpdateOption() {
		if ( building == null ) return;
		if ( tooltipElement ) {
			tooltipElement.title = building.buildingName;
			tooltipElement.description = building.description;
			tooltipElement.cost = building.stats.constructionCost;
			tooltipElement.upkeep = building.stats.goldUpkeep;
		}
	}

	public void OnClick() {
		if ( building != null ) {
			building.InstantiateForConstruction();
		}
		SoundManager.PlayButtonClickSound();
	}

	public void OnPointerEnter( PointerEventData e ) {

	}

	public void OnPointerExit( PointerEventData e ) {

	}
}
