/*
 * Housing panel that shows tax income, an upgrade button and one icon per accessed service. Init
 * takes the housing component from the building and rebuilds the service icons; UpdateUI refreshes
 * the income text and the upgrade button, which is shown only when the current level data allows
 * an upgrade, with that cost put in its tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIBuildingCustomUIHousing : GUIBuildingCustomUI {
	public BuildingHousing housing;
	public Text taxAmount;

	public GUIHousingServiceElement serviceElementPrefab;
	public RectTransform serviceElementHolder;

	public GameObject upgradeButton;
	public TooltipElement upgradeButtonTooltip;

	private List<GUIHousingServiceElement> serviceElements = new List<GUIHousingServiceElement>();

	private void Update() {

	}

	public override void UpdateUI() {
		base.UpdateUI();
		if ( building == null || housing == null ) return;

		if ( taxAmount ) {
			string incomeText = housing.goldIncome.ToString();
			// A bonus is appended only when positive: income 12 with bonus 3 shows "12 +3", while
			// a bonus of 0 shows just "12".
			if ( housing.incomeBonus > 0 ) {
				incomeText += " +" + housing.incomeBonus.ToString();
			}
			taxAmount.text = incomeText;
		}

		if ( housing.currentHousingLevelData != null && housing.currentHousingLevelData.canUpgrade ) {
			if ( upgradeButton ) {
				upgradeButton.SetActive( true );
			}
			if ( upgradeButtonTooltip ) {
				upgradeButtonTooltip.cost = housing.currentHousingLevelData.upgradeCost;
			}
		}
		else {
			if ( upgradeButton ) {
				upgradeButton.SetActive( false );
			}
		}
	}

	public override void Init() {
		base.Init();

		if ( building ) {
			housing = building.housingScript;
		}

		RefreshUI();
	}

	public override void RefreshUI() {
		RefreshServiceElements();
	}

	private void RefreshServiceElements() {
		foreach ( GUIHousingServiceElement h in serviceElements ) {
			Destroy( h.gameObject );
		}
		serviceElements.Clear();

		// Old icons are destroyed before this check, so a missing housing or prefab leaves the
		// list empty.
		if ( housing == null || serviceElementPrefab == null ) return;

		if ( serviceElementHolder != null ) {
			foreach ( BuildingServiceType s in housing.accessedServices ) {
				// None entries are not shown as services.
				if ( s == BuildingServiceType.None ) continue;
				GUIHousingServiceElement inst = Instantiate( serviceElementPrefab, serviceElementHolder );
				inst.service = s;
				inst.housing = housing;
				inst.Init();
				inst.Update();
				inst.gameObject.SetActive( true );
				serviceElements.Add( inst );
			}
		}
	}

	public void ClickUpgrade() {
		if ( housing == null ) return;
		housing.DoUpgrade();
		// The tooltip is redrawn only when it is the one currently displayed, so an open upgrade
		// tooltip reflects the state after the upgrade.
		if ( upgradeButtonTooltip != null && GameGUI.instance.tooltip.toolTipElement == upgradeButtonTooltip ) {
			GameGUI.instance.tooltip.UpdateTooltip();
		}
	}
}
