// The seed behind a tile's cosmetic choices, saved so a loaded tile looks the same.
[System.Serializable]
public class TileVisualData
{
    public int seed;

    public TileVisualData() { }
}
