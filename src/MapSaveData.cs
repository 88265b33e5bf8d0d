/*
 * Saves and rebuilds the world map. GetData stores one WorldMapTileSaveData per existing tile,
 * covering terrain flags, cliff data, visual data and any resource deposit, together with the
 * ground overlay texture settings. LoadMap clears the map, repopulates empty tiles, and applies
 * every tile record. It then updates each tile and runs the generator's finishing passes for
 * grass, deposit models, cliffs, water ridges, ground texture and navigation obstacles. The
 * finishing passes come after all records are applied, so they work on the fully restored terrain.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapSaveData
{
    public List<WorldMapTileSaveData> tileDataList = new List<WorldMapTileSaveData>();

    public int groundOverlayTextureIndex;
    public bool groundOverlayTextureFlip;

    public MapSaveData() { }

    public static MapSaveData GetData()
    {
        MapSaveData data = new MapSaveData();

        // Null slots in allTiles are skipped, so the list holds only existing tiles.
        foreach(WorldMapTile tile in WorldMapManager.instance.allTiles)
        {
            if (tile == null)
                continue;

            data.tileDataList.Add(WorldMapTileSaveData.GetData(tile));
        }

        data.groundOverlayTextureIndex = WorldMapManager.instance.mapGenerator.groundModel.groundOverlayIndex;
        data.groundOverlayTextureFlip = WorldMapManager.instance.mapGenerator.groundModel.groundoverlayFlip;

        return data;
    }

    public void LoadMap()
    {
        // Tiles must be repopulated before the records are applied, because LoadTile finds its
        // tile by coordinate and returns null if the tile is missing.
        WorldMapManager.instance.ClearMap();

        WorldMapGenerator mapGenerator = WorldMapManager.instance.mapGenerator;
        mapGenerator.PopulateAllTiles();

        foreach(WorldMapTileSaveData tileData in tileDataList)
        {
            tileData.LoadTile();
        }

        //update tiles
        foreach(WorldMapTile tile in WorldMapManager.instance.allTiles)
        {
            // This second pass runs only after every record is loaded, so each update sees the
            // restored state of all tiles.
            if (tile != null)
            {
                tile.UpdateTile(true);
            }
        }

        //finish generation
        mapGenerator.GenerateGrassModels();
        // These run after the tile update pass, so the models follow the restored road, grass,
        // cliff and water flags.
        mapGenerator.GenerateDepositModels();
        mapGenerator.CombineCliffModels();
        mapGenerator.GenerateWaterRidges();

        // The overlay index and flip are set first, because UpdateGroundTexture applies whatever
        // values are current.
        mapGenerator.groundModel.groundOverlayIndex = groundOverlayTextureIndex;
        mapGenerator.groundModel.groundoverlayFlip = groundOverlayTextureFlip;
        mapGenerator.groundModel.UpdateGroundTexture();

        // Obstacles are rebuilt last, after the cliff and water geometry is final.
        mapGenerator.UpdateNavObstacles();
    }
}

[System.Serializable]
public class WorldMapTileSaveData
{
    public TileCoord coord;
    public bool hasRoad;
    public bool hasGrass;
    public bool fertile;
    public bool hasCliff;
    public bool isWater;

    public ResourceDepositSaveData depositData;
    TileCliffSaveData cliffData;

    public TileVisualData visualData;

    public WorldMapTileSaveData() { }

    public static WorldMapTileSaveData GetData(WorldMapTile tile)
    {
        if (tile == null)
            return null;

        WorldMapTileSaveData data = new WorldMapTileSaveData();

        data.coord = TileCoord.GetCoord(tile);
        data.hasRoad = tile.hasRoad;
        data.hasGrass = tile.hasGrass;
        data.hasCliff = tile.hasCliff;
        data.fertile = tile.fertile;
        data.isWater = tile.isWater;
        data.cliffData = TileCliffSaveData.GetData(tile.cliffData);
        // null when the tile has no deposit. LoadTile then skips the deposit.
        data.depositData = ResourceDepositSaveData.GetData(tile.resourceDeposit);
        data.visualData = tile.visualData;

        return data;
    }

    //Load
    public WorldMapTile LoadTile()
    {
        WorldMapTile tile = coord.GetTile();

        if (tile == null)
            return null;

        tile.hasRoad = hasRoad;
        tile.hasGrass = hasGrass;
        tile.hasCliff = hasCliff;
        tile.fertile = fertile;
        tile.isWater = isWater;

        if (depositData != null)
        {
            // The deposit is placed using its own stored tileCoord, and the returned deposit is
            // not used here.
            depositData.LoadDeposit();
        }

        if(cliffData != null)
        {
            tile.cliffData.LoadData(cliffData);
        }

        //override with stored data (seed)
        if (visualData != null)
        {
            // A null saved value leaves the visual data that repopulation gave the tile.
            tile.visualData = visualData;
        }

        return tile;
    }
}

[System.Serializable]
public class ResourceDepositSaveData
{
    public ResourceDepositType depositType;
    public TileCoord tileCoord;

    public int resourceAmount;
    public float growthProgress;
    public int growthLevel;

    public int visualVariationIndex;

    public VectorData modelPosition;
    public QuaternionData modelRotation;

    public ResourceDepositSaveData() { }

    public static ResourceDepositSaveData GetData(ResourceDeposit deposit)
    {
        // Returns null for a missing deposit, which is how tiles without one are stored.
        if (deposit == null)
            return null;

        ResourceDepositSaveData data = new ResourceDepositSaveData();
        data.depositType = deposit.depositType;
        data.tileCoord = TileCoord.GetCoord(deposit.tile);
        data.resourceAmount = deposit.resourceAmount;

        data.growthLevel = deposit.growthLevel;
        data.growthProgress = deposit.growthProgress;

        data.visualVariationIndex = deposit.visualVariationIndex;

        // Without a model, modelPosition and modelRotation stay null, and LoadDeposit keeps the
        // new model's own transform.
        if (deposit.model != null)
        {
            data.modelPosition = VectorData.GetData(deposit.model.transform.position);
            data.modelRotation = QuaternionData.GetData(deposit.model.transform.rotation);
        }

        return data;
    }

    //Load
    public ResourceDeposit LoadDeposit()
    {
        // Returns null without creating anything when the type has no prefab or the tile is
        // missing.
        ResourceDeposit depositPrefab = Global.instance.items.resourceDepositPrefabs.GetPrefab(depositType);

        WorldMapTile tile = tileCoord.GetTile();

        if(depositPrefab == null || tile == null)
        {
            return null;
        }

        //Create new
        ResourceDeposit newDeposit = depositPrefab.CloneAndPlace(tile, false, true);

        // The saved amount overrides whatever amount CloneAndPlace gave the new deposit.
        newDeposit.resourceAmount = resourceAmount;

        //Does not auto load growth level model
        newDeposit.growthLevel = growthLevel;
        newDeposit.growthProgress = growthProgress;

        //Model
        //Use old model
        if (newDeposit.modelScript != null)
        {
            Object.Destroy(newDeposit.modelScript); //destroy create scipt
        }
        
        // The index is set, and the model moved, before InitializeVisualVariation runs, so the
        // visuals use the restored variation.
        newDeposit.visualVariationIndex = visualVariationIndex;

        // Each saved transform part is restored only if it was recorded.
        if(newDeposit.model != null)
        {
            if(modelPosition != null)
               newDeposit.model.transform.position = VectorData.GetVector(modelPosition);

            if (modelRotation != null)
                newDeposit.model.transform.rotation = QuaternionData.GetQuaternion(modelRotation);
        }

        //set visuals
        newDeposit.InitializeVisualVariation();
        
        return newDeposit;
    }
}
