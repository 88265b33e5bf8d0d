/*
 * Makes the grid build each node as a WorldMapTile, cloning tilePrefab when one is set and
 * otherwise adding the component to a new empty object named after its q and r.
 */
using UnityEngine;
using MapNavKit;

// The map grid: every node is a WorldMapTile.
public class WorldMapNav : MapNav
{
    public WorldMapTile tilePrefab;

    protected override MapNavNode CreateNode(int q, int r)
    {
        if (tilePrefab != null)
        {
            WorldMapTile tile = Instantiate(tilePrefab);
            tile.name = "Tile " + q + "_" + r;
            return tile;
        }
        return new GameObject("Tile " + q + "_" + r).AddComponent<WorldMapTile>();
    }
}
