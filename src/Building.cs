/*
 * Drives one placed or still-being-placed building on a tile grid: where it sits, the tiles it
 * claims, its upkeep each frame, and its removal. A new building begins as a construction copy
 * made by InstantiateForConstruction and checked with CanPlaceBuilding. PlaceBuilding then works
 * out its occupied, surrounding, job and territory tiles and claims those tiles, clearing out any
 * older building on them. After that, Update runs the per-frame logic for undo, worker respawn,
 * destruction, the task queue, healing, UI indicators and ambient sound. Removal goes through Raze
 * or DestroyBuilding, and OnDestroy releases the tiles, UI elements and wall links. Several
 * virtual hooks are reached through buildingScript, so a subclass component can override the steps
 * of placement, the worker, walls and disabling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MapNavKit;
using UnityEngine;
using UnityEngine.AI;

public class Building : MonoBehaviour
{
    //A building's information
    public string ID;
    /// <summary>
    /// Each Building component below is shared by a construction copy and a placed instance. The
    /// status.placed flag tells the two apart.
    /// </summary>
    public BuildingType typeReference;
    public string buildingName;
    public string description;
    public Sprite icon;
    public GameObject buildingModel;
    public List<GameObject> modelVariations = new List<GameObject>();
    public MeshRenderer highlightRend;

    //Stats and statuses
    public BuildingStats stats;
    /// <summary>
    /// Holds placed, isDestroyed, isDisabled and canUndo. The Update sub-steps read these flags to
    /// decide whether each one runs.
    /// </summary>
    public BuildingStatus status;
    /// <summary>
    /// When true, Init keeps the health and ID already set rather than resetting them, and
    /// WorkerCheck keeps the worker where it was instantiated.
    /// </summary>
    public bool isLoaded; //Used for loading, spawned from data

    //This building's task data
    public BuildingTaskData taskData;

    //Upgrade data for this building
    public BuildingUpgradeData upgradeData;

    /// <summary>
    /// Every tile calculation starts from this tile. GetOccuppyingTiles steps right and backwards
    /// from it, and HasRoadConnection uses it as a path endpoint.
    /// </summary>
    public WorldMapTile currentTile; //The position of this building in the world. This is the BOTTOM LEFT position of the building (facing north)
    public BuildingTileSize tileSize;
    public List<Transform> occupyingTilePositions = new List<Transform>(); //The world map positions this building occupies (odd shaped buildings)
    public List<WorldMapTile> occupyingTiles = new List<WorldMapTile>(); //The tiles this building occupies in the world
    public List<WorldMapTile> surroundingTiles = new List<WorldMapTile>(); //The tiles the building is surrounded by
    public List<WorldMapTile> jobTiles = new List<WorldMapTile>(); //The tiles the building occupies from its job range
    public List<WorldMapTile> territoryTiles = new List<WorldMapTile>(); //The territory tiles this building occupies
    public List<Collider> attackColliders = new List<Collider>();
    /// <summary>
    /// Falls back to currentTile until UpdateCenterTile has found a tile under the footprint's
    /// center, so the value is non-null whenever currentTile is set.
    /// </summary>
    public WorldMapTile centerTile //Get the center tile of this building, calculated on loading occupying tiles
    {
        get
        {
            if (_centerTile)
            {
                return _centerTile;
            }
            else
            {
                return currentTile;
            }
        }
    } 
    /// <summary>
    /// Set only by UpdateCenterTile, which runs at the end of UpdateOccupyingTiles.
    /// </summary>
    WorldMapTile _centerTile;
    /// <summary>
    /// Workers spawn here and deposit paths are measured to here. Without an entrance transform it
    /// is the building's root position, which is the anchor tile once the building is placed.
    /// </summary>
    public Vector3 entrancePosition
    {
        get
        {
            if (entranceTrans != null)
            {
                return entranceTrans.position;
            }
            return myTransform.position;
        }
    }
    /// <summary>
    /// Used for pings, message-log locations, the destruction sound and ambient sound.
    /// Repositioning centerTrans on placement changes what this returns.
    /// </summary>
    public Vector3 centerPosition
    {
        get
        {
            if (centerTrans != null)
            {
                return centerTrans.position;
            }
            return myTransform.position;
        }
    }
    public BuildingJobRangeIndicator jobRangeIndicator; //The indicator that shows the job range
    public bool ignoreTerritory; //Can this building be built even if the tiles are not in a territory?
    public bool meetsConstructionRequirements; //Does meet the extra construction requirements that certain buildings require?
    public bool noRotate; //Is this building prevented from being rotated on placing
    public bool noUndo; //Is this building prevented from being undoed on placing
    public bool noClear; //Is this building prevented from being cleared via a clearing action (ruins)
    public bool canDisable; //Can this building be disabled?
    public Transform entranceTrans; //The entrance clear version
    public Transform centerTrans; //The center of a building, a point of reference
    public bool repositionCenter; //Should this building reposition its center trans on being placed into the world?
    public Transform idlePosition; //The idle position workers use for this building

    //Building details and types, used for grouping things together
    public bool isWall;
    public bool isTower;
    public bool isTrap;
    public bool acceptsResources;
    public BuildingWorkerData workerData;
    public BuildingHousing housingScript;

    //Rubble data
    public BuildingRubbleType rubbleType;
    /// <summary>
    /// Seconds that each tile's rubble holder is given through DestroyDelay in SpawnRubble.
    /// </summary>
    const float rubbleDuration = 30;

    //Sound
    public string customPlaceSound;
    public BuildingHitSoundType hitSoundType;
    public string ambientSound;
    /// <summary>
    /// Lower and upper bounds, in TimeManager time, for the random wait between ambient sound
    /// plays.
    /// </summary>
    public Vector2 ambientSoundDelay = new Vector2(30, 60);
    public float ambientSoundDistance = 100;
    /// <summary>
    /// Counts down in AmbientSoundLogic and is refilled from _ambientSoundDelay after each play
    /// attempt.
    /// </summary>
    float ambientSoundTimer;
    /// <summary>
    /// Picks a fresh random wait on every read and clamps it to at least 1, so a zero or negative
    /// range cannot make the sound fire every frame. With the default (30, 60) the result lies
    /// between 30 and 60.
    /// </summary>
    float _ambientSoundDelay
    {
        get
        {
            return Mathf.Clamp(UnityEngine.Random.Range(ambientSoundDelay.x, ambientSoundDelay.y), 1, float.MaxValue);
        }
    }

    //Indicators and element data
    public GUIBuildingCustomUI customUI;
    GUIBuildingUndoButton undoButton;
    GUIBuildingTaskDisplay taskDisplay;
    GUIBuildingDisableIndicator disableIndicator;
    public List<BuildingGridHighlight> gridHighlights = new List<BuildingGridHighlight>();
    public BuildingHealthBarData healthBarData;
    public bool spawnMinimapMarker;
    MinimapMarker minimapMarker;
    public List<Transform> harvestPositions = new List<Transform>(); //The harvest positions for the the workers to do aiHarvest
    public List<Transform> roadPositions = new List<Transform>(); //The road positions this building constructs
    public List<NavMeshObstacle> navObstacles = new List<NavMeshObstacle>();
    //Calculation information
    public Building buildingScript;
    /// <summary>
    /// Scratch value written by GetClosestDepositBuilding: the path distance from the query point
    /// to this building's entrance. It is overwritten on every query.
    /// </summary>
    public float weight;
    Transform myTransform;

    #region Main
    /// <summary>
    /// Runs during Instantiate, so a construction copy already has its cached transform,
    /// buildingScript and nav obstacle list before InstantiateForConstruction disables those
    /// obstacles.
    /// </summary>
    private void Awake()
    {
        myTransform = transform;
        // buildingScript is the first Building component found on the object. Virtual hooks such
        // as CanPlaceOnTile, WorkerCheck and UpdateWall are called through it, not through this.
        buildingScript = gameObject.GetComponent<Building>();
        if (housingScript == null)
        {
            housingScript = gameObject.GetComponent<BuildingHousing>();
        }
        // Collects NavMeshObstacle components from the children. Without the includeInactive flag,
        // inactive children are skipped.
        UpdateNavObstacles();
	}
	public virtual void Start()
    {
        Init();
	}
    /// <summary>
    /// The order matters. DestructionLogic can call Raze in the same frame the undo and worker
    /// checks ran. The UI indicator steps then react to the status flags those earlier steps may
    /// have changed.
    /// </summary>
    public virtual void Update()
    {
        UndoLogic();
        WorkerCheckLogic();
        DestructionLogic();
        if (taskData.taskLogic)
        {
            TaskLogic();
        }
        HealthLogic();
        HealthBarLogic();
        TaskDisplayLogic();
        DisableIndicatorLogic();
        JobRangeIndicatorLogic();
        AmbientSoundLogic();
        // Tints the optional highlight renderer green while ControlManager lists this building as
        // highlighted, and back to white otherwise.
        if (highlightRend)
        {
            Color col = Color.white;
            if (ControlManager.instance.highlightBuildings.Contains(this))
            {
                col = Color.green;
            }
            highlightRend.material.color = col;
        }
    }
    /// <summary>
    /// Runs once from Start for both construction copies and placed buildings. Only the isLoaded
    /// branch separates a fresh building from one rebuilt from save data.
    /// </summary>
    void Init()
    {
        if(spawnMinimapMarker)
        {
            SpawnMinimapMarker();
        }
        if (customUI)
        {
            customUI.gameObject.SetActive(false);
        }
        status.isDestroyed = false;
        // A fresh building starts at full health with a new ID. A loaded one keeps its saved
        // values.
        if(!isLoaded)
        {
            stats.health = stats.maxHealth;
            ID = GenerateID();
        }
        UpdateTasks();
        InitJobRangeIndicator();
        ambientSoundTimer = _ambientSoundDelay;
        // Clamps loaded health so a save whose maxHealth has since dropped cannot leave health
        // above the cap.
        if (stats.health > stats.maxHealth)
        {
            stats.health = stats.maxHealth;
        }
        // A building that cannot be disabled is forced back to enabled, even if a save marked it
        // disabled.
        if(!canDisable)
        {
            status.isDisabled = false;
        }
        UpdateUpgradeModel();
    }
    /// <summary>
    /// Joins the building name, the literal "building" and two random ints, then stores the result
    /// in ID as well as returning it. For example, "Farm" could give "Farmbuilding-12345678".
    /// </summary>
    public string GenerateID()
    {
        ID = buildingName + "building" + UnityEngine.Random.Range(int.MinValue, int.MaxValue) + UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        return ID;
    }
    /// <summary>
    /// Collects each distinct building on the surrounding ring, leaving out empty tiles and this
    /// building itself. The result is only as current as the last UpdateSurroundingTiles call.
    /// </summary>
    public List<Building> GetAdjacentBuildings()
    {
        List<Building> list = new List<Building>();
        foreach(WorldMapTile t in surroundingTiles)
        {
            if(t != null && t.building != null)
            {
                if(t.building != this && !list.Contains(t.building))
                {
                    list.Add(t.building);
                }
            }
        }
        return list;
    }
    /// <summary>
    /// Regenerates 1 health per unit of TimeManager.deltaTime up to maxHealth, but not while an
    /// invasion attack is in progress.
    /// </summary>
    void HealthLogic()
    {
        if (InvasionManager.instance.attackInProgress) //Don't heal if the base is in an attack
        {
            return;
        }
        if (stats.health < stats.maxHealth)
        {
            stats.health += 1f * TimeManager.deltaTime;
        }
        else
        {
            stats.health = stats.maxHealth;
        }
    }
    #endregion
    #region Tiling
    /// <summary>
    /// Builds a width-by-height grid of sample points anchored at currentTile. Columns step along
    /// the transform's right vector and rows step against its forward vector, so rotating the
    /// building rotates the footprint. Each point becomes the map node under it, with duplicates
    /// and misses dropped. currentTile is always included, and the world positions in
    /// occupyingTilePositions add any extra tiles for irregular shapes.
    /// </summary>
    public List<WorldMapTile> GetOccuppyingTiles()
    {
        List<WorldMapTile> list = new List<WorldMapTile>();
        if(currentTile == null)
        {
            return list;
        }
        float size = WorldMapManager.instance.mapNav.nodeSize;
        //Get the tile positions in a line
        float ver = 0;
        List<Vector3> positions = new List<Vector3>();
        // Example with width 2, height 3 and nodeSize 1: column offsets 0 and 1, each with row
        // offsets 0, -1 and -2, give six sample points. The inner loop adds height-1 points
        // because the column's first point was already added above it.
        for(int i = tileSize.width; i > 0; i--)
        {
            float hor = size;
            positions.Add(currentTile.position + myTransform.right * ver);
            for(int l = tileSize.height; l > 1; l--)
            {
                positions.Add(currentTile.position + (transform.right * ver + (myTransform.forward * -hor)));
                hor += size;
            }
            ver += size;
        }
        //See if these node positions are valid and updatet hem accordingly
        foreach(Vector3 p in positions)
        {
            WorldMapTile t = WorldMapManager.instance.mapNav.NodeAtWorldPosition<WorldMapTile>(p);
            if(t != null && !list.Contains(t))
            {
                list.Add(t);
            }
        }
        if (!list.Contains(currentTile))
        {
            list.Add(currentTile);
        }
        // The root is snapped to the anchor tile before the extra transforms are read. Those
        // transforms are children, so their positions are then sampled relative to the final
        // placement.
        myTransform.position = currentTile.position; //For odd shaped buildings, update building again
        foreach (Transform trans in occupyingTilePositions)
        {
            if (trans == null)
            {
                continue;
            }
            WorldMapTile t = WorldMapManager.instance.mapNav.NodeAtWorldPosition<WorldMapTile>(trans.position);
            if (t != null && !list.Contains(t))
            {
                list.Add(t);
            }
        }
        return list;
    }
    /// <summary>
    /// UpdateCenterTile must run after the footprint is refreshed, because the center position is
    /// worked out from the same width and height grid.
    /// </summary>
    public void UpdateOccupyingTiles()
    {
        occupyingTiles = GetOccuppyingTiles();
        UpdateCenterTile();
    }
    /// <summary>
    /// Clears only the tiles that still point at this building. When a newer building has already
    /// claimed a tile, as in PlaceBuilding, the deferred OnDestroy of the old building leaves it
    /// alone.
    /// </summary>
    public void RemoveFromOccupyingTiles()
    {
        foreach(WorldMapTile t in occupyingTiles)
        {
            if(t.building == this)
            {
                t.building = null;
                t.UpdateTileDisplay();
            }
        }
    }
    /// <summary>
    /// Can be null if the computed center falls off the map. centerTile then falls back to
    /// currentTile.
    /// </summary>
    void UpdateCenterTile()
    {
        _centerTile = WorldMapManager.instance.mapNav.NodeAtWorldPosition<WorldMapTile>(GetCenterPosition());
    }
    public void UpdateSurroundingTiles()
    {
        surroundingTiles = GetSurroundingTiles();
    }
    /// <summary>
    /// Gathers the radius-1 neighbours of every occupied tile, removes duplicates, then removes the
    /// occupied tiles themselves. The result is the ring just outside the footprint, and it is
    /// empty when no tiles are occupied.
    /// </summary>
    public List<WorldMapTile> GetSurroundingTiles()
    {
        List<WorldMapTile> list = new List<WorldMapTile>();
        if (occupyingTiles.Count <= 0)
        {
            return list;
        }
        foreach (WorldMapTile t in occupyingTiles)
        {
            if(t == null)
            {
                continue;
            }
            list.AddRange(WorldMapManager.instance.GetTilesAround(t, 1));
        }
        list = list.Distinct().ToList();
        list.RemoveAll(obj => occupyingTiles.Contains(obj));
        return list;
    }
    public void UpdateJobTiles()
    {
        jobTiles = GetJobTiles();
    }
    /// <summary>
    /// Returns the tiles within stats.jobRange of the footprint, not counting the footprint itself.
    /// It returns an empty list when the range is zero or less or nothing is occupied.
    /// </summary>
    public List<WorldMapTile> GetJobTiles()
    {
        List<WorldMapTile> list = new List<WorldMapTile>();
        if (occupyingTiles.Count <= 0 || stats.jobRange <= 0)
        {
            return list;
        }
        // Diagonal neighbours are switched on for this search on the shared mapNav and restored
        // afterwards, so other searches keep their own setting.
        bool oldDiag = WorldMapManager.instance.mapNav.diagonalNeighbours;
        WorldMapManager.instance.mapNav.diagonalNeighbours = true;
        foreach (WorldMapTile t in occupyingTiles)
        {
            if (t == null)
            {
                continue;
            }
            // Without the cliff check the range is a simple area around each tile. With it, a node
            // search is weighted by JobTilesCallback.
            if (stats.jobCheckCliff == false)
            {
                list.AddRange(WorldMapManager.instance.GetTilesAroundSimple(t, stats.jobRange));
            }
            else
            {
                list.AddRange(WorldMapManager.instance.mapNav.NodesAround<WorldMapTile>(t, stats.jobRange, JobTilesCallback));
            }
        }
        list = list.Distinct().ToList();
        list.RemoveAll(obj => occupyingTiles.Contains(obj));
        WorldMapManager.instance.mapNav.diagonalNeighbours = oldDiag;
        return list;
    }
    /// <summary>
    /// Weight callback for the job-range node search: 0 for tiles with a cliff or water and 1 for
    /// all others.
    /// </summary>
    float JobTilesCallback(MapNavNode fromNode, MapNavNode toNode)
    {
        WorldMapTile t = (WorldMapTile)toNode;
        if (t.hasCliff || t.isWater)
        {
            return 0;
        }
        return 1;
    }
    /// <summary>
    /// Territory covers the footprint plus every tile within territoryRange of it. A building with
    /// no territory range keeps an empty list and does not trigger a town territory refresh.
    /// </summary>
    void UpdateTerritoryTiles()
    {
        territoryTiles.Clear();
        if (stats.territoryRange <= 0)
        {
            return;
        }
        foreach(WorldMapTile t in occupyingTiles)
        {
            if (t == null)
            {
                continue;
            }
            territoryTiles.AddRange(WorldMapManager.instance.GetTilesAroundSimple(t, stats.territoryRange));
        }
        // The occupied tiles are added as well, so a building's own footprint always counts as its
        // territory.
        territoryTiles.AddRange(occupyingTiles);
        territoryTiles.RemoveAll(obj => obj == null);
        territoryTiles = territoryTiles.Distinct().ToList();
        // TownManager is asked to rebuild the town's territory only when this building contributes
        // tiles.
        if (territoryTiles.Count > 0)
        {
            TownManager.instance.UpdateTerritory();
        }
    }
    /// <summary>
    /// Draws a rectangle around the footprint for the job range in yellow, or for the territory
    /// range in blue when there is no job range. Nothing is drawn if both ranges are zero or the
    /// prefab is missing.
    /// </summary>
    void InitJobRangeIndicator()
    {
        int range = stats.jobRange;
        Color col = Color.yellow;
        if (range <= 0)
        {
            range = stats.territoryRange;
            col = Color.blue;
        }
        if (range <= 0 || Global.instance.buildings.jobRangeIndicatorPrefab == null)
        {
            return;
        }
        // Replaces any earlier indicator so that repeated calls do not stack copies.
        if(jobRangeIndicator != null)
        {
            Destroy(jobRangeIndicator.gameObject);
        }
        jobRangeIndicator = Instantiate(Global.instance.buildings.jobRangeIndicatorPrefab, transform);
        jobRangeIndicator.transform.rotation = transform.rotation;
        jobRangeIndicator.transform.position = GetCenterPosition();
        float nodeSize = WorldMapManager.instance.mapNav.nodeSize;
        // The rectangle covers the range on both sides plus the footprint. Example: range 2,
        // footprint 3x2 and nodeSize 4 give a width of (4+3)*4 = 28 and a height of (4+2)*4 = 24.
        float width = ((range * 2) + tileSize.width) * nodeSize;
        float height = ((range * 2) + tileSize.height) * nodeSize;
        jobRangeIndicator.SetSize(width, height);
        jobRangeIndicator.SetColor(col);
    }
    /// <summary>
    /// Shows the range indicator only while this building is the construction copy, or is hovered
    /// or selected.
    /// </summary>
    void JobRangeIndicatorLogic()
    {
        if(jobRangeIndicator == null)
        {
            return;
        }
        bool enable = false;
        if(ControlManager.instance.currentConstructBuilding == this || 
            ControlManager.instance.hoverBuilding == this || 
            ControlManager.instance.selectedBuilding == this)
        {
            enable = true;
        }
        jobRangeIndicator.gameObject.SetActive(enable);
    }
    #endregion
    #region Placement
    /// <summary>
    /// Rebuilds one highlight per occupied tile, but only while some building is under
    /// construction. Otherwise it just clears the old highlights.
    /// </summary>
    public void RefreshGridHighlight()
    {
        ClearGridHighlights();
        if(ControlManager.instance.currentConstructBuilding == null)
        {
            return;
        }
        foreach(WorldMapTile t in occupyingTiles)
        {
            BuildingGridHighlight highlight = Instantiate(ControlManager.instance.buildingGridHighlightPrefab, t.position, Quaternion.identity);
            highlight.transform.parent = ControlManager.instance.buildingGridHolder;
            highlight.building = this;
            highlight.tile = t;
            highlight.UpdateHighlight();
            gridHighlights.Add(highlight);
        }
    }
    /// <summary>
    /// The checks run in order: an anchor tile, every footprint tile accepted by CanPlaceOnTile,
    /// the construction cost when requested, and finally any extra requirements. The first failure
    /// returns false. With updateOccTiles the footprint is recomputed first, and it is cleared when
    /// there is no anchor.
    /// </summary>
    public virtual bool CanPlaceBuilding(bool updateOccTiles = true, bool showMessages = false, bool checkCost = false)
    {
        if(currentTile == null)
        {
            if(updateOccTiles)
            {
                occupyingTiles.Clear();
            }
            return false;
        }
        if(updateOccTiles)
        {
            UpdateOccupyingTiles();
        }
        foreach(WorldMapTile t in occupyingTiles)
        {
            // One bad tile rejects the whole footprint and shows at most one warning.
            if (buildingScript.CanPlaceOnTile(t) == false)
            {
                if(showMessages)
                {
                    GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_PLACE_BUILDING"));
                }
                return false;
            }
        }
        if(checkCost && TownManager.instance.resources.HasResourceData(stats.constructionCost, showMessages) == false)
        {
            return false;
        }
        // The result is also cached in the field so the construction UI can read it without
        // running the check again.
        meetsConstructionRequirements = MeetsConstructionRequirements(showMessages);
        if(meetsConstructionRequirements == false)
        {
            return false;
        }
        return true;
    }
    public virtual bool MeetsConstructionRequirements(bool showMessage = false)
    {
        return true;
    }
    /// <summary>
    /// Turns this object into a placed building on the given tile. The tile lists are computed
    /// first. Any existing building under the footprint is then salvaged for 25 percent of its cost
    /// and destroyed, and the tiles are claimed, cleared of rubble and marked as built on. Nav
    /// obstacles, walls, roads, traps, tower stats and the effects follow. Characters standing on
    /// the new footprint are warped onto the nav mesh a moment later.
    /// </summary>
    public virtual void PlaceBuilding(WorldMapTile tile, bool effects = true)
    {
        if (tile == null)
        {
            return;
        }
        // When the construction copy itself is placed, a fresh copy takes its place. It is made
        // without destroying the current one or rotating it, so the player can keep placing with
        // the same orientation.
        if (ControlManager.instance.currentConstructBuilding == this)
        {
            Building instance = InstantiateForConstruction(false);
            instance.name = name;
            ControlManager.instance.currentConstructBuilding = instance;
        }
        // Marks the building as placed and registers it once in EntityManager.allBuildings.
        // Deposit searches and the placed-only Update steps depend on both.
        status.placed = true;
        if(EntityManager.instance.allBuildings.Contains(this) == false)
        {
            EntityManager.instance.allBuildings.Add(this);
        }
        currentTile = tile;
        // The tile lists must be ready before the replacement loop and the wall and road updates
        // below, all of which read them.
        UpdateOccupyingTiles();
        UpdateSurroundingTiles();
        UpdateJobTiles();
        UpdateTerritoryTiles();
        foreach(WorldMapTile t in occupyingTiles) //Clear out the buildings
        {
            if(t.building != null && t.building.status.isDestroyed == false)
            {
                t.building.SalvageCost(true, true);
                t.building.DestroyBuilding();
            }
        }
        // Claiming runs in a separate loop after all replaced buildings were destroyed, so each
        // tile ends up pointing at this building.
        foreach (WorldMapTile t in occupyingTiles)
        {
            t.building = this;
            t.UpdateTileDisplay();
            t.ClearRubble();
            if(t.resourceDeposit != null)
            {
                t.resourceDeposit.BuiltOn();
            }
        }
        gameObject.SetActive(true);
        myTransform.position = tile.position;
        RefreshGridHighlight();
        EnableNavObstacles(true);
        //Update center
        if (repositionCenter)
        {
            RepositionCenter();
        }
        //Worker
        buildingScript.WorkerCheck();
        //Wall
        if (isWall)
        {
            // This wall updates itself first, and then its neighbouring walls update against the
            // newly claimed tiles.
            buildingScript.UpdateWall();
            UpdateAdjacentWalls();
        }
        //Roads
        PlaceBuildingRoads();
        // Traps and towers report to global counters so the trap count and game stats stay
        // current.
        if(isTrap)
        {
            EntityManager.UpdateTrapCount();
        }
        if (isTower)
        {
            GameManager.instance.gameStats.towerBuilt = true;
        }
        // Uses customPlaceSound when it is not empty and the default "PlaceBuilding" sound
        // otherwise.
        if (effects)
        {
            //Place effect
            PlaceBuildingEffect();
            //Play sound
            string customSound = "PlaceBuilding";
            if (customPlaceSound != string.Empty)
            {
                customSound = customPlaceSound;
            }
            SoundManager.Play2DSound(customSound);
        }
        // Subclass hook, called through buildingScript after all the shared placement work has
        // run.
        buildingScript.PlaceBuildingCustom();
        //Refresh occupying tiles with characters
        StartCoroutine(RepositionCharactersDelay());
    }
    public virtual void PlaceBuildingCustom()
    {

    }
    /// <summary>
    /// Moves the center marker to the computed middle of the footprint. This runs only when
    /// repositionCenter is set and a center transform exists.
    /// </summary>
    void RepositionCenter()
    {
        if(centerTrans == null)
        {
            return;
        }
        centerTrans.position = GetCenterPosition();
    }
    /// <summary>
    /// Samples the same width-by-height grid as GetOccuppyingTiles, but from the transform's
    /// position instead of the anchor tile. VectorTools.GetCenterPosition then reduces those points
    /// to one position, and the transform's own height is kept.
    /// </summary>
    Vector3 GetCenterPosition()
    {
        if (myTransform == null)
        {
            myTransform = transform;
        }
        float size = WorldMapManager.instance.mapNav.nodeSize;
        float ver = 0;
        List<Vector3> positions = new List<Vector3>();
        for (int i = tileSize.width; i > 0; i--)
        {
            float hor = size;
            positions.Add(myTransform.position + myTransform.right * ver);
            for (int l = tileSize.height; l > 1; l--)
            {
                positions.Add(myTransform.position + (transform.right * ver + (myTransform.forward * -hor)));
                hor += size;
            }
            ver += size;
        }
        // With a width of zero or less no points are sampled, so the root position is used.
        if (positions.Count <= 0)
        {
            return myTransform.position;
        }
        Vector3 centerPos = VectorTools.GetCenterPosition(positions);
        return new Vector3(centerPos.x, myTransform.position.y, centerPos.z);
    }
    /// <summary>
    /// Averages the positions of the occupied tiles. With one tile or none it returns the root
    /// position, which avoids dividing by zero.
    /// </summary>
    Vector3 GetCenterPositionTiles()
    {
        if(occupyingTiles.Count <= 1)
        {
            return myTransform.position;
        }
        Vector3 pos = Vector3.zero;
        foreach(WorldMapTile t in occupyingTiles)
        {
            pos += t.position;
        }
        return pos / occupyingTiles.Count;
    }
    /// <summary>
    /// Clones this building as the new construction copy and registers it with ControlManager. The
    /// clone starts on the hovered tile with its nav obstacles off, so the copy does not carve the
    /// nav mesh while it follows the cursor.
    /// </summary>
    public virtual Building InstantiateForConstruction(bool destroyCurrent = true)
    {
        ControlManager c = ControlManager.instance;
        if(destroyCurrent && c.currentConstructBuilding != null)
        {
            Destroy(c.currentConstructBuilding.gameObject);
        }
        Building building = Instantiate(this);
        ControlManager.instance.currentConstructBuilding = building;
        // Only a fresh start, which destroys the old copy, turns the clone 180 degrees. Copies
        // made from PlaceBuilding keep the current rotation.
        if (destroyCurrent && noRotate == false)
        {
            building.transform.Rotate(new Vector3(0, 1, 0), 180);
        }
        // Housing buildings start at level 0 and pick a random model variation from the models for
        // that level.
        if (building.housingScript != null)
        {
            building.housingScript.SetHousingLevel(0, false);
            // The integer Random.Range excludes its upper bound, so the index stays within the
            // list. With 3 models it is 0, 1 or 2.
            building.modelVariationIndex = UnityEngine.Random.Range(0, building.housingScript.currentHousingLevelData.models.Count);
            building.housingScript.UpdateHousingModel();
            building.housingScript.ResetHousingTimer();
        }
        building.EnableNavObstacles(false);
        building.currentTile = c.hoverTile;
        building.meetsConstructionRequirements = building.buildingScript.MeetsConstructionRequirements(false);
        ControlManager.instance.UpdateConstructionBuilding();
        if(ControlManager.instance.hoverTile != null)
        {
            building.transform.position = ControlManager.instance.hoverTile.position;
        }
        return building;
    }
    public void ClearGridHighlights()
    {
        foreach(BuildingGridHighlight g in gridHighlights)
        {
            if(g != null)
            {
                Destroy(g.gameObject);
            }
        }
        gridHighlights.Clear();
    }
    /// <summary>
    /// A tile is accepted only if it exists, is not a border tile, is empty, and is territory
    /// unless ignoreTerritory is set. Subclasses can override this through buildingScript.
    /// </summary>
    public virtual bool CanPlaceOnTile(WorldMapTile tile)
    {
        if (tile == null)
        {
            return false;
        }
        if (tile.isBorderTile)
        {
            return false;
        }
        if (tile.IsEmpty() == false)
        {
            return false;
        }
        if (ignoreTerritory == false && tile.territory == false)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// True when any tile this building occupies lies in the other building's job tiles. It is
    /// false for null, for this building itself, and for a building with no job range.
    /// </summary>
    public bool IsInServiceRange(Building serviceBuilding)
    {
        if(serviceBuilding == null || serviceBuilding == this || serviceBuilding.jobTiles.Count <= 0)
        {
            return false;
        }
        return occupyingTiles.Intersect(serviceBuilding.jobTiles).Any();
    }
    #endregion
    #region Undo
    /// <summary>
    /// The undo button exists only while the game is paused in tactical mode. Once time runs or the
    /// mode changes, canUndo is cleared for good and the button is removed.
    /// </summary>
    void UndoLogic()
    {
        if(status.canUndo == false)
        {
            DestroyUndoButton();
            return;
        }
        if (TimeManager.instance.timeScale > 0 || ControlManager.instance.controlMode != ControlMode.TacticalMode)
        {
            status.canUndo = false;
            DestroyUndoButton();
            return;
        }
        if(undoButton == null)
        {
            SpawnUndoButton();
        }
    }
    /// <summary>
    /// Gives back the full construction cost, unlike SalvageCost, which returns a quarter, and then
    /// destroys the building.
    /// </summary>
    public void Undo(bool playSound = true)
    {
        if(playSound)
        {
            
        }
        TownManager.instance.resources.AddResourceData(stats.constructionCost, false);
        DestroyBuilding();
    }
    void DestroyUndoButton()
    {
        if(undoButton != null)
        {
            Destroy(undoButton.gameObject);
        }
    }
    /// <summary>
    /// Instantiates the undo button under the character health bar holder and matches its scale to
    /// the prefab's world scale. The button is not made when the prefab or the holder is missing.
    /// </summary>
    void SpawnUndoButton()
    {
        DestroyUndoButton();
        if (GameGUI.instance.buildingUndoButtonPrefab == null || GameGUI.instance.characterHealthBarHolder == null)
        {
            return;
        }
        GUIBuildingUndoButton hb = Instantiate(GameGUI.instance.buildingUndoButtonPrefab, GameGUI.instance.characterHealthBarHolder);
        hb.building = this;
        hb.transform.localScale = GameGUI.instance.buildingUndoButtonPrefab.transform.lossyScale;
        undoButton = hb;
    }
    #endregion
    #region Households, Enterable Buildings, Etc
    /// <summary>
    /// Finds the placed, resource-accepting building with the shortest path from fromPos to its
    /// entrance, using the character's nav agent when one is given. Returns null when none can be
    /// reached.
    /// </summary>
    public static Building GetClosestDepositBuilding(Vector3 fromPos, Character forChar = null)
    {
        List<Building> list = new List<Building>();
        list.AddRange(EntityManager.instance.allBuildings);
        list.RemoveAll(obj => obj == null || obj.status.placed == false || obj.acceptsResources == false);
        //Get weight
        foreach (Building b in list)
        {
            NavMeshAgent agent = null;
            if (forChar)
            {
                agent = forChar.navAgent;
            }
            // Each candidate's shared weight field is overwritten here. Concurrent queries
            // therefore cannot rely on a weight left over from an earlier call.
            b.weight = CharacterAI.GetPathDistance(fromPos, b.entrancePosition, agent);
        }
        // A path distance of -1 or less marks an unreachable building, and such buildings are
        // dropped before sorting. For example, weights 12, -1 and 7 leave 12 and 7, and the
        // building with 7 is returned.
        list.RemoveAll(obj => obj.weight <= -1);
        if (list.Count > 0)
        {
            list = list.OrderBy(obj => obj.weight).ToList();
            return list[0];
        }
        return null;
    }
    #endregion
    #region Tasks
    /// <summary>
    /// Runs only while taskData.taskLogic is set. It advances the current task, pulls the next
    /// queued task when nothing is running, and drops a finished or empty current task. A task
    /// finishing with work still queued leaves one frame with no current task before the next one
    /// starts.
    /// </summary>
    void TaskLogic()
    {
        // Queue entries that are null or have no task are pruned first, so the dequeue below never
        // starts an empty entry.
        taskData.taskQueue.RemoveAll(obj => obj == null || obj.task == null);
        if (taskData.currentTask != null)
        {
            taskData.currentTask.ProgressTask();
        }
        // The head of the queue becomes the current task, is validated with CheckTask, and task
        // availability plus any open HUD for this building are refreshed.
        if (taskData.taskQueue.Count > 0 && taskData.currentTask == null)
        {
            taskData.currentTask = taskData.taskQueue[0];
            taskData.taskQueue.RemoveAt(0);
            if (taskData.currentTask != null && taskData.currentTask.task != null)
            {
                taskData.currentTask.task.CheckTask();
            }
            UpdateTasks();
            if (GUIBuildingHud.instance.building == this)
            {
                GUIBuildingHud.instance.UpdateDisplay();
            }
        }
        else if(taskData.currentTask != null)
        {
            if (taskData.currentTask.task == null || taskData.currentTask.isFinished)
            {
                taskData.currentTask = null;
            }
        }
    }
    /// <summary>
    /// Applies a finished task's effects in turn: a squad recruit, a resource reward, a minimap
    /// ping, a sound and a localized log message. Each is skipped when it is unset. Task
    /// availability is refreshed afterwards.
    /// </summary>
    public virtual void ExecuteTask(BuildingTask task)
    {
        if(task == null)
        {
            return;
        }
        if(task.recruitSquad != null)
        {
            RecruitSquad(task.recruitSquad);
        }
        if(task.hasResourceReward)
        {
            TownManager.instance.resources.AddResourceData(task.resourceReward, false);
        }
        if(task.minimapPing)
        {
            Minimap.instance.Ping(centerPosition);
        }
        if(task.executeSound != string.Empty)
        {
            SoundManager.Play2DSound(task.executeSound);
        }
        if(task.messageLog != string.Empty)
        {
            GUIMessageLog.Message(LanguageManager.GetLocalization(task.messageLog), centerPosition);
        }
        UpdateTasks();
    }
    /// <summary>
    /// Refreshes the queued research, then binds each task to this building and lets it re-check
    /// whether it should be disabled.
    /// </summary>
    public virtual void UpdateTasks()
    {
        ResearchManager.instance.UpdateQueuedResearch();
        foreach (BuildingTask t in taskData.tasks)
        {
            if (t)
            {
                t.building = this;
                t.CheckDisable();
            }
        }
    }
    /// <summary>
    /// Combines the current task and the queued tasks as requested, with nulls and duplicates
    /// removed, so a task queued twice is listed once.
    /// </summary>
    public List<BuildingTask> GetActiveTasks(bool current = true, bool queued = true)
    {
        List<BuildingTask> list = new List<BuildingTask>();
        if(current && taskData.currentTask != null)
        {
            list.Add(taskData.currentTask.task);
        }
        if(queued)
        {
            foreach(BuildingTaskQueue t in taskData.taskQueue)
            {
                if(t != null)
                {
                    list.Add(t.task);
                }
            }
        }
        list.RemoveAll(obj => obj == null);
        list = list.Distinct().ToList();
        return list;
    }
    /// <summary>
    /// Spawns the squad near the entrance as defenders unless the player is at the active squad
    /// limit. In that case the squad goes to the keep's garrison and the player is told, with the
    /// ping placed at the keep when one exists.
    /// </summary>
    public void RecruitSquad(Squad squad)
    {
        if (squad == null)
        {
            return;
        }
        EntityManager.instance.UpdateActivePlayerSquadCount();
        // The squad count is refreshed just before the comparison. Squads with ignoreSquadCount
        // always spawn, even at the limit.
        if (EntityManager.instance.activePlayerSquadCount >= EntityManager.instance.maxActiveSquads && squad.traits.ignoreSquadCount == false)
        {
            TownManager.instance.AddSquadToKeepGarrison(squad);
            if(TownManager.instance.keep)
            {
                GUIMessageLog.Message(string.Format(LanguageManager.GetLocalization("MESSAGE_SQUAD_RECRUITED_GARRISON"), squad.LocalizedName), TownManager.instance.keep.centerPosition);
            }
            else
            {
                GUIMessageLog.Message(string.Format(LanguageManager.GetLocalization("MESSAGE_SQUAD_RECRUITED_GARRISON"), squad.LocalizedName));
            }
            if(TownManager.instance.keep)
            {
                Minimap.instance.Ping(TownManager.instance.keep.centerPosition);
            }
            SoundManager.Play2DSound("SquadRecruit");
            GUISquadCountPanel.Flash();
            return;
        }
        // The spawn point is a random offset of up to 3 units from the entrance, passed through
        // CharacterAI.GetNavPos.
        Vector3 pos = CharacterAI.GetNavPos(entrancePosition + (UnityEngine.Random.insideUnitSphere * 3));
        Squad s = Instantiate(squad, pos, myTransform.rotation);
        s.team = Team.Defender;
        GUIMessageLog.Message(string.Format(LanguageManager.GetLocalization("MESSAGE_SQUAD_RECRUITED"), s.LocalizedName), pos);
        Minimap.instance.Ping(pos);
        SoundManager.Play2DSound("SquadRecruit");
    }
    #endregion
    #region Wall
    public virtual void UpdateWall()
    {
        
    }
    /// <summary>
    /// Asks every distinct wall on the surrounding ring, other than this one, to refresh itself. It
    /// relies on surroundingTiles being current.
    /// </summary>
    public void UpdateAdjacentWalls()
    {
        List<Building> adjWalls = new List<Building>();
        foreach (WorldMapTile t in surroundingTiles)
        {
            if (t == null)
            {
                continue;
            }
            if (t.building && t.building.isWall && t.building != this)
            {
                adjWalls.Add(t.building);
            }
        }
        adjWalls = adjWalls.Distinct().ToList();
        foreach (Building w in adjWalls)
        {
            if (w)
            {
                w.UpdateWall();
            }
        }
    }
    #endregion
    #region Worker
    /// <summary>
    /// Respawns the worker on a timer. While a worker exists the timer is held at 5. When the
    /// worker is missing or has died, the timer counts down in TimeManager time before WorkerCheck
    /// runs. Nothing happens for unplaced buildings, during attacks, or for resident workers when
    /// residents are switched off.
    /// </summary>
    void WorkerCheckLogic()
    {
        if (status.placed == false || workerData.workerLogic == false || workerData.workerPrefab == null || InvasionManager.instance.attackInProgress)
        {
            return;
        }
        if(workerData.workerPrefab.traits.isResident && OptionsManager.instance.gameplayOptions.disableResidents)
        {
            return;
        }
        // A dead worker is dropped here and the timer is reset. The replacement is spawned by the
        // countdown branch on later frames.
        if (workerData.worker)
        {
            if (workerData.worker.status.isAlive == false)
            {
                workerData.worker = null;
            }
            workerData.workerCheckTimer = 5;
        }
        else
        {
            if (workerData.workerCheckTimer > 0)
            {
                workerData.workerCheckTimer -= TimeManager.deltaTime;
                return;
            }
            WorkerCheck();
            workerData.workerCheckTimer = 5;
        }
    }
    /// <summary>
    /// Spawns a worker for a building with a worker prefab and no living worker. It returns the new
    /// worker, or null when nothing was spawned.
    /// </summary>
    public virtual Character WorkerCheck() //Spawn the worker if the conditions are met
    {
        // A building with housing skips the workerLogic flag, so placement can give it a worker
        // even when timed respawns are off. A disabled building never spawns one.
        if(housingScript == null)
        {
            if (workerData.workerLogic == false || status.isDisabled)
            {
                return null;
            }
        }
        if(status.isDisabled)
        {
            return null;
        }
        if (workerData.worker != null && workerData.worker.status.isAlive == false)
        {
            workerData.worker = null;
        }
        if (workerData.worker != null)
        {
            return null;
        }
        if (workerData.workerPrefab == null)
        {
            return null;
        }
        // Vector3.zero means there is no saved position, in which case the worker spawns at the
        // entrance snapped onto the nav mesh.
        Vector3 spawnPos = workerData.loadPos; //Position set when loading a building
        if (spawnPos == Vector3.zero)
        {
            spawnPos = CharacterAI.GetNavPos(entrancePosition);
        }
        Quaternion rot = transform.rotation;
        if (entranceTrans)
        {
            rot = entranceTrans.rotation;
        }
        Character newWorker = Instantiate(workerData.workerPrefab, spawnPos, rot);
        // For freshly built buildings the spawn pose is applied again explicitly after
        // Instantiate.
        if (isLoaded == false)
        {
            newWorker.transform.position = spawnPos;
            newWorker.transform.rotation = rot;
        }
        // The saved position is used once and then reset, so later respawns go to the entrance.
        workerData.loadPos = Vector3.zero;
        newWorker.home = this;
        workerData.worker = newWorker;
        return newWorker;
    }
    public virtual void EnableWorker()
    {
        if(workerData.worker)
        {
            workerData.worker.gameObject.SetActive(true);
        }
    }
    #endregion
    #region Nav Obstacles
    /// <summary>
    /// Turns every collected obstacle on or off. It runs only over the list gathered in Awake, so
    /// obstacles added later need UpdateNavObstacles first.
    /// </summary>
    public void EnableNavObstacles(bool enable)
    {
        foreach(NavMeshObstacle o in navObstacles)
        {
            if(o)
            {
                o.enabled = enable;
            }
        }
    }
    /// <summary>
    /// Replaces the list with the NavMeshObstacle components currently found on this object and its
    /// active children.
    /// </summary>
    public void UpdateNavObstacles()
    {
        navObstacles.Clear();
        navObstacles = GetComponentsInChildren<NavMeshObstacle>().ToList();
    }
    #endregion
    #region Characters
    /// <summary>
    /// Warps each character whose tile is inside the footprint back onto the nav mesh, so units
    /// caught under a new building are not left stranded.
    /// </summary>
    public void RepositionCharacters()
    {
        List<Character> chars = new List<Character>();
        foreach(Character c in EntityManager.instance.allCharacters)
        {
            if(c == null)
            {
                continue;
            }
            // Match by tile: a character counts as inside only if its tile reference is one of the
            // occupied tiles.
            if(occupyingTiles.Contains(c.tile))
            {
                chars.Add(c);
            }
        }
        chars = chars.Distinct().ToList();
        foreach(Character c in chars)
        {
            if(c == null || c.charAI == null)
            {
                continue;
            }
            c.charAI.WarpToNavMesh();
        }
    }
    IEnumerator RepositionCharactersDelay()
    {
        yield return new WaitForSeconds(0.1f); //This grants the nav mesh some build time
        RepositionCharacters();
    }
    #endregion
    #region Disable
    /// <summary>
    /// Switches between enabled and disabled. EnableBuilding does nothing for buildings that cannot
    /// be disabled.
    /// </summary>
    public void ToggleDisable()
    {
        if(status.isDisabled)
        {
            EnableBuilding(true);
        }
        else
        {
            EnableBuilding(false);
        }
    }
    /// <summary>
    /// Sets the disabled flag and calls the matching subclass hook through buildingScript. It does
    /// nothing unless canDisable is set.
    /// </summary>
    public virtual void EnableBuilding(bool enable)
    {
        if(canDisable == false)
        {
            return;
        }
        status.isDisabled = !enable;
        if (status.isDisabled)
        {
            buildingScript.OnBuildingDisable();
        }
        else
        {
            buildingScript.OnBuildingEnable();
        }
    }
    public virtual void OnBuildingEnable()
    {

    }
    public virtual void OnBuildingDisable()
    {

    }
    /// <summary>
    /// Keeps the disable indicator in line with the disabled flag, creating or removing it only
    /// when the state changes.
    /// </summary>
    public void DisableIndicatorLogic()
    {
        if (canDisable == false)
        {
            return;
        }
        if (status.isDisabled)
        {
            if (disableIndicator == null)
            {
                SpawnDisableIndicator();
            }
        }
        else
        {
            if (disableIndicator != null)
            {
                DestroyDisableIndicator();
            }
        }
    }
    /// <summary>
    /// The indicator is built while inactive, attached without keeping its world position, bound
    /// and updated once, and only then shown, so it does not appear for a frame with stale data.
    /// </summary>
    void SpawnDisableIndicator()
    {
        DestroyDisableIndicator();
        if (GameGUI.instance.buildingDisableIndicatorPrefab == null || GameGUI.instance.buildingHealthBarHolder == null)
        {
            return;
        }
        GUIBuildingDisableIndicator hb = Instantiate(GameGUI.instance.buildingDisableIndicatorPrefab, GameGUI.instance.buildingHealthBarHolder);
        hb.gameObject.SetActive(false);
        hb.transform.SetParent(GameGUI.instance.buildingHealthBarHolder, false);
        hb.building = this;
        hb.transform.localScale = GameGUI.instance.buildingTaskDisplayPrefab.transform.lossyScale;
        hb.Update();
        hb.gameObject.SetActive(true);
        disableIndicator = hb;
    }
    void DestroyDisableIndicator()
    {
        if (disableIndicator == null)
        {
            return;
        }
        Destroy(disableIndicator.gameObject);
        disableIndicator = null;
    }
    #endregion
    #region Upgrades
    /// <summary>
    /// Marks the building as upgraded, with the placement effect and sound unless suppressed, and
    /// switches in the upgrade model. Buildings that cannot upgrade ignore the call.
    /// </summary>
    public virtual void UpgradeBuilding(bool playEffects = true)
    {
        if(upgradeData.canUpgrade == false)
        {
            return;
        }
        upgradeData.isUpgraded = true;
        if (playEffects)
        {
            //Place effect
            PlaceBuildingEffect();
            //Sound
            SoundManager.Play2DSound("HousingUpgrade");
        }
        //Update model
        UpdateUpgradeModel();
    }
    /// <summary>
    /// Called from Init as well, so a loaded upgraded building shows its upgrade model from the
    /// start.
    /// </summary>
    public virtual void UpdateUpgradeModel()
    {
        if (upgradeData.canUpgrade == false)
        {
            return;
        }
        if(upgradeData.upgradeModel != null)
        {
            upgradeData.upgradeModel.SetActive(upgradeData.isUpgraded);
        }
    }
    #endregion
    #region Roads
    /// <summary>
    /// Maps each road transform to its tile, without duplicates, and sets or clears the road on
    /// each of those tiles. Adjacent roads are refreshed so their shapes follow.
    /// </summary>
    public void PlaceBuildingRoads(bool remove = false)
    {
        List<WorldMapTile> positions = new List<WorldMapTile>();
        foreach(Transform p in roadPositions)
        {
            if(p == null)
            {
                continue;
            }
            positions.Add(WorldMapManager.instance.mapNav.NodeAtWorldPosition<WorldMapTile>(p.position));
        }
        positions = positions.Distinct().ToList();
        foreach (WorldMapTile t in positions)
        {
            if(t == null)
            {
                continue;
            }
            // With remove set this clears the road flag on those tiles whoever laid it.
            // DestroyBuilding uses that path.
            t.hasRoad = !remove;
            t.UpdateRoad();
            t.UpdateAdjacentRoads();
        }
    }
    /// <summary>
    /// The target of the current HasRoadConnection call, kept in a field so the path callback can
    /// read it.
    /// </summary>
    Building roadCheckBuilding;
    /// <summary>
    /// Checks for a path from this building's anchor tile to the other building's anchor tile. The
    /// path may cross only road tiles and tiles belonging to either building. A building counts as
    /// connected to itself, and the check returns false when either anchor tile is missing.
    /// </summary>
    public bool HasRoadConnection(Building otherBuilding)
    {
        if (otherBuilding == null || currentTile == null || otherBuilding.currentTile == null)
        {
            return false;
        }
        if (otherBuilding == this)
        {
            return true;
        }
        roadCheckBuilding = otherBuilding;
        if (WorldMapManager.instance.mapNav.Path<WorldMapTile>(currentTile, otherBuilding.currentTile, RoadConnectionCallback).Count > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Gives a weight of 1 to road tiles and tiles of either endpoint building, and 0 to everything
    /// else.
    /// </summary>
    float RoadConnectionCallback(MapNavNode fromNode, MapNavNode toNode)
    {
        WorldMapTile t = (WorldMapTile)toNode;
        if (t.hasRoad || t.building == this || t.building == roadCheckBuilding)
        {
            return 1;
        }
        return 0;
    }
    #endregion
    #region Combat
    public virtual void OnBuildingHit(Character attacker)
    {

    }
    #endregion
    #region Demolishing & Clearing
    /// <summary>
    /// Refunds a quarter of each non-gold construction cost, rounded up, and can spawn floating
    /// indicators for each refunded amount. Example: 10 wood gives ceil(2.5) = 3, and 1 stone gives
    /// 1.
    /// </summary>
    public void SalvageCost(bool showIndicators = true, bool indicatorAtCenterTile = false)
    {
        ResourceData resources = new ResourceData();
        Vector3 mousePos = Vector3.zero;
        if (showIndicators)
        {
            mousePos = ControlManager.instance.GetMouseGroundPosition();
        }
        foreach (ResourceType resType in Enum.GetValues(typeof(ResourceType)))
        {
            if (resType == ResourceType.Gold)
            {
                continue;
            }
            int cost = stats.constructionCost.GetResourceAmount(resType);
            if (cost > 0)
            {
                int salvage = Mathf.CeilToInt(cost * 0.25f);
                resources.AddResource(resType, salvage);
                if (showIndicators && salvage > 0)
                {
                    // Indicators are scattered up to 8 units around the mouse ground point, or
                    // placed at a random point in the center tile when indicatorAtCenterTile is
                    // set.
                    Vector3 pos = mousePos + (UnityEngine.Random.insideUnitSphere * 8);
                    if (indicatorAtCenterTile && centerTile != null)
                    {
                        pos = centerTile.GetRandomPositionInTile();
                    }
                    GUIResourceDepositIndicator.SpawnIndicator(resType, salvage, null, pos);
                }
            }
        }
        TownManager.instance.resources.AddResourceData(resources, false);
    }
    /// <summary>
    /// Razes a placed building once its health reaches zero or below. Construction copies are never
    /// razed.
    /// </summary>
    void DestructionLogic()
    {
        if (status.placed == false)
        {
            return;
        }
        if (stats.health <= 0)
        {
            Raze();
        }
    }
    /// <summary>
    /// The destruction path for buildings whose health ran out. It spawns the effects and rubble
    /// while the footprint is still known, plays the sound only within 200 units of the camera,
    /// logs the loss, and then destroys the building through buildingScript.
    /// </summary>
    public virtual void Raze()
    {
        //Effects
        DestroyBuildingEffect();
        //Rubble
        SpawnRubble();
        //Sound
        if (Vector3.Distance(centerPosition, CameraControl.instance.myTransform.position) <= 200)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("BuildingDestroy", centerPosition);
        }
        //Message log and stats
        GUIMessageLog.Message(LocalizedName() + " " + LanguageManager.GetLocalization("DESTROYED"), centerPosition, Color.red);
        GameManager.instance.gameStats.buildingsLost += 1;
        //Destroy
        buildingScript.DestroyBuilding();
    }
    /// <summary>
    /// Marks the building destroyed, removes its worker, roads and territory, and updates the trap
    /// count. Destroy then schedules OnDestroy, which releases the tiles and UI elements.
    /// </summary>
    public virtual void DestroyBuilding()
    {
        status.isDestroyed = true;
        if(workerData.worker)
        {
            Destroy(workerData.worker.gameObject);
        }
        // Road removal and the territory refresh run now rather than in OnDestroy, so the map is
        // updated in the same frame.
        PlaceBuildingRoads(true);
        if(territoryTiles.Count > 0)
        {
            territoryTiles.Clear();
            TownManager.instance.UpdateTerritory();
        }
        if(isTrap)
        {
            EntityManager.UpdateTrapCount();
        }
        Destroy(gameObject);
    }
    #endregion
    #region Effects
    public void PlaceBuildingEffect()
    {
        if (occupyingTiles.Count <= 0 || Global.instance.effects.placeBuildingEffect == null)
        {
            return;
        }
        foreach (WorldMapTile t in occupyingTiles)
        {
            Instantiate(Global.instance.effects.placeBuildingEffect, t.position, Quaternion.identity);
        }
    }
    public void DestroyBuildingEffect()
    {
        if (occupyingTiles.Count <= 0 || Global.instance.effects.destroyBuildingEffect == null)
        {
            return;
        }
        foreach (WorldMapTile t in occupyingTiles)
        {
            Instantiate(Global.instance.effects.destroyBuildingEffect, t.position, Quaternion.identity);
        }
    }
    #endregion
    #region Visuals
    /// <summary>
    /// Model variant chosen for housing copies in InstantiateForConstruction. -1 until one is
    /// chosen.
    /// </summary>
    [HideInInspector] public int modelVariationIndex = -1;
    /// <summary>
    /// Scatters rubble on each occupied tile, replacing any rubble already there, unless the rubble
    /// type is None.
    /// </summary>
    public void SpawnRubble()
    {
        if (occupyingTiles.Count <= 0 || rubbleType == BuildingRubbleType.None)
        {
            return;
        }
        foreach (WorldMapTile t in occupyingTiles)
        {
            if (t == null)
            {
                continue;
            }
            t.ClearRubble();
            List<GameObject> rubble = new List<GameObject>();
            // The integer Random.Range excludes its upper bound, so each tile gets 8 or 9 pieces.
            int amt = UnityEngine.Random.Range(8, 10);
            for (int i = 0; i < amt; i++)
            {
                GameObject rubbleObj = Global.instance.buildings.GetRubble(rubbleType);
                if (rubbleObj)
                {
                    GameObject newObj = Instantiate(rubbleObj);
                    newObj.transform.position = t.GetRandomPositionInTile();
                    newObj.transform.Rotate(new Vector3(0, 1, 0), UnityEngine.Random.Range(0, 360));
                    Vector3 s = newObj.transform.localScale;
                    // Each axis is scaled on its own by a random factor from 0.8 to 1.2, so pieces
                    // of the same prefab vary in shape.
                    newObj.transform.localScale = new Vector3(s.x * UnityEngine.Random.Range(0.8f, 1.2f), s.y * UnityEngine.Random.Range(0.8f, 1.2f), s.z * UnityEngine.Random.Range(0.8f, 1.2f));
                    rubble.Add(newObj);
                }
            }
            if (rubble.Count > 0)
            {
                GameObject holder = new GameObject("Rubble"); //Make a rubble holder, this way things can be removed in one parent
                holder.transform.position = t.position;
                DestroyDelay de = holder.AddComponent(typeof(DestroyDelay)) as DestroyDelay;
                de.delay = rubbleDuration;
                de.sink = true;
                t.rubbleModel = holder;
                foreach (GameObject r in rubble)
                {
                    if (r)
                    {
                        r.transform.SetParent(holder.transform, true);
                    }
                }
            }
        }
    }
    #endregion
    #region Ambient Sound
    /// <summary>
    /// Counts down to the next ambient sound for placed, intact buildings outside attacks, and only
    /// when an ambient sound is set.
    /// </summary>
    void AmbientSoundLogic()
    {
        if(status.placed == false || status.isDestroyed || InvasionManager.instance.attackInProgress || ambientSound == string.Empty)
        {
            return;
        }
        if (ambientSoundTimer > 0)
        {
            ambientSoundTimer -= TimeManager.deltaTime;
        }
        else
        {
            // The sound plays only when the camera is within ambientSoundDistance. The timer is
            // reset whether or not it played, so out-of-range buildings keep their normal rhythm.
            if (Vector3.Distance(centerPosition, CameraControl.instance.myTransform.position) <= ambientSoundDistance)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(ambientSound, centerPosition);
            }
            ambientSoundTimer = _ambientSoundDelay;
        }
    }
    #endregion
    #region Indicators
    #region Minimap
    /// <summary>
    /// Replaces any existing marker with a new one that follows this transform. Returns null when
    /// the minimap has no marker prefab.
    /// </summary>
    public MinimapMarker SpawnMinimapMarker()
    {
        if (minimapMarker != null)
        {
            DestroyMinimapmarker();
        }
        MinimapMarker marker = Minimap.instance.buildingMarkerPrefab;
        if (marker == null)
        {
            return null;
        }
        minimapMarker = Instantiate(marker, Minimap.instance.buildingMarkerHolder);
        minimapMarker.followTrans = transform;
        minimapMarker.targetObject = gameObject;
        minimapMarker.UpdatePosition();
        return minimapMarker;
    }
    public void DestroyMinimapmarker()
    {
        if (minimapMarker != null)
        {
            Destroy(minimapMarker.gameObject);
        }
    }
    #endregion
    #region Health Bar
    /// <summary>
    /// A health bar exists only in tactical mode while this placed, intact building is hovered or
    /// selected. It is created or removed when that state changes.
    /// </summary>
    void HealthBarLogic()
    {
        if(status.placed == false || status.isDestroyed)
        {
            return;
        }
        bool spawn = false;
        if(ControlManager.instance.controlMode == ControlMode.TacticalMode)
        {
            if(ControlManager.instance.hoverBuilding == this || ControlManager.instance.selectedBuilding == this)
            {
                spawn = true;
            }
        }
        if (spawn == true)
        {
            if (healthBarData.healthBar == null)
            {
                SpawnHealthBar();
            }
        }
        else
        {
            if (healthBarData.healthBar != null)
            {
                DestroyHealthBar();
            }
        }
    }
    /// <summary>
    /// Spawn this building's health bar
    /// </summary>
    void SpawnHealthBar()
    {
        DestroyHealthBar();
        if (GameGUI.instance.buildingHealthBarPrefab == null || GameGUI.instance.buildingHealthBarHolder == null)
        {
            return;
        }
        var hb = Instantiate(GameGUI.instance.buildingHealthBarPrefab, GameGUI.instance.buildingHealthBarHolder);
        // Built while inactive and updated once before being shown, so the bar does not flash
        // unbound.
        hb.gameObject.SetActive(false);
        hb.transform.SetParent(GameGUI.instance.buildingHealthBarHolder, false);
        hb.building = this;
        hb.Update();
        if(hb.healthBar)
        {
            hb.healthBar.Update();
        }
        hb.transform.localScale = GameGUI.instance.buildingHealthBarPrefab.transform.lossyScale;
        RectTransform rt = hb.transform as RectTransform;
        // The bar width comes from healthBarData.barWidth, clamped between
        // BuildingHealthBarData.minBarWidth and 1000. The height is left as it was.
        rt.sizeDelta = new Vector2(Mathf.Clamp(healthBarData.barWidth, BuildingHealthBarData.minBarWidth, 1000), rt.sizeDelta.y);
        hb.gameObject.SetActive(true);
        healthBarData.healthBar = hb;
    }
    /// <summary>
    /// Destroy this building's health bar
    /// </summary>
    void DestroyHealthBar()
    {
        if (healthBarData.healthBar)
        {
            Destroy(healthBarData.healthBar.gameObject);
        }
        healthBarData.healthBar = null;
    }
    #endregion
    #region Task Display
    void TaskDisplayLogic()
    {
        bool spawn = false;
        // A task display shows only in tactical mode, for a placed, intact building whose current
        // task exists, is not marked null, and has a task.
        if (status.placed && status.isDestroyed == false && taskData.currentTask != null 
                        && taskData.currentTask.isNull == false && taskData.currentTask.task != null 
                        && ControlManager.instance.controlMode == ControlMode.TacticalMode)
        {
            spawn = true;
        }
        if (spawn == false)
        {
            if (taskDisplay != null)
            {
                DestroyTaskDisplay();
            }
        }
        else
        {
            if (taskDisplay == null)
            {
                SpawnTaskDisplay();
            }
        }
    }
    /// <summary>
    /// Spawn this building's task display
    /// </summary>
    void SpawnTaskDisplay()
    {
        DestroyTaskDisplay();
        if (GameGUI.instance.buildingTaskDisplayPrefab == null || GameGUI.instance.characterHealthBarHolder == null)
        {
            return;
        }
        var hb = Instantiate(GameGUI.instance.buildingTaskDisplayPrefab, GameGUI.instance.characterHealthBarHolder);
        hb.gameObject.SetActive(false);
        hb.transform.SetParent(GameGUI.instance.characterHealthBarHolder, false);
        hb.building = this;
        hb.transform.localScale = GameGUI.instance.buildingTaskDisplayPrefab.transform.lossyScale;
        hb.Update();
        hb.gameObject.SetActive(true);
        taskDisplay = hb;
    }
    /// <summary>
    /// Destroy this building's task display
    /// </summary>
    void DestroyTaskDisplay()
    {
        if (taskDisplay != null)
        {
            Destroy(taskDisplay.gameObject);
        }
        taskDisplay = null;
    }
    #endregion
    /// <summary>
    /// Update all indicators
    /// </summary>
    public void UpdateIndicators()
    {
        if(taskDisplay != null)
        {
            taskDisplay.Update();
        }
        if(disableIndicator != null)
        {
            disableIndicator.Update();
        }
        if(healthBarData.healthBar != null)
        {
            healthBarData.healthBar.Update();
        }
    }
    #endregion
    /// <summary>
    /// Return this building's name localized
    /// </summary>
    public string LocalizedName()
    {
        // An upgraded building's localized name is fitted into the localized upgraded-name format.
        if(upgradeData.isUpgraded)
        {
            return string.Format(LanguageManager.GetLocalization("BUILDING_ISUPGRADED_NAME"), LanguageManager.GetLocalization(buildingName));
        }
        return LanguageManager.GetLocalization(buildingName);
    }
    /// <summary>
    /// Return this building's description localized
    /// </summary>
    public string LocalizedDescription()
    {
        return LanguageManager.GetLocalization(description);
    }
    /// <summary>
    /// Runs on every destruction, including DestroyBuilding and Raze. The subclass hook goes first,
    /// then the UI elements, then the tiles.
    /// </summary>
    private void OnDestroy()
    {
        if(buildingScript)
        {
            buildingScript.OnDestroyCustom();
        }
        DestroyHealthBar();
        DestroyMinimapmarker();
        ClearGridHighlights();
        // Tiles are released before neighbouring walls are refreshed, so those walls no longer see
        // this building beside them.
        RemoveFromOccupyingTiles();
        if (isWall)
        {
            UpdateAdjacentWalls();
        }
    }
	/// <summary>
	/// Subclass hook called first in OnDestroy, through buildingScript.
	/// </summary>
	public virtual void OnDestroyCustom()
    {

    }
    #region Saving
    public virtual void AppendSaveData(BuildingSaveData data)
    {

    }
    public virtual void AppendLoadData(BuildingSaveData data)
    {

    }
    #endregion
}
