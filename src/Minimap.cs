/*
 * Builds and drives the strategic minimap. Start paints a base terrain texture with one pixel per
 * tile. An overlay of roads, buildings and neutral camps is repainted every second. A resource
 * layer is painted only when requested. Each frame the mouse is turned into a local point in
 * mapRect and then into a tile coordinate, and holding the left button over a tile moves the
 * tactical camera target there. Markers and pings are tracked in lists that are pruned of
 * destroyed entries and can be cleared. World positions are turned into map-local coordinates for
 * them and for the view box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour set for every minimap layer. Serializable so it can be edited as a field of Minimap.
/// </summary>
[System.Serializable]
public class MiniMapColors
{
    public Color baseGround;
    public Color cliffs;
    public Color water;
    public Color fertile;
    public Color buildingGeneral;
    public Color buildingWall;
    public Color buildingGate;
    public Color buildingTower;
    public Color buildingTrap;
    public Color neutralCamp;
    public Color roads;
}

public class Minimap : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake keeps this slot, and later ones destroy their whole GameObject.
    /// </summary>
    public static Minimap instance;
    public bool overMinimap;
    public MinimapViewBox viewBox;
    public MiniMapColors miniMapColors;
    public WorldMapNav mapNav;
    public RectTransform mapRect;
    public Image mapImage;
    public Texture2D mapTexture;
    Sprite mapSprite;
    public Image entityImage;

    public Texture2D entityTexture;
    Sprite entitySprite;

    public Image resourceImage;
    public Texture2D resourceTexture;
    Sprite resourceSprite;

    /// <summary>
    /// mousePos is the pointer's local point inside mapRect, and hoverTilePos the tile under it.
    /// Both are nullPos when there is none.
    /// </summary>
    public Vector2 mousePos;
    public Vector2 hoverTilePos;

    public List<MinimapMarker> markers = new List<MinimapMarker>();
    public MinimapMarker buildingMarkerPrefab;
    public RectTransform buildingMarkerHolder;
    
    public MinimapMarker squadMarkerPrefab;
    public RectTransform squadMarkerHolder;
    
    public MinimapMarker invasionShipMarkerPrefab;
    public RectTransform invasionShipMarkerHolder;

    public MinimapPing pingPrefab;
    public RectTransform pingHolder;
    List<MinimapPing> allPings = new List<MinimapPing>();

    public float scale;
    public Camera minimapCam;

    /// <summary>
    /// Seconds left until the next overlay repaint. At 0 the first Update repaints straight away.
    /// </summary>
    public float mapUpdateTimer;
    private const float mapUpdateDelay= 1;

    /// <summary>
    /// Sentinel for "no position", checked by equality. A real point at exactly (-1, -1) would be
    /// read as none.
    /// </summary>
    Vector2 nullPos = new Vector2(-1, -1);

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        if (viewBox != null)
        {
            viewBox.minimap = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Requires WorldMapManager.instance to exist before this Start runs.
        mapNav = WorldMapManager.instance.mapNav;

        UpdateBaseMap();
    }

    // Update is called once per frame
    void Update()
    {
        MainLogic();
        CleanMarkersList();
    }

    void MainLogic()
    {
        overMinimap = IsOverMiniMap();
        // Reset every frame, so a position from when the pointer was over the map does not linger
        // after it leaves.
        mousePos = nullPos;

        if (overMinimap)
        {
            mousePos = GetMapMousePos();
        }

        // The order matters: mousePos feeds the hover tile, and the hover tile feeds
        // CamControlLogic.
        hoverTilePos = GetHoverTilePosition();

        MinimapUpdateLogic();
        CamControlLogic();
    }

    void MinimapUpdateLogic()
    {
        // Example: with a 1 second delay the overlay is repainted about once a second whatever the
        // frame rate, and an overshoot below zero triggers on the next frame.
        if (mapUpdateTimer > 0)
        {
            mapUpdateTimer -= Time.deltaTime;
        }
        else
        {
            UpdateEntityMap();
            mapUpdateTimer = mapUpdateDelay;
        }
    }

    public void UpdateBaseMap()
    {
        if(mapNav == null || mapImage == null)
        {
            return;
        }

        // Runtime sprites and textures are Unity objects that are not freed by dropping the
        // reference, so the old pair is destroyed before the replacement is made.
        if (mapSprite != null)
        {
            Destroy(mapSprite);
        }

        if (mapTexture != null)
        {
            Destroy(mapTexture);
        }

        mapTexture = new Texture2D(mapNav.mapHorizontalSize, mapNav.mapVerticalSize);

        for(int i = 0; i < mapNav.mapHorizontalSize; i++)
        {
            for(int j = 0; j <mapNav.mapVerticalSize; j++)
            {
                WorldMapTile tile = mapNav.NodeAt<WorldMapTile>(i, j);
                // Priority is cliff, then water, then fertile. A missing or plain tile keeps
                // baseGround.
                Color32 color = miniMapColors.baseGround;

                if(tile != null)
                {
                    if (tile.hasCliff)
                    {
                        color = miniMapColors.cliffs;
                    }
                    else if (tile.isWater)
                    {
                        color = miniMapColors.water;
                    }
                    else if (tile.fertile)
                    {
                        color = miniMapColors.fertile;
                    }
                }

                // Column i becomes pixel x and row j pixel y, from the bottom-left, matching the
                // sprite's (0, 0) pivot.
                mapTexture.SetPixel(i, j, color);
            }
        }

        mapTexture.anisoLevel = 0;
        mapTexture.filterMode = FilterMode.Trilinear;
        // Apply uploads the painted pixels. Without it the image would not show them.
        mapTexture.Apply();

        mapSprite = Sprite.Create(mapTexture, new Rect(0, 0, mapTexture.width, mapTexture.height), new Vector2(0, 0));
        mapImage.sprite = mapSprite;

        // The overlay is rebuilt at the same time, so both layers share the new dimensions.
        UpdateEntityMap();
    }

    public void UpdateEntityMap()
    {
        if (entityImage == null)
        {
            return;
        }

        if (entitySprite != null)
        {
            Destroy(entitySprite);
        }

        if (entityTexture != null)
        {
            Destroy(entityTexture);
        }

        // ARGB32 without mipmaps in linear colour space, so unpainted pixels can stay fully
        // transparent over the base map.
        entityTexture = new Texture2D(mapNav.mapHorizontalSize, mapNav.mapVerticalSize, TextureFormat.ARGB32, false, true);

        Color color = Color.clear;
        // Every pixel starts clear, and only tiles that hold something are painted.
        Color[] colors = new Color[entityTexture.width * entityTexture.height];

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = color;
        }

        entityTexture.SetPixels(colors);

        // Paint order is roads, then buildings, then camps, so a later layer overwrites an earlier
        // one on the same pixel.
        foreach (WorldMapTile tile in EntityManager.instance.roadTiles)
        {
            if(tile == null || !tile.hasRoad)
            {
                continue;
            }

            entityTexture.SetPixel(tile.q, tile.r, miniMapColors.roads);
        }

        foreach (Building building in EntityManager.instance.allBuildings)
        {
            if(building == null || building.occupyingTiles.Count <= 0)
            {
                continue;
            }

            Color targetColor = miniMapColors.buildingGeneral;

            // Walls are checked first, and a gate is a wall of type Gate. A wall flag therefore
            // wins over tower or trap flags.
            if (building.isWall)
            {
                if (building.typeReference == BuildingType.Gate)
                {
                    targetColor = miniMapColors.buildingGate;
                }
                else
                {
                    targetColor = miniMapColors.buildingWall;
                }
            }
            else if (building.isTower)
            {
                targetColor = miniMapColors.buildingTower;
            }
            else if (building.isTrap)
            {
                targetColor = miniMapColors.buildingTrap;
            }

            foreach (WorldMapTile tile in building.occupyingTiles)
            {
                if (tile != null)
                {
                    entityTexture.SetPixel(tile.q, tile.r, targetColor);
                }
            }
        }

        foreach(NeutralCamp camp in EntityManager.instance.allNeutralCamps)
        {
            if(camp == null || camp.occupyingTiles.Count <= 0)
            {
                continue;
            }

            foreach (WorldMapTile tile in camp.occupyingTiles)
            {
                if (tile != null)
                {
                    entityTexture.SetPixel(tile.q, tile.r, miniMapColors.neutralCamp);
                }
            }
        }

        entityTexture.anisoLevel = 0;
        // Point filtering keeps each tile a hard-edged square instead of blending it with its
        // neighbours.
        entityTexture.filterMode = FilterMode.Point;
        entityTexture.Apply();

        entitySprite = Sprite.Create(entityTexture, new Rect(0, 0, entityTexture.width, entityTexture.height), new Vector2(0, 0));
        entityImage.sprite = entitySprite;
    }

    /// <summary>
    /// The timer does not call this, so resource pixels change only when this method runs.
    /// </summary>
    public void UpdateResourceMap()
    {
        if(resourceImage == null)
        {
            return;
        }

        if (resourceSprite != null)
        {
            Destroy(resourceSprite);
        }

        if (resourceTexture != null)
        {
            Destroy(resourceTexture);
        }

        resourceTexture = new Texture2D(mapNav.mapHorizontalSize, mapNav.mapVerticalSize, TextureFormat.ARGB32, false, true);

        Color color = Color.clear;
        Color[] colors = new Color[resourceTexture.width * resourceTexture.height];

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = color;
        }

        resourceTexture.SetPixels(colors);

        foreach(ResourceDeposit deposit in EntityManager.instance.allResourceDeposits)
        {
            if(deposit == null || deposit.tile == null)
            {
                continue;
            }

            // Each deposit paints its own colour onto its tile. A later deposit on the same tile
            // overwrites an earlier one.
            resourceTexture.SetPixel(deposit.tile.q, deposit.tile.r, deposit.minimapColor);
        }

        resourceTexture.anisoLevel = 4;
        // Bilinear filtering blends deposit pixels with the clear pixels around them into soft
        // spots.
        resourceTexture.filterMode = FilterMode.Bilinear;
        resourceTexture.Apply();

        resourceSprite = Sprite.Create(resourceTexture, new Rect(0, 0, resourceTexture.width, resourceTexture.height), new Vector2(0, 0));
        resourceImage.sprite = resourceSprite;
    }

    bool IsOverMiniMap()
    {
        Vector3[] corners = new Vector3[4];
        mapRect.GetWorldCorners(corners);
        // Corner 0 is bottom-left and corner 2 top-right. The rect between them is compared with
        // the screen-space mouse position, and the two line up when world corners equal screen
        // pixels, as on a screen-space overlay canvas.
        return new Rect(corners[0], corners[2] - corners[0]).Contains(Input.mousePosition);
    }

    void CamControlLogic()
    {
        // The camera is not moved while there is no hover tile or while a box selection is in
        // progress.
        if(hoverTilePos == nullPos || ControlManager.instance.isBoxSelecting)
        {
            return;
        }

        if (Input.GetMouseButton(0))
        {
            // NodeAt can return no tile for coordinates outside the map, and then nothing moves.
            WorldMapTile tile = mapNav.NodeAt<WorldMapTile>(Mathf.FloorToInt(hoverTilePos.x), Mathf.FloorToInt(hoverTilePos.y));

            if (tile)
            {
                CameraTacticalTarget.instance.transform.position = tile.position;
            }
        }
    }

    public WorldMapTile GetHoverTile()
    {
        if(hoverTilePos == nullPos || mapNav == null)
        {
            return null;
        }

        return mapNav.NodeAt<WorldMapTile>(Mathf.FloorToInt(hoverTilePos.x), Mathf.FloorToInt(hoverTilePos.y));
    }

    Vector2 GetMapMousePos()
    {
        Vector2 mapPos = nullPos;

        // The point is relative to mapRect's pivot. The tile maths treats (0, 0) as tile (0, 0),
        // so it assumes the pivot is at the bottom-left.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(mapRect, Input.mousePosition, null, out mapPos))
        {
            return mapPos;
        }

        mapPos = new Vector2(mapPos.x, mapPos.y);

        return mapPos;
    }

    Vector2 GetHoverTilePosition()
    {
        Vector2 pos = nullPos;

        if (mousePos == nullPos || mapTexture == null)
        {
            return nullPos;
        }

        // Tiles per UI unit. Example: a 200-pixel texture in a 400-wide rect gives 0.5, so local
        // point (130, 61) becomes tile (65, 30). Width is used for both axes.
        float tileRatio = mapTexture.width / mapRect.sizeDelta.x;
        pos = new Vector2(Mathf.Floor(mousePos.x * tileRatio), Mathf.Floor(mousePos.y * tileRatio));
        return pos;
    }

    public Vector2 GetWorldToMapPosition(Vector3 worldPos)
    {
        Vector2 minimapPos = nullPos;

        if(mapTexture == null || mapRect == null)
        {
            return nullPos;
        }

        float tileSize = WorldMapManager.instance.mapNav.nodeSize;
        // Integer division, so an odd size rounds down, e.g. 201 tiles gives 100. The map is
        // centred on WorldMapManager's position.
        float halfSize = WorldMapManager.instance.mapNav.mapHorizontalSize / 2;
        float halfSizeZ = WorldMapManager.instance.mapNav.mapVerticalSize / 2;

        // World units per UI unit. Example: 200 tiles, a 400-wide rect and nodeSize 10 give 5, so
        // a point 1000 world units right of the map origin lands at x = 200.
        float tileMapRatio = mapTexture.width / mapRect.sizeDelta.x * tileSize;
        Vector3 mapOrigin = WorldMapManager.instance.transform.position - new Vector3(tileSize * halfSize, 0, tileSize * halfSizeZ);
        Vector3 difPos = worldPos - mapOrigin;
        minimapPos = new Vector2(difPos.x, difPos.z) / tileMapRatio;
        return minimapPos;
    }

    public Vector2 GetWorldTileToMapPos(WorldMapTile tile)
    {
        Vector2 mapPos = nullPos;

        if (tile == null || mapTexture == null || mapRect == null)
        {
            return nullPos;
        }

        float tileMapRatio = mapTexture.width / mapRect.sizeDelta.x;
        // Adding 0.5 centres the result on the tile. Example: with a ratio of 0.5, tile (10, 4)
        // maps to (21, 9).
        mapPos = new Vector2((tile.q + 0.5f) / tileMapRatio, (tile.r + 0.5f) / tileMapRatio);
        return mapPos;
    }

    /// <summary>
    /// Destroys all markers, then asks each flagged building to spawn a new one. The new markers
    /// add themselves to the list in their own Start.
    /// </summary>
    public void RefreshMarkers()
    {
        ClearMarkers();

        foreach(Building building in EntityManager.instance.allBuildings)
        {
            if(building != null)
            {
                if (building.spawnMinimapMarker)
                {
                    building.SpawnMinimapMarker();
                }
            }
        }
    }

    public void CleanMarkersList()
    {
        // Markers destroy themselves when their target goes away. Those entries then compare equal
        // to null and are dropped here every frame.
        markers.RemoveAll(obj => obj == null);
    }

    public void ClearMarkers()
    {
        foreach (MinimapMarker marker in markers)
        {
            if (marker != null)
            {
                Destroy(marker.gameObject);
            }
        }

        // Destroy takes effect later in the frame, so the list is emptied right away instead of
        // waiting for CleanMarkersList.
        markers.Clear();
    }

    void CleanPingList()
    {
        allPings.RemoveAll(obj => obj == null);
    }

    public void ClearPings()
    {
        foreach (MinimapPing ping in allPings)
        {
            if (ping)
            {
                Destroy(ping.gameObject);
            }
        }

        allPings.Clear();
    }

    /// <summary>
    /// The default colour is transparent black and means "keep the prefab's colour", so passing
    /// exactly that colour also leaves it unchanged.
    /// </summary>
    public void Ping(Vector3 position, Color color = default(Color))
    {
        if(pingPrefab == null || pingHolder == null)
        {
            return;
        }

        Vector2 pos = GetWorldToMapPosition(position);
        MinimapPing ping = Instantiate(pingPrefab, pingHolder);
        // Pings destroy themselves after about two seconds. Pruning before each add keeps the list
        // from filling with dead entries.
        CleanPingList();
        allPings.Add(ping);
        RectTransform line = (RectTransform)ping.transform;
        line.anchoredPosition = pos;
        line.localScale = pingPrefab.transform.localScale;

        if(color != default(Color))
        {
            ping.SetColor(color);
        }

        ping.gameObject.SetActive(true);
    }

    public void ClearMinimap()
    {
        ClearMarkers();
        ClearPings();
    }
}
