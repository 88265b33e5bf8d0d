/*
 * Stores a tile's q and r grid coordinates so tile references can be saved, and turns them back
 * into tiles through the world map's nav grid. GetCoord returns null for a null tile,
 * GetTileCoords skips null entries, and GetTile returns null while the map manager or its grid is
 * missing.
 */
using System.Collections.Generic;

// -1 means no tile, so a default job target never points at the map corner.
[System.Serializable]
public class TileCoord
{
    public int q = -1;
    public int r = -1;

    public TileCoord() { }

    public static TileCoord GetCoord(WorldMapTile tile)
    {
        if (tile == null)
        {
            return null;
        }
        TileCoord coord = new TileCoord();
        coord.q = tile.q;
        coord.r = tile.r;
        return coord;
    }

    public static List<TileCoord> GetTileCoords(List<WorldMapTile> tiles)
    {
        List<TileCoord> coords = new List<TileCoord>();
        if (tiles == null)
        {
            // A null input gives an empty list, never null, so callers can iterate the result
            // without a check.
            return coords;
        }
        foreach (WorldMapTile tile in tiles)
        {
            if (tile != null)
            {
                coords.Add(GetCoord(tile));
            }
        }
        return coords;
    }

    public WorldMapTile GetTile()
    {
        if (WorldMapManager.instance == null || WorldMapManager.instance.mapNav == null)
        {
            return null;
        }
        // An unset coordinate of -1 is passed to NodeAt unchanged.
        return WorldMapManager.instance.mapNav.NodeAt<WorldMapTile>(q, r);
    }
}
