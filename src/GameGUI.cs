/*
 * Central game-canvas controller, kept as a single instance that persists across scene loads. Each
 * frame it finds the UI object under the pointer and derives the hovered tooltip and squad banner
 * from it. It also re-sorts squad banners by distance, switches between the main menu and in-game
 * UI, and clears resource indicators outside tactical mode. It also converts between world, canvas
 * and screen coordinates and draws the box-select rectangle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class GameGUI : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; other components use it to reach this object.
	/// </summary>
	public static GameGUI instance;

	//State
	public bool isOverGUI;

	//GUI Panels references
	public GameObject GUIHolder;

	public bool mainMenuActive;
	/// <summary>
	/// Copy of mainMenuActive from the last time it was handled; a mismatch makes MainMenuLogic
	/// switch the menu UI.
	/// </summary>
	private bool prevMainMenuActive;

	public IngameUI inGameUI;
    public MainMenuUI mainMenuUI;
	public MainMenuScene mainMenuScene;

	//Hover
	public GameObject hoverObject;

	public ActionUI actionUI;
    public TacticalUI tacticalUI;

	//Health bars
	public GUICharacterHealthBar characterHealthBarPrefab;
	/// <summary>
	/// Filled by GUICharacterHealthBar.Init.
	/// </summary>
	public List<GUICharacterHealthBar> allCharacterHealthBars = new List<GUICharacterHealthBar>();
	public RectTransform characterHealthBarHolder;

	//Building Indicators
	public GUIBuildingHealthBar buildingHealthBarPrefab;
	public GUIBuildingUndoButton buildingUndoButtonPrefab;
    public GUIBuildingTaskDisplay buildingTaskDisplayPrefab;
    public GUIBuildingDisableIndicator buildingDisableIndicatorPrefab;
	public RectTransform buildingHealthBarHolder;
	public WorldFloatingText worldFloatingTextPrefab;
    public List<WorldFloatingText> allWorldFloatingText = new List<WorldFloatingText>();

	//Resource deposits
	public List<GUIResourceDepositIndicator> allResourceDepositIndicators;
	public GUIResourceDepositIndicator resourceDepositIndicatorPrefab;
	public RectTransform resourceDepositIndicatorHolder;

	//Squad banners
	public GUISquadBanner squadBannerPrefab;
	public List<GUISquadBanner> allSquadBanners = new List<GUISquadBanner>();
	public RectTransform squadBannerHolder;
	public GUISquadBanner hoverSquadBanner;
	/// <summary>
	/// Seconds until the next banner re-sort; at zero or below, the next frame sorts.
	/// </summary>
	private float squadBannerSortTimer;

    //Neutral camp banners
    public GUINeutralCampBanner neutralCampBannerPrefab;
    public List<GUINeutralCampBanner> allNeutralCampBanners = new List<GUINeutralCampBanner>();
    public RectTransform neutralCampBannerHolder;

	//Tooltip
	public GUITooltip tooltip;
	public TooltipElement hoverTooltipElement;
	/// <summary>
	/// Copy of the last element sent to the tooltip, so the tooltip is refreshed only when the
	/// hovered element changes.
	/// </summary>
	private TooltipElement prevHoverTooltipElement;

	//Manual
	public GUIManual manual;

	//Confirmation box
	public GUIConfirmationBox confirmationBox;

	//Heads up messages
	public GUIHeadsUpMessage headsUpMessage;

	//Box select
	public GUIStyle boxSelectStyle;

	//Debrief screen
	public GUIDebriefScreen debriefScreen;

	public GUIInGameRewardsPanel rewardsPanel;

	//Loading icon
	public LoadingScreen loadingScreen;

	//Canvas
	public Canvas canvas;
	public RectTransform canvasRect;

	UnityEngine.EventSystems.EventSystem eventSystem;
	/// <summary>
	/// True only on the frame Escape goes down, so holding the key triggers once.
	/// </summary>
	private bool pressEscape { get { return Input.GetKeyDown(KeyCode.Escape); } }

	//Monobehvaiour
	//----------------------

	private void Awake() {
		if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this) {
            // The duplicate is destroyed and skips the rest of Awake.
            Destroy(gameObject);
            return;
        }

		// Needs a Canvas on this same object; canvasRect is used by WorldToCanvasPoint.
		canvas = gameObject.GetComponent<Canvas>();

		canvasRect = canvas.transform as RectTransform;
		// Captured once. If no EventSystem exists now, hover detection and pointer-over-GUI checks
		// are skipped.
		eventSystem = UnityEngine.EventSystems.EventSystem.current;

		// Unity does not run Awake on inactive objects, so it is called here so the box can be
		// used before it is first shown.
		if (confirmationBox && !confirmationBox.gameObject.activeSelf) {
			confirmationBox.Awake();
		}

		if (rewardsPanel) {
			// Registers the panels and screens on this canvas as their classes' static instances,
			// so they are reachable before their own setup runs.
			GUIInGameRewardsPanel.instance = rewardsPanel;
		}

		if (inGameUI) {
			inGameUI.gameObject.SetActive(true);
		}

		if (GUIManual.instance == null && manual != null) {
            GUIManual.instance = manual;
        }

		//Main menu
		if (mainMenuUI) {
			mainMenuUI.gameObject.SetActive(true);
		}
		
        if (mainMenuScene) {
			// Called by hand, like the confirmation box, so the scene is set up when this canvas
			// wakes.
			mainMenuScene.Awake();
		}

		//Loading
		if (loadingScreen != null) {
			LoadingScreen.instance = loadingScreen;
		}
	}

	private void Start() {
		// Init runs in Start so that other objects' Awake, including GameManager's, has already
		// run.
		Init();

		if (GameManager.instance.testMode && mainMenuUI) {
            mainMenuUI.gameObject.SetActive(false);
		}
	}

	private void Update() {
		// Order matters: the hover object is found before the tooltip and squad banner read it in
		// the same frame.
		OverGUILogic();
		
        HoverObjectLogic();
		TooltipLogic();
		SquadBannerSortLogic();

		InGameUILogic();
		MainMenuLogic();
		ResourceDepositIndicatorLogic();
	}

	//Main
	//-------------------

	private void Init() {
		GUIConfirmationBox.CloseBox();

		//Tooltips
		prevHoverTooltipElement = hoverTooltipElement;
		UpdateTooltip();

		// Outside test mode, play starts in the main menu. The previous value is set to match, so
		// MainMenuLogic sees no change on the first frame, and the UI is switched here.
		if (!GameManager.instance.testMode) {
			mainMenuActive = true;
       		prevMainMenuActive = mainMenuActive;

			if (inGameUI) {
				inGameUI.EnableUI(false);
			}

			if (mainMenuUI) {
				mainMenuUI.EnableUI(true);
			}

			if (debriefScreen) {
				debriefScreen.Hide();
			}
		}
	}

	//Resource Deposit Indicators
	//---------------------------
	private void ResourceDepositIndicatorLogic() {
		//Cleanup
		CleanResourceDepositIndicators();

		//Clear resource deposits
		if (ControlManager.instance.controlMode != ControlMode.TacticalMode) {
			// Leaving tactical mode destroys every resource deposit indicator; the list refills
			// only when other code adds to it.
			ClearResourceDepositIndicators();
		}
	}

	private void CleanResourceDepositIndicators() {
		// Drops entries whose objects were already destroyed.
		allResourceDepositIndicators.RemoveAll(obj => obj == null);
	}

	public void ClearResourceDepositIndicators() {
		foreach(GUIResourceDepositIndicator indicator in allResourceDepositIndicators) {
			if (indicator != null) {
				Destroy(indicator.gameObject);
			}
		}

		// Cleared after the loop, because the list must not change while foreach runs over it.
		allResourceDepositIndicators.Clear();
	}

	//Building
	public void UpdateAllBuildingIndicators() {
		foreach(Building building in EntityManager.instance.allBuildings) {
			//Null check
			if (building == null) {
				continue;
			}

			// Asks every building to refresh its indicators, skipping null entries.
			building.UpdateIndicators();
		}
	}

	//Main Menu
	//--------------
	public void MainMenuLogic() {
		//Menu activation
		if (!mainMenuActive) {
			// Escape here only opens the menu. If a confirmation box is open, the same press
			// closes the box instead.
			if (pressEscape) {
                if (GUIConfirmationBox.isOpen) {
                    if (GUIConfirmationBox.instance) {
                        GUIConfirmationBox.instance.CloseConfirmationBox();
                    }
                }
                else {
                    if (CanEnterMainMenu()) {
                        mainMenuActive = true;
                    }
                }
            }
        }


        //Main menu UI activation
        if (prevMainMenuActive != mainMenuActive)
        {
            if (mainMenuActive)
            {
                if(mainMenuUI)
                {
                    mainMenuUI.EnableUI(true);
                }
            }
            else
            {
                if(mainMenuUI)
                {
                    mainMenuUI.EnableUI(false);
                }
            }

            // Updating the copy ends the switch, so EnableUI runs once per change, not every
            // frame.
            prevMainMenuActive = mainMenuActive;

        }

		MainMenuSceneLogic();
    }

    //In-game UI
    private void InGameUILogic() {
        bool enable = true;

        // The in-game UI is hidden while the menu, either debrief screen or the manual is showing;
        // EnableUI is called every frame either way.
        if (mainMenuActive || GUIDebriefScreen.instance.screenVictory.gameObject.activeInHierarchy || GUIDebriefScreen.instance.gameObject.activeInHierarchy || GUIManual.isActive) {
            enable = false;
		}

        inGameUI.EnableUI(enable);
	}

    private bool CanEnterMainMenu() {
		bool allow = true;

		//Cant be ended
		if (GameManager.instance.gameEnded || GUIDebriefScreen.isActive || GUIConfirmationBox.isOpen || GameManager.instance.isLoading || GameManager.instance.victoryInProgress || GUIManual.isActive || GUIInGameRewardsPanel.isActive) {
			// Blocks the menu during end-of-game, debrief, dialogs, loading, victory, the manual
			// and the rewards panel.
			allow = false;
		}

		return allow;
	}

	//Main Menu Scene
	private void MainMenuSceneLogic() {
        if (MainMenuScene.instance == null) {
			return;
		}

        // The main menu scene's logic is driven from here rather than from its own Update.
        MainMenuScene.instance.UpdateLogic();
	}

	//Tooltip
	//-----------------------
	private void TooltipLogic() {
		UpdateHoverTooltipElement();

		//If hover tooltip changed, update it
		if (prevHoverTooltipElement != hoverTooltipElement) {
			// Pushes the new element to the tooltip, including null when nothing with a
			// TooltipElement is hovered.
			UpdateTooltip();

			prevHoverTooltipElement = hoverTooltipElement;
		}
	}

	public void UpdateTooltip() {
		if (tooltip) {
			tooltip.toolTipElement = hoverTooltipElement;
			tooltip.UpdateTooltip();
		}
	}

	private void UpdateHoverTooltipElement() {
		if (hoverObject == null) {
			// With nothing hovered, the tooltip element is cleared and the tooltip is updated to
			// empty.
			hoverTooltipElement = null;
		}
		else {
			hoverTooltipElement = hoverObject.GetComponent<TooltipElement>();
		}
	}

	//Take a World Space position and turn it into Canvas Space
	public static Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position) {
		// Scales the 0 to 1 viewport point to canvas size, then shifts by the pivot. A 1920x1080
		// canvas with pivot (0.5, 0.5) and viewport (0.75, 0.5) gives (1440, 540) - (960, 540) =
		// (480, 0).
		Vector2 screenPoint = (Vector2)camera.WorldToViewportPoint(position);
		
		screenPoint.x *= canvas.sizeDelta.x;
		screenPoint.y *= canvas.sizeDelta.y;
		
		screenPoint.x -= canvas.sizeDelta.x * canvas.pivot.x;
		screenPoint.y -= canvas.sizeDelta.y * canvas.pivot.y;
		
		return screenPoint;
	}

	public Vector3 WorldToCanvasPoint(Vector3 position) {
		Vector3 viewportPosition = Camera.main.WorldToViewportPoint(position);
		// Same mapping, but it assumes a centered pivot and keeps the viewport z, which is
		// negative for points behind the camera.
		Vector3 canvasSpace = new Vector3(viewportPosition.x*canvasRect.sizeDelta.x-(canvasRect.sizeDelta.x*0.5f),viewportPosition.y*canvasRect.sizeDelta.y-(canvasRect.sizeDelta.y*0.5f), viewportPosition.z);

		return canvasSpace;
	}

	//Take Canvas Space and turn it into Screen Space
	public static Vector2 CanvasToScreenPoint(Vector3 position) {
		// A null camera maps points for a screen-space overlay canvas. Subtracting y from
		// Screen.height moves the origin to the top-left, the layout OnGUI uses.
		Vector3 screenPoint = RectTransformUtility.WorldToScreenPoint(null, position);
		Vector2 screenSpace = new Vector2(screenPoint.x, Screen.height - screenPoint.y);

		return screenSpace;
	}

	//Convert rect transform to screen space
	public static Rect RectTransformToScreenSpace(RectTransform transform) {
		Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		// Produces a top-left-origin screen rect. With position (500, 300), size 100x50, pivot 0.5
		// and Screen.height 1080, y becomes 780, then x = 450 and y = 755.
		Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
		rect.x -= (transform.pivot.x * size.x);
		rect.y -= ((1.0f - transform.pivot.y) * size.y);

		return rect;
	}

	public static bool PositionIsInRectTrans(RectTransform rectTrans, Vector2 position) {
        if (rectTrans == null) {
            return false;
		}

        Vector3[] corners = new Vector3[4];
        rectTrans.GetWorldCorners(corners);
        // Corner 0 is bottom-left and corner 2 is top-right, so their difference is the rect's
        // width and height in world space.
        Rect rect = new Rect(corners[0], corners[2] - corners[0]);

        return rect.Contains(position);
    }

#region GUI Hovers
    //Hover Objects
	private void HoverObjectLogic() {
		//Topmost UI object under the pointer
		if (eventSystem) {
			List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
			eventSystem.RaycastAll(new UnityEngine.EventSystems.PointerEventData(eventSystem) { position = Input.mousePosition }, results);
			// RaycastAll returns hits sorted front to back, so the first one is the topmost UI
			// element.
			hoverObject = results.Count > 0 ? results[0].gameObject : null;
		}

		//Remove inactive hover object
		if (hoverObject != null && !hoverObject.gameObject.activeInHierarchy) {
			// A hit on an object that is not active in the hierarchy is ignored.
			hoverObject = null;
		}

		//Squad Banner
		HoverSquadBannerLogic();
	}

	private void HoverSquadBannerLogic() {
		//Null if hover object is null
		if (hoverObject == null) {
			hoverSquadBanner = null;
			return;
		}

		// Becomes null when the hovered object has no GUISquadBanner.
		hoverSquadBanner = hoverObject.GetComponent<GUISquadBanner>();
	}
#endregion
#region GUI Realtime Updates
	//Forcibly update all squad banners
	public void UpdateAllSquadBanners() {
		foreach(GUISquadBanner banner in allSquadBanners) {
			if (banner) {
				// Forces each banner's Update at once instead of waiting for the frame loop.
				banner.Update();
			}
		}
	}

	//Squad banner sorting
	private void SquadBannerSortLogic() {
		//No squads
		if (allSquadBanners.Count <= 0) {
			// With no banners, the timer is not advanced.
			return;
		}

		//Sort timer
		if (squadBannerSortTimer > 0) {
			squadBannerSortTimer -= Time.deltaTime;
		}
		else {
			// Re-sorts every 0.25 seconds rather than every frame.
			squadBannerSortTimer = 0.25f;

			//Remove null squads
			allSquadBanners.RemoveAll(obj => obj==null || obj.squad==null);

			if (allSquadBanners.Count > 0) {
				//Sort by depth, from camera
				allSquadBanners = allSquadBanners.OrderByDescending(obj => VectorTools.FlatDistance(obj.squad.myTransform.position, CameraControl.instance.myTransform.position)).ToList();

				// Banners are ordered farthest first, so nearer squads get higher sibling indices
				// and are drawn on top.
				for (int i=0; i < allSquadBanners.Count; i++) {
					GUISquadBanner banner = allSquadBanners[i];
					banner.transform.SetSiblingIndex(i);
				}
			}
		}
	}

	//Neutral Camp Updates
    public void UpdateAllNeutralCampBanners()
    {
        // Removes destroyed banners first, then forces each remaining banner's Update.
        allNeutralCampBanners.RemoveAll(obj => obj == null);

        foreach(GUINeutralCampBanner banner in allNeutralCampBanners) {
			if (banner) {
				banner.Update();
			}
		}
    }

#endregion

	//Over GUI Logic
	//------------------
	private void OverGUILogic() {
		bool overGUI = false;

		// An open confirmation box counts as pointer-over-GUI even when the pointer is elsewhere.
		if (GUIConfirmationBox.isOpen) {
			overGUI = true;
		}

		if (eventSystem) {
			if (eventSystem.IsPointerOverGameObject()) {
				overGUI = true;
			}
		}

		isOverGUI = overGUI;
	}

	//Box select
	private void OnGUI() {
		if (ControlManager.instance.isBoxSelecting) {
			bool enabled = true;
			Rect boxSelectRect = ControlManager.instance.boxSelectRect;

			// Hidden only when both sides are under 1 pixel, so a thin line still draws.
			if (boxSelectRect.height < 1 && boxSelectRect.width < 1) {
				enabled = false;
			}

			if (enabled) {
				GUI.Box(boxSelectRect, string.Empty, boxSelectStyle);
			}
		}
	}

	//Clear GUI
	public void ClearUI() {
		// Resets shared GUI panels and logs, skipping panels that have no instance.
		ClearResourceDepositIndicators();

		if (Minimap.instance) {
            Minimap.instance.ClearMinimap();
        }

        if (GUIMapOptionsPanel.instance) {
            GUIMapOptionsPanel.instance.Reset();
		}

        if (GUIHeroStatusPanel.instance) {
			GUIHeroStatusPanel.instance.ClearElements();
		}

        if (GUIKeepStatusPanel.instance) {
			GUIKeepStatusPanel.instance.StopFlash();
		}

		GUIMessageLog.ClearMessages();
	}
}
