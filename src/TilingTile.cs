using System.Collections.Generic;
using UnityEngine;

// 16 prefabs indexed by a bit per side (N=1, E=2, S=4, W=8), each already turned to fit.
[System.Serializable]
public class TilingTile
{
    public List<GameObject> tiles = new List<GameObject>();

    public static int GetTileValue(List<TileDirection> dirs)
    {
        int value = 0;
        if (dirs == null)
        {
            return value;
        }
        foreach (TileDirection dir in dirs)
        {
            value |= 1 << (int)dir;
        }
        return value;
    }

    public GameObject GetTileFromValue(int value)
    {
        if (tiles == null || value < 0 || value >= tiles.Count)
        {
            return null;
        }
        return tiles[value];
    }

    public GameObject GetTileFromDirections(List<TileDirection> dirs)
    {
        return GetTileFromValue(GetTileValue(dirs));
    }
}
