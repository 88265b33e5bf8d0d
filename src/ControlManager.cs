/*
 * Each frame Update drops destroyed selections and stops early while the game is stopped.
 * Otherwise it reads mouse presses only when the pointer is not over GUI and hands them to either
 * the action path or the tactical path. In tactical mode one tool runs per frame, chosen in this
 * order: ability casting, building ghost, battle-tester squad, land clearing, and otherwise
 * selection plus orders. Hover fields are cleared and refilled each frame before any tool reads
 * them. EnterTacticalControlMode and EnterActionControlMode disarm every tool and swap the
 * tactical and action UI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's hands: hover, selection, squad orders, building placement, clearing land, ability
/// aiming, battle-tester spawning, and the switch between tactical and action mode.
/// </summary>
public class ControlManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first ControlManager to wake; any later copy destroys itself in Awake.
    /// </summary>
    public static ControlManager instance;

    /// <summary>
    /// Decides whether Update runs ActionModeLogic or TacticalModeLogic; change it only through the
    /// Enter methods so the tools and UI stay in step.
    /// </summary>
    public ControlMode controlMode = ControlMode.TacticalMode;

    //- Selection and hover
    public List<Squad> selectedSquads = new List<Squad>();
    /// <summary>
    /// Cleared by most squad selections, and by Update once the building is destroyed.
    /// </summary>
    public Building selectedBuilding;
    /// <summary>
    /// In tactical mode this is refilled each frame by HoverLogic, first from a hovered squad
    /// banner and then from a raycast under the mouse.
    /// </summary>
    public Squad hoverSquad;
    public WorldMapTile hoverTile;
    public Building hoverBuilding;
    public NeutralCamp hoverNeutralCamp;
    public InteractObject hoverInteractObject;
    /// <summary>
    /// Recomputed each Update as the living, player-controllable leader of a single selected
    /// Defender squad, else null; the mode toggle takes over this character.
    /// </summary>
    public Character targetControlCharacter;

    public bool isBoxSelecting;
    /// <summary>
    /// Only meaningful while isBoxSelecting is set; SelectLogic builds it by flipping mouse y
    /// against Screen.height.
    /// </summary>
    public Rect boxSelectRect; // GUI space: y grows downwards
    /// <summary>
    /// Passed to CommandAttack, and turns each move order into an attack-move after CommandMove.
    /// </summary>
    public bool holdAttackMove;

    //- Placement, clearing, casting
    public Building currentConstructBuilding;
    /// <summary>
    /// This tool runs only when no cast, ghost or battle-tester squad is armed, because
    /// TacticalModeLogic checks those first.
    /// </summary>
    public bool clearLandMode;
    /// <summary>
    /// A prefab, not a live squad: BattleTesterLogic instantiates a copy of it on each left click.
    /// </summary>
    public Squad currentBattleTesterSquad;
    public Team battleTesterPlaceTeam = Team.Defender;
    /// <summary>
    /// Non-null while an ability is being aimed; CastLogic runs for it in both modes.
    /// </summary>
    public AbilityScript castAbility;
    /// <summary>
    /// Written by every CastLogic frame: the ground point, clamped to cast range in action mode.
    /// </summary>
    public Vector3 targetCastPosition;

    /// <summary>
    /// Rebuilt from scratch each frame by HighlightLogic, and left empty outside tactical mode.
    /// </summary>
    public List<Building> highlightBuildings = new List<Building>();

    //- Inspector
    public LayerMask groundMask;
    public LayerMask obstacleMask;
    public BuildingGridHighlight buildingGridHighlightPrefab;
    public Transform buildingGridHolder;
    public Color buildValid = new Color(0f, 1f, 0f, 0.5f);
    public Color buildInvalid = new Color(1f, 0f, 0f, 0.5f);
    public Color buildPlaced = new Color(1f, 1f, 1f, 0.5f);
    public SquadRangedDistanceIndicator squadRangedDistanceIndicatorPrefab;
    public CharacterSelectionIndicator characterSelectionIndicatorFab;
    public CommandMarker commandMarker;
    public BattleTesterPlacePointer battleTesterPlacePointer;
    public Transform castRangeIndicator;
    /// <summary>
    /// Largest distance from the player to the ray's hit point at which an InteractObject counts as
    /// hovered.
    /// </summary>
    public float interactDistance = 4f;
    /// <summary>
    /// World units between neighbouring squads in a row, and between rows, in CommandLogic.
    /// </summary>
    public float formationSpacing = 10f;

    /// <summary>
    /// Screen position of the left press, in Input space, where y grows upwards.
    /// </summary>
    Vector2 boxStart;
    bool leftPressed; // a left press that began over the world and has not been released yet

    //-

    void Awake()
    {
        // Keeps the first instance across scene loads and destroys any later one.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // Projectile reads each mask as a single layer.
        if (groundMask.value == 0) groundMask = LayerMask.GetMask("Ground");
        if (obstacleMask.value == 0) obstacleMask = LayerMask.GetMask("Obstacle");
    }

    void Update()
    {
        // Destroyed squads compare equal to null in Unity, so they are dropped before anything
        // indexes the list.
        selectedSquads.RemoveAll(s => s == null);
        if (selectedBuilding != null && selectedBuilding.status.isDestroyed) selectedBuilding = null;

        // While stopped, any half-done drag is dropped and hovers are cleared, so no gesture
        // resumes midway when play continues.
        if (GameManager.instance.gameStopped)
        {
            isBoxSelecting = false;
            leftPressed = false;
            ClearHovers();
            ShowPointer(false);
            return;
        }

        // The build panel is hidden during attacks, so nothing may stay armed from it.
        if (InvasionManager.instance.attackInProgress && !GameManager.instance.battleTesterMode)
        {
            CancelConstruction();
            clearLandMode = false;
        }

        holdAttackMove = Input.GetKey(KeyCode.LeftControl);

        // Leaving action mode always works, but entering it uses the target found in the previous
        // frame, since UpdateTargetControlCharacter runs after this check.
        if (InputManager.KeyDown(InputFunction.ToggleControlMode))
        {
            if (controlMode == ControlMode.ActionMode)
            {
                EnterTacticalControlMode();
            }
            else if (targetControlCharacter != null)
            {
                EnterActionControlMode(targetControlCharacter);
            }
        }

        UpdateTargetControlCharacter();

        // A press that starts over GUI never reaches the world; lmb and rmb are true only on the
        // frame of the press.
        bool world = !GameGUI.instance.isOverGUI;
        bool lmb = world && Input.GetMouseButtonDown(0);
        bool rmb = world && Input.GetMouseButtonDown(1);

        if (controlMode == ControlMode.ActionMode)
        {
            ActionModeLogic(lmb, rmb);
        }
        else
        {
            TacticalModeLogic(world, lmb, rmb);
        }

        HighlightLogic();
    }

    //- Modes

    public void EnterTacticalControlMode()
    {
        Character player = EntityManager.instance.player;
        if (player != null)
        {
            // The character stops taking input and, if it is still alive, its squad becomes the
            // only selection.
            if (player.playerControl) player.playerControl.EnableControl(false);
            if (player.status.isAlive && player.squad) SelectSingleSquad(player.squad);
        }
        EntityManager.instance.player = null;
        controlMode = ControlMode.TacticalMode;

        // Every armed tool and drag state is dropped so tactical mode starts idle.
        ResetCasting();
        CancelConstruction();
        currentBattleTesterSquad = null;
        clearLandMode = false;
        isBoxSelecting = false;
        leftPressed = false;
        ClearHovers();
        selectedSquads.RemoveAll(s => s == null);

        GameGUI.instance.actionUI.gameObject.SetActive(false);
        GameGUI.instance.tacticalUI.EnableUI(true);
    }

    void EnterActionControlMode(Character c)
    {
        // Dead characters and characters without a playerControl are refused, and the mode stays
        // unchanged.
        if (c == null || !c.status.isAlive || c.playerControl == null) return;

        ResetCasting();
        CancelConstruction();
        clearLandMode = false;
        isBoxSelecting = false;
        leftPressed = false;

        controlMode = ControlMode.ActionMode;
        EntityManager.instance.player = c;
        c.playerControl.EnableControl(true);
        CameraActionTarget.instance.UpdateFollowPositionInstant();

        // The selection becomes exactly the controlled character's squad.
        selectedBuilding = null;
        selectedSquads.Clear();
        selectedSquads.Add(c.squad);
        ClearHovers();
        ShowPointer(false);

        GameGUI.instance.tacticalUI.EnableUI(false);
        GameGUI.instance.actionUI.gameObject.SetActive(true);
        GameGUI.instance.actionUI.UpdateUI();
    }

    void UpdateTargetControlCharacter()
    {
        targetControlCharacter = null;
        // Only a single selected Defender squad qualifies, even in battle-tester mode when another
        // team is the controllable one.
        if (selectedSquads.Count != 1 || selectedSquads[0].team != Team.Defender) return;
        Character leader = selectedSquads[0].leader;
        if (leader != null && leader.status.isAlive && leader.playerControl) targetControlCharacter = leader;
    }

    //- Public helpers

    public void SelectSingleSquad(Squad s)
    {
        selectedSquads.Clear();
        if (s != null) selectedSquads.Add(s);
        selectedBuilding = null;
        // Selecting a squad the player cannot control is silent.
        if (s != null && IsControllable(s)) s.PlayConfirmationSound(ConfirmationSoundType.Select);
    }

    public Vector3 GetMouseGroundPosition()
    {
        Camera cam = Camera.main;
        if (cam == null) return Vector3.zero;

        // Action mode aims with the crosshair at the screen centre.
        Vector3 screenPos = controlMode == ControlMode.ActionMode ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) : Input.mousePosition;
        Ray ray = cam.ScreenPointToRay(screenPos);
        RaycastHit hit;
        // The ray hits only the ground layer, so units and buildings under the cursor do not lift
        // the point.
        if (Physics.Raycast(ray, out hit, 1000f, groundMask))
        {
            return hit.point;
        }
        // Without a ground collider under the cursor, fall back to the flat ground plane.
        float dist;
        // Keeps the same 1000-unit reach as the physics ray; a ray that never meets the plane
        // within reach gives Vector3.zero.
        if (new Plane(Vector3.up, Vector3.zero).Raycast(ray, out dist) && dist <= 1000f)
        {
            return ray.GetPoint(dist);
        }
        return Vector3.zero;
    }

    public void UpdateConstructionBuilding()
    {
        Building ghost = currentConstructBuilding;
        if (ghost == null) return;

        // The ghost's tile is kept in step even when it is null, so a later placement check sees
        // no tile.
        ghost.currentTile = hoverTile;
        if (hoverTile == null)
        {
            // Off the map the ghost is hidden together with its grid highlights, instead of
            // staying at its last tile.
            ghost.gameObject.SetActive(false);
            ghost.ClearGridHighlights();
            return;
        }
        ghost.gameObject.SetActive(true);
        ghost.transform.position = hoverTile.position;
        // Runs the placement check every frame so the grid highlight follows the cursor; the click
        // in ConstructionLogic runs it again with different flags.
        ghost.CanPlaceBuilding(true, false, false);
        ghost.RefreshGridHighlight();
    }

    public void ResetCasting()
    {
        castAbility = null;
        if (castRangeIndicator) castRangeIndicator.gameObject.SetActive(false);
    }

    public void EnterClearLandMode(bool on)
    {
        // Turning the mode off leaves other tools alone; turning it on disarms the ghost, the
        // battle-tester squad and casting.
        clearLandMode = on;
        if (!on) return;
        CancelConstruction();
        currentBattleTesterSquad = null;
        ResetCasting();
    }

    public bool SelectedSquadsAreRanged()
    {
        // False for an empty selection, and false as soon as any selected squad is not ranged.
        return selectedSquads.Count > 0 && selectedSquads.All(s => s != null && s.traits.isRanged);
    }

    //- Tactical

    void TacticalModeLogic(bool world, bool lmb, bool rmb)
    {
        // Hovers are refreshed before any tool reads them this frame.
        HoverLogic(world);
        // Any armed tool cancels a drag selection in progress.
        if (castAbility != null || currentConstructBuilding != null || currentBattleTesterSquad != null || clearLandMode)
        {
            isBoxSelecting = false;
            leftPressed = false;
        }

        bool placingSquad = false;
        if (castAbility != null)
        {
            CastLogic(lmb, rmb);
        }
        else if (currentConstructBuilding != null)
        {
            ConstructionLogic(lmb, rmb);
        }
        else if (currentBattleTesterSquad != null)
        {
            placingSquad = true;
            BattleTesterLogic(world, lmb, rmb);
        }
        else if (clearLandMode)
        {
            ClearLandLogic(lmb, rmb);
        }
        else
        {
            SelectLogic(world);
            // Orders also go through squad banners and the minimap, which count as GUI.
            bool overMinimap = Minimap.instance && Minimap.instance.overMinimap;
            // Reads the raw right button, not rmb, because rmb is false whenever the cursor is
            // over GUI such as the minimap or a banner.
            if (Input.GetMouseButtonDown(1) && (world || overMinimap || hoverSquad != null))
            {
                CommandLogic(world);
            }
        }
        if (!placingSquad) ShowPointer(false);

        // Control-group keys work whichever tool is armed.
        GroupLogic();
    }

    void HoverLogic(bool world)
    {
        ClearHovers();
        GUISquadBanner banner = GameGUI.instance.hoverSquadBanner;
        // A hovered banner takes priority over the world raycast, and it works even when the
        // cursor is over GUI.
        if (banner) hoverSquad = banner.squad;
        if (!world) return;

        hoverTile = WorldMapManager.instance.GetTileAtPosition(GetMouseGroundPosition());
        if (hoverSquad == null) hoverSquad = GetSquadUnderMouse();

        // While a ghost or squad is being placed, buildings and camps are not hovered, so a click
        // cannot select them.
        if (hoverTile == null || currentConstructBuilding != null || currentBattleTesterSquad != null) return;
        Building b = hoverTile.building;
        // Only placed buildings that are still standing count as hovered.
        if (b != null && b.status.placed && !b.status.isDestroyed) hoverBuilding = b;
        hoverNeutralCamp = hoverTile.neutralCamp;
    }

    Squad GetSquadUnderMouse()
    {
        Camera cam = Camera.main;
        if (cam == null) return null;
        // Hits are sorted nearest first, since RaycastAll gives no set order. The first living
        // character with a squad wins, whether it is hit directly or through its hit box.
        foreach (RaycastHit hit in Physics.RaycastAll(cam.ScreenPointToRay(Input.mousePosition), 1000f).OrderBy(h => h.distance))
        {
            Character c = hit.collider.GetComponent<Character>();
            if (c == null)
            {
                CharacterHitBox box = hit.collider.GetComponent<CharacterHitBox>();
                if (box) c = box.character;
            }
            if (c != null && c.status.isAlive && c.squad != null) return c.squad;
        }
        return null;
    }

    void ClearHovers()
    {
        hoverSquad = null;
        hoverTile = null;
        hoverBuilding = null;
        hoverNeutralCamp = null;
        hoverInteractObject = null;
    }

    /// <summary>
    /// The player's own side; in the battle tester, the side currently being placed.
    /// </summary>
    bool IsControllable(Squad s)
    {
        // For example, with battleTesterMode on and battleTesterPlaceTeam set to another team,
        // Defender squads are not controllable.
        return s != null && s.team == (GameManager.instance.battleTesterMode ? battleTesterPlaceTeam : Team.Defender);
    }

    void CastLogic(bool lmb, bool rmb)
    {
        Character caster = castAbility.character;
        // A caster that dies or is destroyed during aiming disarms the ability.
        if (caster == null || !caster.status.isAlive)
        {
            ResetCasting();
            return;
        }

        Vector3 pos = GetMouseGroundPosition();
        if (controlMode == ControlMode.ActionMode)
        {
            Vector3 from = caster.myTransform.position;
            // For example, with castRange 10, the caster at the origin and the ground point 25
            // units away, the target lands 10 units out along the same line.
            pos = from + Vector3.ClampMagnitude(pos - from, castAbility.castRange);
        }
        if (castAbility.targetGetNavPos) pos = CharacterAI.GetNavPos(pos);
        targetCastPosition = pos;

        if (castRangeIndicator)
        {
            castRangeIndicator.gameObject.SetActive(!castAbility.hideRangeIndicator);
            castRangeIndicator.position = caster.myTransform.position;
            // The scale is the diameter, castRange times 2.
            castRangeIndicator.localScale = Vector3.one * castAbility.castRange * 2f;
        }

        if (lmb)
        {
            castAbility.targetPosition = targetCastPosition;
            // The controlled character casts at once; any other caster gets its order through its
            // squad.
            if (caster.isPlayer)
            {
                castAbility.Cast();
            }
            else if (caster.squad)
            {
                // The squad AI walks into range before casting.
                caster.squad.CommandCast(castAbility);
                caster.squad.PlayConfirmationSound(ConfirmationSoundType.Attack);
            }
            // Both branches disarm the ability after a single cast.
            ResetCasting();
        }
        else if (rmb)
        {
            ResetCasting();
        }
    }

    void ConstructionLogic(bool lmb, bool rmb)
    {
        Building ghost = currentConstructBuilding;
        // The ghost rotates before the position refresh, so this frame's placement check uses the
        // new facing.
        if (InputManager.KeyDown(InputFunction.RotateBuilding) && !ghost.noRotate)
        {
            ghost.transform.Rotate(new Vector3(0, 1, 0), 90);
        }
        UpdateConstructionBuilding();

        // The full placement check runs only on a click; if it fails, the ghost stays armed.
        if (lmb && hoverTile != null && ghost.CanPlaceBuilding(true, true, true))
        {
            // Undo refunds the full cost.
            TownManager.instance.resources.AddResourceData(ghost.stats.constructionCost, true);
            // PlaceBuilding makes the next ghost itself; roads keep theirs.
            ghost.PlaceBuilding(hoverTile, true);
            // Roads stay the ghost and are never placed, so only a placed building can be undone.
            ghost.status.canUndo = ghost.status.placed && !ghost.noUndo;
        }
        else if (rmb)
        {
            CancelConstruction();
        }
    }

    void CancelConstruction()
    {
        // The ghost is a scene object, so cancelling destroys it rather than only dropping the
        // reference.
        if (currentConstructBuilding != null) Destroy(currentConstructBuilding.gameObject);
        currentConstructBuilding = null;
    }

    void BattleTesterLogic(bool world, bool lmb, bool rmb)
    {
        Vector3 pos = GetMouseGroundPosition();
        Quaternion rot = Quaternion.identity;
        if (battleTesterPlacePointer)
        {
            Transform t = battleTesterPlacePointer.transform;
            t.position = pos;
            // Each press turns the pointer 45 degrees, and the squad spawns with that rotation.
            if (InputManager.KeyDown(InputFunction.RotateBuilding)) t.Rotate(new Vector3(0, 1, 0), 45);
            rot = t.rotation;
        }
        ShowPointer(world);

        if (lmb)
        {
            // Stays armed so the same squad can be placed again.
            Squad squad = Instantiate(currentBattleTesterSquad, CharacterAI.GetNavPos(pos), rot);
            squad.team = battleTesterPlaceTeam;
        }
        else if (rmb)
        {
            currentBattleTesterSquad = null;
            ShowPointer(false);
        }
    }

    void ShowPointer(bool show)
    {
        // SetActive is called only when the state actually differs.
        if (battleTesterPlacePointer && battleTesterPlacePointer.gameObject.activeSelf != show)
        {
            battleTesterPlacePointer.gameObject.SetActive(show);
        }
    }

    void ClearLandLogic(bool lmb, bool rmb)
    {
        if (rmb)
        {
            EnterClearLandMode(false);
            return;
        }
        if (!lmb) return;

        if (hoverBuilding != null)
        {
            // A protected building uses up the click without falling through to the deposit check.
            if (hoverBuilding.noClear) return;
            hoverBuilding.SalvageCost(true);
            hoverBuilding.DestroyBuildingEffect();
            hoverBuilding.DestroyBuilding();
            hoverBuilding = null;
        }
        else if (hoverTile != null && hoverTile.resourceDeposit != null && hoverTile.resourceDeposit.canBeCleared)
        {
            hoverTile.resourceDeposit.DestroyDeposit();
            Minimap.instance.UpdateResourceMap();
        }
    }

    void SelectLogic(bool world)
    {
        Vector2 mouse = Input.mousePosition;
        // Squad banners are GUI, yet a click on one selects its squad.
        if ((world || GameGUI.instance.hoverSquadBanner != null) && Input.GetMouseButtonDown(0))
        {
            boxStart = mouse;
            leftPressed = true;
        }
        if (!leftPressed) return;

        // A drag of more than 4 pixels from the press turns the click into a box select, and it
        // never turns back during that press.
        if (!isBoxSelecting && (mouse - boxStart).magnitude > 4f) isBoxSelecting = true;
        if (isBoxSelecting)
        {
            // For example, with Screen.height 1080, a press at y 900 and the mouse at y 700, the
            // rect runs from GUI y 180 to GUI y 380.
            boxSelectRect = Rect.MinMaxRect(Mathf.Min(boxStart.x, mouse.x), Screen.height - Mathf.Max(boxStart.y, mouse.y),
                                            Mathf.Max(boxStart.x, mouse.x), Screen.height - Mathf.Min(boxStart.y, mouse.y));
        }

        // Checking the held state as well finishes a press whose release frame was not seen here.
        if (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0))
        {
            leftPressed = false;
            if (isBoxSelecting)
            {
                BoxSelect();
                isBoxSelecting = false;
            }
            else
            {
                ClickSelect();
            }
        }
    }

    /// <summary>
    /// Picks squads by their banners rather than by world units, and only squads the player can
    /// control.
    /// </summary>
    void BoxSelect()
    {
        // IsInBoxSelect only answers while isBoxSelecting is still set.
        List<Squad> taken = GameGUI.instance.allSquadBanners
            .Where(b => b != null && b.squad != null && IsControllable(b.squad) && b.IsInBoxSelect())
            .Select(b => b.squad).ToList();

        // Without Left Shift the box replaces the selection. With it, uncontrollable squads are
        // still dropped and the new ones are appended without duplicates.
        if (!Input.GetKey(KeyCode.LeftShift)) selectedSquads.Clear();
        selectedSquads.RemoveAll(s => !IsControllable(s));
        foreach (Squad s in taken)
        {
            if (!selectedSquads.Contains(s)) selectedSquads.Add(s);
        }
        if (taken.Count > 0)
        {
            selectedBuilding = null;
            taken[0].PlayConfirmationSound(ConfirmationSoundType.Select);
        }
    }

    void ClickSelect()
    {
        bool shift = Input.GetKey(KeyCode.LeftShift);
        if (hoverSquad != null)
        {
            // Shift-click toggles a controllable squad in or out; a shift-click on any other squad
            // falls through to a plain single select.
            if (shift && IsControllable(hoverSquad))
            {
                selectedSquads.RemoveAll(s => !IsControllable(s));
                if (selectedSquads.Contains(hoverSquad))
                {
                    selectedSquads.Remove(hoverSquad);
                }
                else
                {
                    selectedSquads.Add(hoverSquad);
                    selectedBuilding = null;
                    hoverSquad.PlayConfirmationSound(ConfirmationSoundType.Select);
                }
            }
            else
            {
                // Enemies can be selected to look at them.
                SelectSingleSquad(hoverSquad);
            }
        }
        else if (hoverBuilding != null)
        {
            // Selecting a building replaces any selected squads.
            selectedSquads.Clear();
            // TacticalUI opens the HUD only when it is closed, so a switch between buildings is done here.
            GUIBuildingHud hud = GUIBuildingHud.instance;
            if (hud && hud.gameObject.activeSelf && hud.building != hoverBuilding) hud.OpenHud(hoverBuilding);
            selectedBuilding = hoverBuilding;
        }
        else if (!shift)
        {
            // A plain click on empty ground deselects everything, while Shift keeps the selection.
            selectedSquads.Clear();
            selectedBuilding = null;
        }
    }

    void CommandLogic(bool world)
    {
        // Enemy squads in the selection, which are there only to be looked at, get no orders.
        List<Squad> squads = selectedSquads.Where(IsControllable).ToList();
        if (squads.Count == 0) return;
        Squad target = hoverSquad;

        // Whether the target is an enemy is judged from the first squad's team.
        if (target != null && Character.IsEnemyTeam(squads[0].team, target.team))
        {
            // For ranged squads the held key turns the volley into a melee charge.
            foreach (Squad s in squads) s.CommandAttack(target, holdAttackMove);
            squads[0].PlayConfirmationSound(ConfirmationSoundType.Attack);
            ShowMarker(target.myTransform.position, Color.red);
            return;
        }
        // A friendly squad that is not already selected gets followed; right-clicking a selected
        // one falls through to a move order.
        if (target != null && !selectedSquads.Contains(target))
        {
            foreach (Squad s in squads) s.CommandFollow(target);
            squads[0].PlayConfirmationSound(ConfirmationSoundType.Move);
            return;
        }

        Vector3 pos;
        if (world)
        {
            pos = GetMouseGroundPosition();
        }
        else
        {
            WorldMapTile tile = Minimap.instance ? Minimap.instance.GetHoverTile() : null;
            if (tile == null) return;
            pos = tile.position;
        }

        // Rows of up to four squads, across the direction of travel.
        Vector3 centroid = Vector3.zero;
        foreach (Squad s in squads) centroid += s.myTransform.position;
        centroid /= squads.Count;
        Vector3 forward = pos - centroid;
        forward.y = 0;
        // A target almost on the centroid gives no usable direction, so world forward is used
        // instead.
        forward = forward.sqrMagnitude > 0.01f ? forward.normalized : Vector3.forward;
        // right is forward turned 90 degrees clockwise, seen from above.
        Vector3 right = new Vector3(forward.z, 0, -forward.x);
        // Sorting by sideways position keeps squads from crossing paths on the way to their slots.
        squads = squads.OrderBy(s => Vector3.Dot(s.myTransform.position - centroid, right)).ToList();

        for (int i = 0; i < squads.Count; i++)
        {
            int row = i / 4;
            // For example, 6 squads form rows of 4 and 2. In the second row, i = 4 and i = 5 have
            // inRow 2, so they sit half a spacing to each side and one spacing back.
            int inRow = Mathf.Min(4, squads.Count - row * 4);
            Vector3 offset = right * ((i % 4 - (inRow - 1) / 2f) * formationSpacing) - forward * (row * formationSpacing);
            squads[i].CommandMove(CharacterAI.GetNavPos(pos + offset));
            // CommandMove resets the command, so attack-move is set after it.
            if (holdAttackMove) squads[i].command.attackMove = true;
        }
        squads[0].PlayConfirmationSound(ConfirmationSoundType.Move);
        ShowMarker(pos, Color.green);
    }

    void ShowMarker(Vector3 pos, Color color)
    {
        if (commandMarker) commandMarker.ShowMarker(pos, color);
    }

    void GroupLogic()
    {
        // Values below 1 mean no group key this frame, since group 0 marks an ungrouped squad.
        int group = NumericKey.pressNumbericKey;
        if (group < 1) return;

        // Control plus a number reassigns the group: selected controllable squads join it, and
        // every other squad leaves it.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            foreach (Squad s in EntityManager.instance.allSquads)
            {
                if (s == null) continue;
                if (selectedSquads.Contains(s) && IsControllable(s)) s.stats.selectionGroup = group;
                else if (s.stats.selectionGroup == group) s.stats.selectionGroup = 0;
            }
            return;
        }

        // Recalling an empty group leaves the selection untouched.
        List<Squad> members = EntityManager.instance.allSquads.Where(s => s != null && IsControllable(s) && s.stats.selectionGroup == group).ToList();
        if (members.Count == 0) return;
        selectedSquads.Clear();
        selectedSquads.AddRange(members);
        selectedBuilding = null;
        members[0].PlayConfirmationSound(ConfirmationSoundType.Select);
    }

    /// <summary>
    /// Houses served by the focused service building are tinted through their highlightRend.
    /// </summary>
    void HighlightLogic()
    {
        highlightBuildings.Clear();
        if (controlMode != ControlMode.TacticalMode) return;
        // The focus is chosen in this order: the ghost being placed, then the selected building,
        // then the hovered one.
        Building focus = currentConstructBuilding != null ? currentConstructBuilding : selectedBuilding != null ? selectedBuilding : hoverBuilding;
        if (focus == null || focus.stats.service == BuildingServiceType.None) return;
        // Only the ghost needs its job tiles refreshed, because it moves with the cursor.
        if (focus == currentConstructBuilding) focus.UpdateJobTiles();

        foreach (Building b in EntityManager.instance.allBuildings)
        {
            // Only placed buildings with housing can be highlighted.
            if (b != null && b.status.placed && b.housingScript != null && b.IsInServiceRange(focus)) highlightBuildings.Add(b);
        }
    }

    //- Action

    void ActionModeLogic(bool lmb, bool rmb)
    {
        ClearHovers();
        ShowPointer(false);
        // Casting still runs in action mode, where CastLogic clamps the aim to the caster's range.
        if (castAbility != null) CastLogic(lmb, rmb);

        Character player = EntityManager.instance.player;
        Camera cam = Camera.main;
        if (player == null || !player.status.isAlive || cam == null) return;

        // Interaction is aimed with the crosshair at the screen centre, nearest hit first.
        Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
        foreach (RaycastHit hit in Physics.RaycastAll(ray, 1000f).OrderBy(h => h.distance))
        {
            InteractObject obj = hit.collider.GetComponent<InteractObject>();
            // The distance is measured to the hit point, not to the object's origin.
            if (obj != null && Vector3.Distance(hit.point, player.myTransform.position) <= interactDistance && obj.CanInteract(player))
            {
                hoverInteractObject = obj;
                break;
            }
        }
        if (hoverInteractObject == null) return;

        hoverInteractObject.Hovering();
        // Hovering is signalled every frame; pressing E performs the interaction.
        if (Input.GetKeyDown(KeyCode.E)) player.charAct.InteractWithObject(hoverInteractObject);
    }
}
