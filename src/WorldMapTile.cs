/*
 * Holds one grid cell's contents and terrain flags, and rebuilds the tile's spawned models from
 * them. UpdateTile chooses the cliff model (randomly, unless the tile was loaded), replaces the
 * cliff, fertile and water models, and then calls UpdateRoad. UpdateRoad picks a road piece from
 * the orthogonal neighbours that also have roads and then refreshes grass and deposit visibility.
 * Models are spawned at the tile's position under the manager's tileObjectHolder, so ClearMap
 * removes them. Neighbour lookups and sizes come from WorldMapManager.instance, which must exist
 * before any of this runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using MapNavKit;

// One square map cell: what stands on it, its terrain flags and its visuals.
public class WorldMapTile : MapNavNode
{
    public Building building;
    public ResourceDeposit resourceDeposit;
    public NeutralCamp neutralCamp;

    public bool hasRoad;
    public bool hasGrass;
    public bool fertile;
    public bool hasCliff;
    public bool isWater;

    public bool territory;
    public bool neutralZone;
    public bool isBorderTile;

    public GameObject rubbleModel;

    /// <summary>
    /// Model index and number of quarter turns; index -1 means no cliff model.
    /// </summary>
    public TileCliffSaveData cliffData = new TileCliffSaveData();
    /// <summary>
    /// Created by UpdateTile with a random seed when missing; once set it is kept, so a value
    /// restored before UpdateTile survives.
    /// </summary>
    public TileVisualData visualData;

    [HideInInspector] public GameObject cliffModel;
    [HideInInspector] public GameObject roadModel;
    [HideInInspector] public GameObject fertileModel;
    [HideInInspector] public GameObject waterModel;
    [HideInInspector] public List<GameObject> grassModels = new List<GameObject>();
    /// <summary>
    /// Added the first time the tile blocks; after that it is only enabled or disabled.
    /// </summary>
    NavMeshObstacle navObstacle;

    // Offsets per TileDirection: North, East, South, West.
    static readonly int[] dirQ = { 0, 1, 0, -1 };
    /// <summary>
    /// Indexed by (int)TileDirection, so the enum must list North, East, South, West as 0 to 3;
    /// North is +r and East is +q.
    /// </summary>
    static readonly int[] dirR = { 1, 0, -1, 0 };

    //-

    // Deposits that can be built on count as empty (saplings, for instance).
    public bool IsEmpty()
    {
        return building == null && neutralCamp == null && !hasCliff && !isWater && !hasRoad
            && (resourceDeposit == null || resourceDeposit.canBeBuiltOn);
    }

    public WorldMapTile GetTileInDirection(TileDirection dir)
    {
        // The road code below treats a null result as no neighbour.
        return WorldMapManager.instance.mapNav.NodeAt<WorldMapTile>(q + dirQ[(int)dir], r + dirR[(int)dir]);
    }

    public Vector3 GetRandomPositionInTile()
    {
        // Offsets stay within 40% of the tile size on each side: with nodeSize 10 a point lands at
        // most 4 units from the centre, inside the 5-unit half tile.
        float half = WorldMapManager.instance.mapNav.nodeSize * 0.4f;
        return position + new Vector3(Random.Range(-half, half), 0, Random.Range(-half, half));
    }

    public void ClearRubble()
    {
        if (rubbleModel != null)
        {
            Destroy(rubbleModel);
        }
        // Set to null even if the model was already gone, so the field never keeps a destroyed
        // reference.
        rubbleModel = null;
    }

    public void ClearResourceDeposit(bool updateMinimap = false)
    {
        if (resourceDeposit != null)
        {
            // Destroy only happens at the end of the frame, so the list entry goes now.
            EntityManager.instance.allResourceDeposits.Remove(resourceDeposit);
            resourceDeposit.DestroyDeposit();
            resourceDeposit = null;
        }
        if (updateMinimap)
        {
            // Runs even when there was no deposit to clear.
            Minimap.instance.UpdateResourceMap();
        }
    }

    //- Visuals

    public void UpdateRoad()
    {
        if (roadModel != null)
        {
            Destroy(roadModel);
        }
        roadModel = null;
        if (hasRoad)
        {
            // Collects, in TileDirection order, each direction whose neighbour also has a road; a
            // tile with road neighbours to the North and East passes North and East.
            List<TileDirection> dirs = new List<TileDirection>();
            foreach (TileDirection dir in System.Enum.GetValues(typeof(TileDirection)))
            {
                WorldMapTile t = GetTileInDirection(dir);
                if (t != null && t.hasRoad)
                {
                    dirs.Add(dir);
                }
            }
            // Zero quarter turns: the piece keeps its prefab rotation.
            roadModel = SpawnModel(Global.instance.tiling.roads.GetTileFromDirections(dirs), 0);
        }
        // Runs even without a road, so removing a road shows the grass again.
        UpdateTileDisplay();
    }

    /// <summary>
    /// Refreshes only the neighbours, not this tile, so call it after changing hasRoad here to let
    /// them pick new pieces.
    /// </summary>
    public void UpdateAdjacentRoads()
    {
        foreach (TileDirection dir in System.Enum.GetValues(typeof(TileDirection)))
        {
            WorldMapTile t = GetTileInDirection(dir);
            if (t != null)
            {
                t.UpdateRoad();
            }
        }
    }

    // Grass and the deposit model hide under a building; grass also under a road.
    public void UpdateTileDisplay()
    {
        bool showGrass = building == null && !hasRoad;
        foreach (GameObject grass in grassModels)
        {
            if (grass != null)
            {
                grass.SetActive(showGrass);
            }
        }
        if (resourceDeposit != null)
        {
            resourceDeposit.ShowModel(building == null);
        }
    }

    // loaded: keep the saved cliff and visual data instead of rolling new ones.
    public void UpdateTile(bool loaded)
    {
        WorldMapGenerator gen = WorldMapManager.instance.mapGenerator;
        if (visualData == null)
        {
            visualData = new TileVisualData();
            // The integer Random.Range excludes its maximum, so the seed lies between 0 and
            // int.MaxValue - 1.
            visualData.seed = Random.Range(0, int.MaxValue);
        }
        if (!loaded && hasCliff)
        {
            // Only newly generated cliffs are rolled; a loaded tile keeps its saved index and
            // rotation. With no cliff prefabs the index is -1, and the range check below then
            // gives no model.
            cliffData.modelIndex = gen.cliffPrefabs.Count > 0 ? Random.Range(0, gen.cliffPrefabs.Count) : -1;
            cliffData.rotation = Random.Range(0, 4);
        }

        GameObject cliffPrefab = null;
        if (hasCliff && cliffData.modelIndex >= 0 && cliffData.modelIndex < gen.cliffPrefabs.Count)
        {
            cliffPrefab = gen.cliffPrefabs[cliffData.modelIndex];
        }
        ReplaceModel(ref cliffModel, cliffPrefab, cliffData.rotation);
        // Fertile ground shows only on plain land: a cliff or water hides it even when fertile is
        // set.
        ReplaceModel(ref fertileModel, fertile && !hasCliff && !isWater ? gen.fertilePrefab : null, 0);
        ReplaceModel(ref waterModel, isWater ? gen.waterTilePrefab : null, 0);

        UpdateRoad();
    }

    /// <summary>
    /// The old model is always destroyed; a null prefab leaves the field null, which removes that
    /// feature from the tile.
    /// </summary>
    void ReplaceModel(ref GameObject model, GameObject prefab, int quarterTurns)
    {
        if (model != null)
        {
            Destroy(model);
        }
        model = SpawnModel(prefab, quarterTurns);
    }

    GameObject SpawnModel(GameObject prefab, int quarterTurns)
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject model = Instantiate(prefab, position, prefab.transform.rotation, WorldMapManager.instance.tileObjectHolder);
        // Turns the model 90 degrees per quarter turn about its own y axis on top of the prefab's
        // rotation, so rotation 3 gives 270 degrees.
        model.transform.Rotate(new Vector3(0, 1, 0), 90 * quarterTurns);
        return model;
    }

    // Cliffs and water block walkers.
    public void UpdateNavObstacle(float size)
    {
        bool block = hasCliff || isWater;
        if (navObstacle == null)
        {
            if (!block)
            {
                // A tile that has never blocked gets no obstacle component at all.
                return;
            }
            navObstacle = gameObject.AddComponent<NavMeshObstacle>();
            navObstacle.shape = NavMeshObstacleShape.Box;
            navObstacle.size = new Vector3(size, size, size);
            // A cube with the given side length; carving cuts a hole in the NavMesh instead of
            // relying on agents to steer around the obstacle.
            navObstacle.carving = true;
        }
        navObstacle.enabled = block;
    }
}
