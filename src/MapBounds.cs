// World-space extents of the tile grid; its edge is the coast.
[System.Serializable]
public class MapBounds
{
    public float minX;
    public float maxX;
    public float minZ;
    public float maxZ;
}
