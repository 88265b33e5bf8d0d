/*
 * Generates a new world map in fixed stages and rebuilds tile visuals for both generated and
 * loaded maps. GenerateMap clears the map, lists every grid tile and flags the border ring, then
 * reserves a start area around the centre keep footprint before growing lakes, cliffs and fertile
 * patches, then start resources, forests, stone and iron (seeded next to cliffs where possible),
 * neutral camps and grass. IsFreeLand ties the stages together: a cluster only grows on tiles no
 * earlier stage has claimed, so call order decides which feature wins. FinishMap then builds tile,
 * grass, deposit, cliff, water-ridge and ground visuals and nav obstacles; the keep itself is
 * placed by PlaceStartBuilding.
 */
using System.Collections.Generic;
using UnityEngine;

// Builds a new map (terrain, deposits, neutral camps) and rebuilds tile visuals for new and loaded maps.
// Every random choice goes through UnityEngine.Random, so a seed gives the same map.
public class WorldMapGenerator : MonoBehaviour
{
    public GroundModel groundModel;

    // Unbuildable ring of beach along the map edge.
    public int borderSize = 3;
    // Around the keep: no random terrain, deposits or camps.
    public int startAreaRadius = 6;

    /// <summary>
    /// Each row gives how many clusters to grow and the size range; sizes are drawn from min to max
    /// inclusive.
    /// </summary>
    public int lakeCount = 4, lakeMinSize = 5, lakeMaxSize = 16;
    public int cliffCount = 10, cliffMinSize = 4, cliffMaxSize = 12;
    public int fertileCount = 6, fertileMinSize = 6, fertileMaxSize = 16;
    public int forestCount = 14, forestMinSize = 6, forestMaxSize = 24;
    public int stoneCount = 6, stoneMinSize = 2, stoneMaxSize = 5;
    public int ironCount = 5, ironMinSize = 2, ironMaxSize = 4;
    /// <summary>
    /// Per-tile chance, checked in ScatterGrass on tiles with no cliff, water, fertile land or
    /// camp.
    /// </summary>
    public float grassChance = 0.3f;

    /// <summary>
    /// Camps per tier; the array index is cast to NeutralCampTier, so 0 is weak and 2 is strong.
    /// </summary>
    public int weakCampCount = 3, mediumCampCount = 2, strongCampCount = 2;
    /// <summary>
    /// Minimum Chebyshev distance between camp centres.
    /// </summary>
    public int campSpacing = 10;
    public NeutralCamp mysteriousCavePrefab;

    public List<GameObject> cliffPrefabs = new List<GameObject>();
    public List<GameObject> grassPrefabs = new List<GameObject>();
    public GameObject fertilePrefab;
    public GameObject waterTilePrefab;
    public WaterRidge waterRidgePrefab;

    [HideInInspector] public WorldMapTile startTile;
    /// <summary>
    /// Ridges and combined cliff meshes are tracked so a rebuild can destroy the previous ones
    /// first.
    /// </summary>
    List<WaterRidge> waterRidges = new List<WaterRidge>();
    List<GameObject> combinedCliffs = new List<GameObject>();
    HashSet<WorldMapTile> startArea = new HashSet<WorldMapTile>();

    /// <summary>
    /// Added to the start area's farthest reach to give the minimum camp distance from the start
    /// tile.
    /// </summary>
    const int campZoneRadius = 8;

    void Awake()
    {
        if (groundModel == null)
        {
            groundModel = GetComponentInChildren<GroundModel>();
        }
    }

    //- Generation

    public void PopulateAllTiles()
    {
        WorldMapManager map = WorldMapManager.instance;
        WorldMapNav nav = map.mapNav;
        // The grid is built before any tile is read from it.
        nav.CreateGrid();
        map.allTiles.Clear();
        int w = nav.mapHorizontalSize, h = nav.mapVerticalSize;
        for (int r = 0; r < h; r++)
        {
            for (int q = 0; q < w; q++)
            {
                WorldMapTile tile = nav.NodeAt<WorldMapTile>(q, r);
                if (tile == null)
                {
                    continue;
                }
                // With a width of 40 and borderSize 3, columns 0 to 2 and 37 to 39 are border
                // tiles.
                tile.isBorderTile = q < borderSize || r < borderSize || q >= w - borderSize || r >= h - borderSize;
                map.allTiles.Add(tile);
            }
        }
        map.UpdateMapBounds();
        PlaceMapEntrances();
    }

