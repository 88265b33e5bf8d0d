// Also the live cliff state of a tile: which cliff prefab and how many quarter turns.
[System.Serializable]
public class TileCliffSaveData
{
    public int modelIndex = -1;
    public int rotation;

    public TileCliffSaveData() { }

    public static TileCliffSaveData GetData(TileCliffSaveData src)
    {
        if (src == null)
        {
            return null;
        }
        TileCliffSaveData data = new TileCliffSaveData();
        data.LoadData(src);
        return data;
    }

    public void LoadData(TileCliffSaveData src)
    {
        if (src == null)
        {
            return;
        }
        modelIndex = src.modelIndex;
        rotation = src.rotation;
    }
}
