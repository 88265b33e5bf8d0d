/*
 * Captures a placed building's state into a serializable record and rebuilds a building from it.
 * GetData copies identity, status, stats, tile position and rotation, model variation, upgrade
 * flag, and optionally a worker snapshot, housing state and task state, then lets the building add
 * its own fields through AppendSaveData. LoadBuilding looks up the prefab for the stored type,
 * instantiates it, sets rotation and the worker's load position, places it on the stored tile, and
 * then calls ApplyData. ApplyData writes the stored values back and ends with AppendLoadData.
 * Loading needs the map tiles to exist already, because a failed tile lookup returns null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BuildingSaveData
{
    public string ID;
    public BuildingType typeReference;
    public CharacterSaveData workerData;
    public BuildingStatus status;
    public float health;
    public float jobProgress;
    public int jobStage;
    public int itemAmount;

    public TileCoord tileCoord;
    public QuaternionData rotation;

    int modelVariation;

    BuildingTaskSaveData taskData;

    public bool isUpgraded;

    public int currentHousingLevel;
    public float housingUpdateTimer;
    public List<BuildingServiceType> accessedServices = new List<BuildingServiceType>();

    public BuildingSaveData() { }

    /// <summary>
    /// Returns null for a null building. workerData stays null when the building has no worker, and
    /// taskData stays null when it has no task logic.
    /// </summary>
    public static BuildingSaveData GetData(Building building)
    {
        if (building == null)
            return null;

        BuildingSaveData data = new BuildingSaveData();

        data.ID = building.ID;
        data.typeReference = building.typeReference;

        //worker
        if(building.workerData.worker != null)
            data.workerData = CharacterSaveData.GetData(building.workerData.worker);

        data.status = building.status;

        data.health = building.stats.health;
        data.jobProgress = building.stats.jobProgress;
        data.jobStage = building.stats.jobStage;

        //position
        data.tileCoord = TileCoord.GetCoord(building.currentTile);
        data.rotation = QuaternionData.GetData(building.transform.rotation);

        //model
        data.modelVariation = building.modelVariationIndex;

        //housing
        if (building.housingScript)
        {
            BuildingHousing housing = building.housingScript;

            data.currentHousingLevel = housing.currentHousingLevel;
            data.housingUpdateTimer = housing.housingUpdateTimer;
            // This stores a reference to the housing component's own list, not a copy, so later
            // changes to that list show up in this record until it is serialized.
            data.accessedServices = housing.accessedServices;
        }

        if (building.taskData.taskLogic)
        {
            data.taskData = BuildingTaskSaveData.GetData(building);
        }

        data.isUpgraded = building.upgradeData.isUpgraded;

        // Runs last, so the building can add to or overwrite any field filled above.
        building.AppendSaveData(data);
        
        return data;
    }

    /// <summary>
    /// Returns null, before anything is instantiated, when the coordinate is missing, the type has
    /// no prefab, or the tile cannot be found.
    /// </summary>
    public Building LoadBuilding()
    {
        if (tileCoord == null)
            return null;

        Building buildingPrefab = Global.instance.buildings.GetBuilding(typeReference);
        if (buildingPrefab == null)
            return null;

        WorldMapTile tile = tileCoord.GetTile();

        if (tile == null)
            return null;

        Building newBuilding = Object.Instantiate(buildingPrefab);

        // The flag, rotation and worker load position are all set before PlaceBuilding runs. Only
        // the worker's saved position is used here; the rest of its snapshot is applied in
        // ApplyData once a worker exists.
        newBuilding.isLoaded = true;

        //rot
        newBuilding.transform.rotation = QuaternionData.GetQuaternion(rotation);

        //worker
        if(workerData != null)
           newBuilding.workerData.loadPos = VectorData.GetVector(workerData.position);

        //load stats
        newBuilding.PlaceBuilding(tile, false);

        // Runs after placement, so the stored values override whatever PlaceBuilding set.
        ApplyData(newBuilding);

        return newBuilding;
    }

    public void ApplyData(Building building)
    {
        building.ID = ID;

        //set direct
        building.status = status;
        building.modelVariationIndex = modelVariation;

        building.stats.health = health;
        building.stats.jobProgress = jobProgress;
        building.stats.jobStage = jobStage;
        
        //housing
        if (building.housingScript)
        {
            building.housingScript.currentHousingLevel = currentHousingLevel;
            building.housingScript.housingUpdateTimer = housingUpdateTimer;
            building.housingScript.accessedServices = accessedServices;
            // The raw fields are written first, so that SetHousingLevel re-applies the restored
            // level.
            building.housingScript.SetHousingLevel(building.housingScript.currentHousingLevel, true);
        }

        if(taskData != null)
        {
            taskData.LoadData(building);
        }

        // This only ever upgrades: a false flag leaves the building as it is.
        if(isUpgraded)
        {
            building.UpgradeBuilding(false);
        }

        //worker
        if(building.workerData.worker != null)
        {
            // The worker snapshot is applied only when the building already has a worker and a
            // snapshot was saved.
            if (workerData != null)
            {
                CharacterSaveData.ApplyData(building.workerData.worker, workerData);
            }
        }

        // Counterpart of AppendSaveData, called after all the shared fields are restored.
        building.AppendLoadData(this);
    }
}