    public void GenerateMap()
    {
        WorldMapManager.instance.ClearMap();
        PopulateAllTiles();
        startTile = CentreTile();
        int territoryRange = KeepTerritoryRange();
        // The start area reaches at least one ring past the keep's territory: with territory 5 and
        // radius 6 it expands by 6, while territory 8 expands it by 9.
        startArea = new HashSet<WorldMapTile>(KeepBox(Mathf.Max(territoryRange + 1, startAreaRadius)));

        // Lakes, cliffs and fertile patches claim land first, so later deposits avoid them.
        GrowClusters(lakeCount, lakeMinSize, lakeMaxSize, null, t => t.isWater = true);
        GrowClusters(cliffCount, cliffMinSize, cliffMaxSize, null, t => t.hasCliff = true);
        GrowClusters(fertileCount, fertileMinSize, fertileMaxSize, null, t => t.fertile = true);
        PlaceStartResources(territoryRange);
        GrowClusters(forestCount, forestMinSize, forestMaxSize, null, t => PlaceDeposit(ResourceDepositType.Trees, t));
        // Stone and iron prefer seeds next to a cliff, using any free tile when none is left.
        GrowClusters(stoneCount, stoneMinSize, stoneMaxSize, NextToCliff, t => PlaceDeposit(ResourceDepositType.Stone, t));
        GrowClusters(ironCount, ironMinSize, ironMaxSize, NextToCliff, t => PlaceDeposit(ResourceDepositType.Iron, t));
        PlaceNeutralCamps();
        ScatterGrass();
        FinishMap();
    }

    // Open land only: no terrain, deposits, camps or keep.
    public void GenerateMapBattleTester()
    {
        WorldMapManager.instance.ClearMap();
        PopulateAllTiles();
        startTile = CentreTile();
        // Clears any start area left from an earlier generation.
        startArea.Clear();
        ScatterGrass();
        FinishMap();
    }

    void FinishMap()
    {
        foreach (WorldMapTile tile in WorldMapManager.instance.allTiles)
        {
            // Tiles update before the model passes so those passes read settled tile state.
            tile.UpdateTile(false);
        }
        GenerateGrassModels();
        GenerateDepositModels();
        CombineCliffModels();
        GenerateWaterRidges();
        groundModel.Randomize();
        groundModel.UpdateGroundTexture();
        UpdateNavObstacles();
        // Nothing else refreshes the minimap for a new map (GenerateDepositModels did the resource layer).
        Minimap.instance.UpdateBaseMap();
    }

    public void PlaceStartBuilding()
    {
        // Uses the keep from the prefab set when one is given, otherwise the separate keepPrefab.
        Building prefab = Global.instance.buildings.prefabs.keep;
        if (prefab == null)
        {
            prefab = Global.instance.buildings.keepPrefab;
        }
        // The footprint is cleared of deposits and rubble before the keep is placed.
        foreach (WorldMapTile t in KeepBox(0))
        {
            t.ClearResourceDeposit();
            t.ClearRubble();
        }
        Building keep = Instantiate(prefab, startTile.position, Quaternion.identity);
        keep.PlaceBuilding(startTile, false);
        // The lord and the camera need the keep this frame, before BuildingKeep.Start runs.
        TownManager.instance.keep = keep.GetComponent<BuildingKeep>();
    }

