/*
 * Paints one pixel per map tile to show the selected building's tiles or, with nothing selected,
 * the town's territory. Update repaints only when the selected or under-construction building
 * changes, then toggles the overlay camera and mesh renderer. Each repaint fills the texture
 * black, marks neutral tiles red, clears owned tiles to transparent, and ends with one Apply.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerritoryTileOverlay : MonoBehaviour {
    
    public Camera overlayCamera;

    public MeshRenderer meshRend;

    Building prevBuilding;

    Building prevConstructBuilding;

    WorldMapNav mapNav
    {
        get { return WorldMapManager.instance.mapNav; }
    }

    Texture2D overlayTexture;

    Building building
    {
        get { return ControlManager.instance.selectedBuilding; }
    }

    // Use this for initialization
    void Start () {
        InitTexture();
    }

    // Update is called once per frame
    void Update () {
        OverlayLogic();
    }

    void InitTexture()
    {
        // Pixel (q, r) stands for tile (q, r), so the size is the map's tile counts; no mipmaps,
        // linear colour space.
        overlayTexture = new Texture2D(mapNav.mapHorizontalSize, mapNav.mapVerticalSize, TextureFormat.ARGB32, false, true);
        if (meshRend)
        {
            meshRend.material.mainTexture = overlayTexture;
        }
        // Point filtering keeps each tile a hard-edged block instead of blending into its
        // neighbours.
        overlayTexture.anisoLevel = 0;
        overlayTexture.filterMode = FilterMode.Point;
        ResetTexture();
        overlayTexture.Apply();
    }

    void OverlayLogic()
    {
        // The texture is rebuilt only when the selection or the building being placed changes,
        // not every frame.
        if (prevBuilding != building || prevConstructBuilding != ControlManager.instance.currentConstructBuilding)
        {
            UpdateOverlay();
            prevBuilding = building;
            prevConstructBuilding = ControlManager.instance.currentConstructBuilding;
        }

        // show needs tactical mode plus a building being placed or a selected building with job or
        // territory tiles; the camera also turns on whenever anything is selected or hovered, in
        // any mode.
        bool show = false;
        bool showMeshRend = false;

        if (ControlManager.instance.controlMode == ControlMode.TacticalMode)
        {
            if (ControlManager.instance.currentConstructBuilding != null)
            {
                show = true;
            }
            if (building != null)
            {
                if (building.jobTiles.Count > 0 || building.territoryTiles.Count > 0)
                {
                    show = true;
                }
            }
        }

        showMeshRend = show;

        if (ControlManager.instance.selectedBuilding != null || ControlManager.instance.hoverBuilding != null)
        {
            showMeshRend = true;
        }

        if (overlayCamera)
        {
            overlayCamera.gameObject.SetActive(showMeshRend);
        }
        if (meshRend)
        {
            meshRend.enabled = show;
        }
    }

    /// <summary>
    /// Only writes CPU-side pixels; a caller must Apply before the change shows.
    /// </summary>
    public void ResetTexture()
    {
        if (overlayTexture == null)
        {
            return;
        }

        for (int h = 0; h < overlayTexture.width; h++)
        {
            for (int v = 0; v < overlayTexture.height; v++)
            {
                
                overlayTexture.SetPixel(h, v, Color.black);
            }
        }
    }

    public void ClearPixel(int h, int v)
    {
        if (overlayTexture == null)
        {
            return;
        }

        // Transparent black, unlike ResetTexture's opaque black, so these tiles are the ones left
        // see-through.
        overlayTexture.SetPixel(h, v, new Color32(0, 0, 0, 0));
    }

    void SetNeutralPixel(int h, int v)
    {
        if (overlayTexture == null)
        {
            return;
        }

        overlayTexture.SetPixel(h, v, Color.red);
    }

    public void UpdateOverlay()
    {
        if (overlayTexture == null)
        {
            return;
        }

        ResetTexture();

        List<TileCoord> coords = new List<TileCoord>();

        if (building != null)
        {
            if (building.jobTiles.Count > 0)
            {
                // Job tiles win; territory tiles are used only when there are no job tiles, and
                // occupied tiles are added either way.
                coords = TileCoord.GetTileCoords(building.jobTiles);

            }
            else if (building.territoryTiles.Count > 0)
            {
                coords = TileCoord.GetTileCoords(building.territoryTiles);
            }

            coords.AddRange(TileCoord.GetTileCoords(building.occupyingTiles));
        }
        else
        {
            List<WorldMapTile> allTiles = new List<WorldMapTile>();
            allTiles.AddRange(TownManager.instance.territoryTiles);
            // Neutral tiles are dropped because they are painted red below rather than cleared.
            allTiles.RemoveAll(obj => obj != null && obj.neutralZone);

            coords = TileCoord.GetTileCoords(allTiles);

            foreach (WorldMapTile tile in TownManager.instance.neutralZoneTiles)
            {
                if (tile == null)
                {
                    continue;
                }

                SetNeutralPixel(tile.q, tile.r);
            }
        }

        foreach (TileCoord coord in coords)
        {
            ClearPixel(coord.q, coord.r);
        }

        overlayTexture.Apply();
    }
}
