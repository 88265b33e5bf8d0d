/*
 * Drives the tactical HUD panel for one selected building. OpenHud sets the building, refreshes
 * its tasks, rebuilds any building-specific custom UI and shows the panel, while CloseHud clears
 * the building, destroys the custom UI and hides it. While open, Update refreshes every section
 * from the building each frame and closes the HUD once the building reference is null. The button
 * handlers act on the current building and return early when none is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildingHud  : MonoBehaviour
{
	/// <summary>
	/// Not a stored singleton: it is resolved on each access through GameGUI's tactical UI.
	/// </summary>
	public static GUIBuildingHud instance => GameGUI.instance.tacticalUI.buildingHud;

	public Building building;

	public Text buildingName;
	public Image icon;
	public TooltipElement iconTooltipElement;
	public Text healthText;
	public Text upkeepText;

	public GUIBuildingCommandPanel commandPanel;
	public GUIBuildingInfoPanel infoPanel;
	public GUIBuildingTaskPanel taskPanel;

	public RectTransform customUIPosition;
	public GUIBuildingCustomUI customUI;

	public GameObject toggleDisableButton;
	public GameObject disableIndicator;

	public GameObject upgradeBuildingButton;
	public TooltipElement upgradeBuildingTooltip;

	void Start(){

	}
	
	void Update(){
		UpdateDisplay();

		if (building == null) {
			CloseHud ();
		}
	}

	// Displays the current building stats.
	public void UpdateDisplay(){
		// Uses Unity's object-to-bool conversion, so a destroyed building also counts as absent.
		if(building == false){
			return;
		}

		// Header.
		if(buildingName){
			buildingName.text = building.LocalizedName();
		}
		if(icon){
			icon.sprite = building.icon;
		}
		if(iconTooltipElement){
			iconTooltipElement.title = building.buildingName;
			iconTooltipElement.description = building.description;
		}

		// Status

		if (healthText) {
			// Current health is rounded up and tinted from red toward the text's own color by the
			// health fraction; at 25 of 100 health the tint is a quarter of the way from red.
			healthText.text = Mathf.CeilToInt(building.stats.health).ToString().ApplyColor (Color.Lerp (Color.red, healthText.color, building.stats.health / building.stats.maxHealth)) + " / "+building.stats.maxHealth;
		}

		if(upkeepText){
			string upkeepString = "---";
			// Zero or negative upkeep shows as dashes.
			if (building.stats.goldUpkeep > 0) {
				upkeepString = building.stats.goldUpkeep.ToString ();
			}
			upkeepText.text = upkeepString;
		}

		// Command panel
		if(commandPanel){
			commandPanel.building = building;
			commandPanel.UpdatePanel();
		}

		// Custom UI.
		if(customUI){
			customUI.UpdateUI();
		}

		// Disable button
		if (toggleDisableButton) {
			toggleDisableButton.SetActive(building.canDisable);
		}
		if (disableIndicator) {
			disableIndicator.SetActive(building.status.isDisabled);
		}

		// Upgrade button
		if(upgradeBuildingButton){
			bool showUpgradeButton = false;
			
			if(building.upgradeData.canUpgrade && !building.upgradeData.isUpgraded){
				showUpgradeButton = true;
			}

			if(showUpgradeButton && upgradeBuildingTooltip){
				upgradeBuildingTooltip.description = building.upgradeData.description;
				upgradeBuildingTooltip.cost = building.upgradeData.upgradeCost;
			}

			upgradeBuildingButton.SetActive(showUpgradeButton);
		}

		// If building is doing anything, show task display. Otherwise show building info.
		bool showTaskDisplay = false;
		
		// The task panel is chosen if there is a non-null current task or anything queued; either
		// condition alone is enough.
		if(building.taskData.currentTask != null && !building.taskData.currentTask.isNull){
			showTaskDisplay = true;
		}
		if(building.taskData.taskQueue.Count > 0){
			showTaskDisplay = true;
		}

		// A custom UI with hideDefault set hides both default panels, taking priority over the
		// task or info choice.
		if(customUI && customUI.hideDefault){
			if(taskPanel){
				taskPanel.gameObject.SetActive(false);
			}
			if(infoPanel){
				infoPanel.gameObject.SetActive(false);
			}
		}else if (showTaskDisplay) {
			
			if(taskPanel){
				taskPanel.building = building;
				taskPanel.UpdatePanel();

				taskPanel.gameObject.SetActive(true);
			}

			if(infoPanel){
				infoPanel.gameObject.SetActive(false);
			}
		} else {
			if(taskPanel){
				taskPanel.gameObject.SetActive(false);
			}
			
			if(infoPanel){
				infoPanel.building = building;
				infoPanel.UpdatePanel();
				
				infoPanel.gameObject.SetActive(true);
			}
		}
	}

	// Instantiates custom gui from the building if it exists.
	private void InitCustomUI(Building building){
		// Destroy old.
		if(customUI != null){
			// The previous custom UI is destroyed first, so this method leaves at most one
			// instance under customUIPosition.
			Destroy(customUI.gameObject);
			customUI = null;
		}

		if(building == null || building.customUI == null || customUIPosition == null){
			return;
		}

		// Create new custom ui.
		customUI = Instantiate(building.customUI, customUIPosition);
		// Anchored position and scale are reset so the prefab sits at the holder's origin whatever
		// its own values.
		RectTransform customUITransform = (RectTransform)customUI.transform;
		customUITransform.anchoredPosition = Vector2.zero;
		customUITransform.localScale = new Vector3(1f, 1f, 1f);
		customUI.building = building;
		customUI.Init();

		customUI.gameObject.SetActive(true);
	}

	public void OpenHud(Building building){
		if(building == null){
			CloseHud();
			return;
		}

		this.building = building;
		// Tasks are refreshed before the first UpdateDisplay so the task or info choice uses
		// current data.
		building.UpdateTasks();
		InitCustomUI(building);
		UpdateDisplay();

		gameObject.SetActive(true);
	}

	public void CloseHud(){
		building = null;
		InitCustomUI(null);
		gameObject.SetActive(false);
	}

	public void ClickIcon(){
		if(building == null){
			return;
		}
		CameraTacticalTarget.instance.FocusTo(building.centerPosition);
	}

	public void ClickToggleDisable(){
		if(building == null){
			return;
		}
		building.ToggleDisable();

		SoundManager.PlayButtonClickSound();
	}

	public void ClickUpgradeButton(){
		if(building == null || !building.upgradeData.canUpgrade || building.upgradeData.isUpgraded){
			return;
		}

		// Nothing happens if the town cannot afford it.
		if(TownManager.instance.resources.HasResourceData(building.upgradeData.upgradeCost)){
			TownManager.instance.resources.AddResourceData(building.upgradeData.upgradeCost, true);
			building.UpgradeBuilding();
		}

		SoundManager.PlayButtonClickSound();
	}
}