    // Invaders land at the middle of each map side; derived from the grid alone so a loaded map gets the same ones.
    void PlaceMapEntrances()
    {
        int w = WorldMapManager.instance.mapNav.mapHorizontalSize, h = WorldMapManager.instance.mapNav.mapVerticalSize;
        // Midpoints of the top, right, bottom and left edges: on a 40 by 30 grid these are
        // (20,29), (39,15), (20,0) and (0,15).
        foreach (WorldMapTile tile in new WorldMapTile[] { Tile(w / 2, h - 1), Tile(w - 1, h / 2), Tile(w / 2, 0), Tile(0, h / 2) })
        {
            // Null tiles are skipped, so a grid missing an edge midpoint gets fewer entrances.
            if (tile == null)
            {
                continue;
            }
            GameObject entrance = new GameObject("MapEntrance");
            entrance.transform.SetParent(WorldMapManager.instance.tileObjectHolder, false);
            entrance.transform.position = tile.position;
            entrance.AddComponent<MapEntrance>();
        }
    }

    //- Terrain helpers

    WorldMapTile Tile(int q, int r)
    {
        return WorldMapManager.instance.mapNav.NodeAt<WorldMapTile>(q, r);
    }

    WorldMapTile CentreTile()
    {
        return Tile(WorldMapManager.instance.mapNav.mapHorizontalSize / 2, WorldMapManager.instance.mapNav.mapVerticalSize / 2);
    }

    // Tiles of the box, clipped to the map.
    List<WorldMapTile> Box(int minQ, int minR, int maxQ, int maxR)
    {
        List<WorldMapTile> tiles = new List<WorldMapTile>();
        for (int r = minR; r <= maxR; r++)
        {
            for (int q = minQ; q <= maxQ; q++)
            {
                WorldMapTile t = Tile(q, r);
                if (t != null)
                {
                    tiles.Add(t);
                }
            }
        }
        return tiles;
    }

    static int Distance(WorldMapTile a, WorldMapTile b)
    {
        // Chebyshev distance: from (2,3) to (7,5) it is 5.
        return Mathf.Max(Mathf.Abs(a.q - b.q), Mathf.Abs(a.r - b.r));
    }

    Building KeepPrefab()
    {
        Building prefab = Global.instance.buildings.prefabs.keep;
        return prefab != null ? prefab : Global.instance.buildings.keepPrefab;
    }

    int KeepTerritoryRange()
    {
        Building keep = KeepPrefab();
        // Without a keep prefab, startAreaRadius stands in as the territory range.
        return keep != null ? keep.stats.territoryRange : startAreaRadius;
    }

    // The keep footprint on startTile grown by expand. Footprints run along +x and -z from the placed tile.
    List<WorldMapTile> KeepBox(int expand)
    {
        Building keep = KeepPrefab();
        // Max(1, ...) keeps a zero-sized footprint to a single tile.
        int w = keep != null ? Mathf.Max(1, keep.tileSize.width) : 1;
        int h = keep != null ? Mathf.Max(1, keep.tileSize.height) : 1;
        // With startTile at (20,15), a 2 by 3 keep and expand 1, the box spans q 19 to 22 and r 12
        // to 16.
        return Box(startTile.q - expand, startTile.r - h + 1 - expand, startTile.q + w - 1 + expand, startTile.r + expand);
    }

    bool IsFreeLand(WorldMapTile t)
    {
        // Free land is not border, not in the start area, and has no cliff, water, fertile soil or
        // deposit.
        return t != null && !t.isBorderTile && !startArea.Contains(t) && !t.hasCliff && !t.isWater && !t.fertile && t.resourceDeposit == null;
    }

    bool NextToCliff(WorldMapTile t)
    {
        foreach (TileDirection dir in System.Enum.GetValues(typeof(TileDirection)))
        {
            WorldMapTile n = t.GetTileInDirection(dir);
            if (n != null && n.hasCliff)
            {
                return true;
            }
        }
        return false;
    }

