/// <summary>
/// Tile directions; North is zero and the default, West is three.
/// </summary>
public enum TileDirection
{
    North, East, South, West
}
