/*
 * Keeps one persistent map manager that links the grid (mapNav), the generator and the list of
 * tiles, and works out the map's world-space bounds. Awake sets up the single instance and fills
 * any unassigned references from components on the same object before it computes the bounds, so
 * mapNav must be found by then. Each frame it shows the grid overlay only in tactical mode, and it
 * refreshes every resource deposit's tree model when the control mode changes or treetops are
 * toggled. Tile lookups by position or by neighbourhood go through mapNav, and ClearMap removes
 * the grid and every spawned tile object.
 */
using System.Collections.Generic;
using UnityEngine;

// Owns the tile grid and answers tile queries for the rest of the game.
public class WorldMapManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first manager to wake; any later manager destroys its own object.
    /// </summary>
    public static WorldMapManager instance;

    public WorldMapNav mapNav;
    public WorldMapGenerator mapGenerator;

    public List<WorldMapTile> allTiles = new List<WorldMapTile>();
    public MapBounds mapBounds = new MapBounds();

    // Parent of every generated object on the map, so ClearMap can remove them in one go.
    public Transform tileObjectHolder;

    public bool enableGridOverlay;
    public GameObject gridOverlay;

    public bool hideTreetops;
    /// <summary>
    /// Starts at the enum's default value, so the first Update refreshes the trees only if the
    /// current mode differs from it.
    /// </summary>
    ControlMode lastControlMode;

    void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            // The return keeps a duplicate from overwriting its references or recomputing bounds
            // while it is being destroyed.
            Destroy(gameObject);
            return;
        }
        if (mapNav == null)
        {
            mapNav = GetComponent<WorldMapNav>();
        }
        if (mapGenerator == null)
        {
            mapGenerator = GetComponent<WorldMapGenerator>();
        }
        if (tileObjectHolder == null)
        {
            // Parented without keeping world values, so the holder sits at the manager's local
            // origin.
            tileObjectHolder = new GameObject("TileObjects").transform;
            tileObjectHolder.SetParent(transform, false);
        }
        // Reads mapNav, so it must run after the lookups above; with no WorldMapNav assigned or
        // attached this line throws.
        UpdateMapBounds();
    }

    void Update()
    {
        bool tactical = ControlManager.instance != null && ControlManager.instance.controlMode == ControlMode.TacticalMode;
        if (gridOverlay != null)
        {
            gridOverlay.SetActive(enableGridOverlay && tactical);
        }
        // Tree models show trunks only in tactical mode, so a mode change refreshes them.
        if (ControlManager.instance != null && ControlManager.instance.controlMode != lastControlMode)
        {
            lastControlMode = ControlManager.instance.controlMode;
            UpdateTreeModels();
        }
    }

    public void UpdateMapBounds()
    {
        // For a 64-tile map with nodeSize 10, half is 32 * 10 = 320, so the bounds run from 320
        // units below the manager's x to 320 above it.
        float half = (mapNav.mapHorizontalSize / 2) * mapNav.nodeSize;
        float halfZ = (mapNav.mapVerticalSize / 2) * mapNav.nodeSize;
        Vector3 c = transform.position;
        mapBounds.minX = c.x - half;
        mapBounds.maxX = c.x + half;
        mapBounds.minZ = c.z - halfZ;
        mapBounds.maxZ = c.z + halfZ;
    }

    public void ToggleTreeTops()
    {
        hideTreetops = !hideTreetops;
        UpdateTreeModels();
    }

    void UpdateTreeModels()
    {
        // EntityManager.instance must exist here; null entries are skipped so that destroyed
        // deposits do nothing.
        foreach (ResourceDeposit deposit in EntityManager.instance.allResourceDeposits)
        {
            if (deposit != null)
            {
                deposit.UpdateTreeModel();
            }
        }
    }

    //- Tile queries

    public WorldMapTile GetTileAtPosition(Vector3 position)
    {
        return mapNav.NodeAtWorldPosition<WorldMapTile>(position);
    }

    // Tiles within range steps (diagonal steps only when mapNav.diagonalNeighbours is set).
    public List<WorldMapTile> GetTilesAround(WorldMapTile tile, int range, bool includeCenter = true)
    {
        List<WorldMapTile> tiles = new List<WorldMapTile>();
        if (tile == null)
        {
            // A null tile gives an empty list rather than throwing.
            return tiles;
        }
        if (includeCenter)
        {
            // The centre is included by default here, unlike GetTilesAroundSimple, where it is
            // left out by default.
            tiles.Add(tile);
        }
        tiles.AddRange(mapNav.NodesAround<WorldMapTile>(tile, range));
        return tiles;
    }

    // The square of tiles within range on both axes, clipped to the map.
    public List<WorldMapTile> GetTilesAroundSimple(WorldMapTile tile, int range, bool includeCenter = false)
    {
        List<WorldMapTile> tiles = new List<WorldMapTile>();
        if (tile == null)
        {
            return tiles;
        }
        // Scans (2 * range + 1) squared cells: range 1 around (5,5) checks q and r from 4 to 6,
        // nine cells, and drops the centre unless includeCenter is set.
        for (int r = tile.r - range; r <= tile.r + range; r++)
        {
            for (int q = tile.q - range; q <= tile.q + range; q++)
            {
                WorldMapTile t = mapNav.NodeAt<WorldMapTile>(q, r);
                if (t != null && (includeCenter || t != tile))
                {
                    tiles.Add(t);
                }
            }
        }
        return tiles;
    }

    //-

    public void ClearMap()
    {
        mapNav.ClearGrid();
        foreach (Transform child in tileObjectHolder)
        {
            // Destroy takes effect at the end of the frame, so destroying children while looping
            // over the holder does not disturb the loop.
            Destroy(child.gameObject);
        }
        allTiles.Clear();
        // Leaves the generator holding no tile from the cleared map.
        mapGenerator.startTile = null;
    }
}