    // Seeds count clusters on free land (preferring seedRule tiles) and grows each by random steps.
    void GrowClusters(int count, int minSize, int maxSize, System.Predicate<WorldMapTile> seedRule, System.Action<WorldMapTile> apply)
    {
        List<WorldMapTile> allTiles = WorldMapManager.instance.allTiles;
        for (int i = 0; i < count; i++)
        {
            // Seeds are recomputed for every cluster, so tiles claimed by earlier clusters are
            // excluded.
            List<WorldMapTile> seeds = allTiles.FindAll(t => IsFreeLand(t) && (seedRule == null || seedRule(t)));
            if (seeds.Count <= 0)
            {
                seeds = allTiles.FindAll(IsFreeLand);
            }
            if (seeds.Count <= 0)
            {
                // Stops all remaining clusters of this kind once no free land is left.
                return;
            }
            int size = Random.Range(minSize, maxSize + 1);
            List<WorldMapTile> cluster = new List<WorldMapTile> { seeds[Random.Range(0, seeds.Count)] };
            // Attempts are capped at size times 8 (40 for size 5), so a boxed-in seed cannot loop
            // forever and the cluster may end up smaller.
            for (int tries = 0; cluster.Count < size && tries < size * 8; tries++)
            {
                // Steps from a random member in one of the direction values 0 to 3.
                WorldMapTile next = cluster[Random.Range(0, cluster.Count)].GetTileInDirection((TileDirection)Random.Range(0, 4));
                if (IsFreeLand(next) && !cluster.Contains(next))
                {
                    cluster.Add(next);
                }
            }
            // Applied only after growth, so the cluster's own tiles stay free land while it grows.
            cluster.ForEach(apply);
        }
    }

    void PlaceDeposit(ResourceDepositType type, WorldMapTile tile)
    {
        ResourceDeposit prefab = Global.instance.items.resourceDepositPrefabs.GetPrefab(type);
        if (prefab != null)
        {
            prefab.CloneAndPlace(tile, false, false);
        }
    }

    // The keep's territory is the only buildable land at first, so it must hold what the first
    // buildings need: fields on fertile land, a fishing hut by water, a woodcutter, a quarry and a mine.
    void PlaceStartResources(int territoryRange)
    {
        // Border tiles are removed from the keep's territory box.
        List<WorldMapTile> territory = KeepBox(territoryRange).FindAll(t => !t.isBorderTile);
        // The keep footprint plus one ring is reserved so no feature touches the keep.
        HashSet<WorldMapTile> reserved = new HashSet<WorldMapTile>(KeepBox(1));
        // Fertile land falls back to a 3 by 3 block when no 4 by 4 block fits; the other features
        // are simply skipped when they find no room.
        if (!PlaceStartFeature(territory, reserved, 4, 4, t => t.fertile = true))
        {
            PlaceStartFeature(territory, reserved, 3, 3, t => t.fertile = true);
        }
        PlaceStartFeature(territory, reserved, 2, 2, t => t.isWater = true);
        PlaceStartFeature(territory, reserved, 3, 2, t => PlaceDeposit(ResourceDepositType.Trees, t));
        PlaceStartFeature(territory, reserved, 2, 1, t => PlaceDeposit(ResourceDepositType.Stone, t));
        PlaceStartFeature(territory, reserved, 2, 1, t => PlaceDeposit(ResourceDepositType.Iron, t));
    }

    // A w x h block inside area; its one-tile ring stays clear of other features, so a building always fits next to it.
    bool PlaceStartFeature(List<WorldMapTile> area, HashSet<WorldMapTile> reserved, int w, int h, System.Action<WorldMapTile> apply)
    {
        HashSet<WorldMapTile> areaSet = new HashSet<WorldMapTile>(area);
        // Every area tile is tried as the block's low corner, in random order.
        List<WorldMapTile> corners = new List<WorldMapTile>(area);
        Shuffle(corners);
        foreach (WorldMapTile c in corners)
        {
            List<WorldMapTile> block = Box(c.q, c.r, c.q + w - 1, c.r + h - 1);
            // A count below w times h means the block was clipped by the map edge.
            if (block.Count != w * h || !block.TrueForAll(t => areaSet.Contains(t) && !reserved.Contains(t)))
            {
                continue;
            }
            // Reserves the block plus a one-tile ring: a 2 by 2 block at (10,10) reserves q and r
            // 9 to 12, 16 tiles.
            reserved.UnionWith(Box(c.q - 1, c.r - 1, c.q + w, c.r + h));
            block.ForEach(apply);
            return true;
        }
        return false;
    }

