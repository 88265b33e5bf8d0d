/*
 * Icon for one service a house has access to: Init puts the service's name and description in the
 * tooltip, and Update shows its icon, but only once a housing is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIHousingServiceElement : MonoBehaviour {
	public BuildingHousing housing;
	public BuildingServiceType service;
	public Image icon;
	public TooltipElement tooltipElement;

	public void Update() {
		if ( housing == null ) return;

		if ( icon ) {
			icon.sprite = Global.instance.buildings.GetBuildingServiceIcon( service );
		}
	}

	public void Init() {
		if ( tooltipElement ) {
			tooltipElement.title = GlobalBuildings.GetBuildingServiceName( service );
			tooltipElement.description = GlobalBuildings.GetBuildingServiceDesc( service );
		}
	}
}