    static void Shuffle(List<WorldMapTile> list)
    {
        // Fisher–Yates shuffle drawing from UnityEngine.Random, so it follows the map seed.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            WorldMapTile tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    //- Neutral camps

    // Camp zones stay outside the start area; weak camps sit in the nearest third of the free spots, strong ones in the farthest.
    void PlaceNeutralCamps()
    {
        int minDistance = campZoneRadius;
        foreach (WorldMapTile t in startArea)
        {
            // The minimum is the start area's farthest reach plus campZoneRadius: a start area
            // reaching 9 tiles gives 17.
            minDistance = Mathf.Max(minDistance, Distance(t, startTile) + campZoneRadius);
        }
        List<WorldMapTile> spots = WorldMapManager.instance.allTiles.FindAll(t => Distance(t, startTile) >= minDistance && CampFits(t));
        // Sorted nearest first, so the thirds run from near to far.
        spots.Sort((a, b) => Distance(a, startTile).CompareTo(Distance(b, startTile)));
        List<WorldMapTile> placed = new List<WorldMapTile>();
        int[] counts = { weakCampCount, mediumCampCount, strongCampCount };
        List<WorldMapTile> band = spots;
        for (int tier = 0; tier < counts.Length; tier++)
        {
            // Integer thirds: 30 spots give bands 0–9, 10–19 and 20–29, while 10 spots give 0–2,
            // 3–5 and 6–9.
            int start = tier * spots.Count / 3;
            band = spots.GetRange(start, (tier + 1) * spots.Count / 3 - start);
            for (int i = 0; i < counts[tier]; i++)
            {
                PlaceCamp(Global.instance.buildings.GetRandomNeutralCampOfTier((NeutralCampTier)tier), band, placed);
            }
        }
        // After the loop, band is the farthest third, so the cave goes among the strong camps.
        PlaceCamp(mysteriousCavePrefab, band, placed);
        // Camp zones are refreshed once all camps are in.
        TownManager.instance.UpdateNeutralZoneTiles();
    }

    bool CampFits(WorldMapTile centre)
    {
        List<WorldMapTile> tiles = Box(centre.q - 1, centre.r - 1, centre.q + 1, centre.r + 1);
        // A count of 9 means the 3 by 3 footprint is not clipped by the map edge.
        return tiles.Count == 9 && tiles.TrueForAll(t => !t.isBorderTile && !t.hasCliff && !t.isWater && t.neutralCamp == null && !startArea.Contains(t));
    }

    void PlaceCamp(NeutralCamp prefab, List<WorldMapTile> band, List<WorldMapTile> placed)
    {
        if (prefab == null)
        {
            return;
        }
        // A candidate must still fit and keep campSpacing from every camp placed so far.
        List<WorldMapTile> free = band.FindAll(t => CampFits(t) && placed.TrueForAll(p => Distance(p, t) >= campSpacing));
        if (free.Count <= 0)
        {
            // With no room left in the band, the camp is silently skipped.
            return;
        }
        WorldMapTile centre = free[Random.Range(0, free.Count)];
        foreach (WorldMapTile t in Box(centre.q - 1, centre.r - 1, centre.q + 1, centre.r + 1))
        {
            t.ClearResourceDeposit();
            t.hasGrass = false;
        }
        NeutralCamp camp = Instantiate(prefab, centre.position, Quaternion.identity);
        camp.Init();
        placed.Add(centre);
    }

    void ScatterGrass()
    {
        foreach (WorldMapTile t in WorldMapManager.instance.allTiles)
        {
            t.hasGrass = !t.hasCliff && !t.isWater && !t.fertile && t.neutralCamp == null && Random.value < grassChance;
        }
    }

    //- Visuals (new and loaded maps)

    // Placement comes from the tile's saved seed, so a loaded tile gets the same grass.
    public void GenerateGrassModels()
    {
        // Offsets stay within 40% of the node size each way, keeping grass inside its tile.
        float half = WorldMapManager.instance.mapNav.nodeSize * 0.4f;
        foreach (WorldMapTile tile in WorldMapManager.instance.allTiles)
        {
            foreach (GameObject grass in tile.grassModels)
            {
                if (grass != null)
                {
                    Destroy(grass);
                }
            }
            tile.grassModels.Clear();
            if (tile.hasGrass && !tile.hasCliff && !tile.isWater && grassPrefabs.Count > 0)
            {
                // A per-tile System.Random seeded from the saved seed gives the same one to three
                // grass models without touching the UnityEngine.Random sequence.
                System.Random rng = new System.Random(tile.visualData.seed);
                int count = rng.Next(1, 4);
                for (int i = 0; i < count; i++)
                {
                    GameObject prefab = grassPrefabs[rng.Next(grassPrefabs.Count)];
                    Vector3 pos = tile.position + new Vector3((float)(rng.NextDouble() * 2 - 1) * half, 0, (float)(rng.NextDouble() * 2 - 1) * half);
                    Quaternion rot = Quaternion.Euler(0, rng.Next(360), 0);
                    if (prefab != null)
                    {
                        tile.grassModels.Add(Instantiate(prefab, pos, rot, WorldMapManager.instance.tileObjectHolder));
                    }
                }
            }
            tile.UpdateTileDisplay();
        }
    }

    // Only finishes deposits that exist already (a loaded map has recreated its own).
    public void GenerateDepositModels()
    {
        foreach (ResourceDeposit deposit in EntityManager.instance.allResourceDeposits)
        {
            if (deposit == null)
            {
                continue;
            }
            deposit.UpdateTreeModel();
            if (deposit.tile != null)
            {
                // The deposit model is hidden while a building stands on its tile.
                deposit.ShowModel(deposit.tile.building == null);
            }
        }
        Minimap.instance.UpdateResourceMap();
    }

    public void CombineCliffModels()
    {
        foreach (GameObject obj in combinedCliffs)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }
        combinedCliffs.Clear();
        List<MeshRenderer> renderers = new List<MeshRenderer>();
        foreach (WorldMapTile tile in WorldMapManager.instance.allTiles)
        {
            if (tile.cliffModel != null)
            {
                renderers.AddRange(tile.cliffModel.GetComponentsInChildren<MeshRenderer>());
            }
        }
        if (renderers.Count <= 0)
        {
            return;
        }
        // Merging is split into several meshes so each stays under a vertex limit.
        foreach (MeshRenderer combined in MeshCombiner.CombineMeshesVertexLimit(renderers, "Cliffs"))
        {
            if (combined != null)
            {
                combined.transform.SetParent(WorldMapManager.instance.tileObjectHolder, true);
                combinedCliffs.Add(combined.gameObject);
            }
        }
        // Colliders and obstacles on the originals stay; only their drawing moves to the combined mesh.
        foreach (MeshRenderer rend in renderers)
        {
            // The original renderers are turned off so the cliffs are not drawn twice.
            rend.enabled = false;
        }
    }

    public void GenerateWaterRidges()
    {
        foreach (WaterRidge ridge in waterRidges)
        {
            if (ridge != null)
            {
                Destroy(ridge.gameObject);
            }
        }
        waterRidges.Clear();
        if (waterRidgePrefab == null)
        {
            return;
        }
        foreach (WorldMapTile tile in WorldMapManager.instance.allTiles)
        {
            if (!tile.isWater)
            {
                continue;
            }
            foreach (TileDirection dir in System.Enum.GetValues(typeof(TileDirection)))
            {
                WorldMapTile n = tile.GetTileInDirection(dir);
                if (n != null && !n.isWater)
                {
                    // One ridge per water edge that faces land, turned by the direction's index.
                    WaterRidge ridge = Instantiate(waterRidgePrefab, tile.position, waterRidgePrefab.transform.rotation, WorldMapManager.instance.tileObjectHolder);
                    ridge.Rotate((int)dir);
                    waterRidges.Add(ridge);
                }
            }
        }
    }

    public void UpdateNavObstacles()
    {
        float size = WorldMapManager.instance.mapNav.nodeSize;
        foreach (WorldMapTile tile in WorldMapManager.instance.allTiles)
        {
            // Each tile rebuilds its obstacle at the grid's node size.
            tile.UpdateNavObstacle(size);
        }
    }
}
