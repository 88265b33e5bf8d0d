/*
 * Takes a house's level, income, population and health from a list of HousingLevelData entries.
 * Every 4 to 5 seconds a placed house recomputes which service types reach it and sums their
 * income bonuses. A service counts by range alone when it needs no road, and otherwise only with a
 * road connection. An upgrade pays the level cost, moves to the next entry, picks a random model
 * variation, and rebuilds the model with its entrance, colliders and harvest positions.
 * Separately, a resident is spawned through WorkerCheck on a 15 to 60 second timer and sent either
 * to a nearby service building or to idle at home.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BuildingHousing : Building
{
    /// <summary>
    /// Used as a zero-based index into housingLevels by SetHousingLevel and UpgradeHousing.
    /// </summary>
    public int currentHousingLevel = 1;
    public List<HousingLevelData> housingLevels = new List<HousingLevelData>();
    public HousingLevelData currentHousingLevelData;
    /// <summary>
    /// Cleared and rebuilt on each service update, and holds each service type at most once.
    /// </summary>
    public List<BuildingServiceType> accessedServices = new List<BuildingServiceType>();
    /// <summary>
    /// Sum of the GlobalBuildings bonuses for accessedServices, recomputed by UpdateServices.
    /// </summary>
    public int incomeBonus;
    public float housingUpdateTimer;

    /// <summary>
    /// Returns a new random value on each read, so houses placed together do not all update on the
    /// same frame.
    /// </summary>
    float housingUpdateDelay
    {
        get { return Random.Range(4f, 5f); }
    }
    /// <summary>
    /// Zero when no level data is set, in which case incomeTotal is the service bonus alone.
    /// </summary>
    public int goldIncome
    {
        get
        {
            if (currentHousingLevelData != null)
                return currentHousingLevelData.goldIncome;

            return 0;
        }
    }
    public int incomeTotal
    {
        get
        {
            return goldIncome + incomeBonus;
        }
    }

    public int population
    {
        get
        {
            if (currentHousingLevelData != null)
                return currentHousingLevelData.population;

            return 0;
        }
    }
    /// <summary>
    /// Random wait between resident spawn attempts, also used after a resident dies.
    /// </summary>
    float residentCheckDelay
    {
        get { return Random.Range(15f, 60f); }
    }

    public override void Start()
    {
        base.Start();
        // The first resident check waits a full random delay instead of running on the first
        // frame.
        workerData.workerCheckTimer = residentCheckDelay;
    }

    public override void Update()
    {
        base.Update();
        HousingLogic();
        ResidentCheckLogic();
    }

    void HousingLogic()
    {
        // Unplaced houses and a stopped game skip the timer entirely, so it neither counts down
        // nor triggers an update.
        if (!status.placed || GameManager.instance.gameStopped)
            return;

        if (housingUpdateTimer > 0f)
        {
            housingUpdateTimer -= Time.deltaTime;
        }
        else
        {
            UpdateHousing();
            housingUpdateTimer = housingUpdateDelay;
        }
    }

    public void UpdateHousing()
    {
        UpdateServices();

        // The custom panel is refreshed only when this house is the selected building, so the
        // services and income it shows follow the update.
        if (ControlManager.instance.selectedBuilding != null && ControlManager.instance.selectedBuilding.housingScript == this && GUIBuildingHud.instance.customUI != null)
        {
            GUIBuildingHud.instance.customUI.RefreshUI();
        }
    }

    void UpdateServices()
    {
        accessedServices.Clear();

        foreach (Building building in EntityManager.instance.allBuildings)
        {
            // The Contains check skips buildings whose service type is already counted, which
            // avoids repeating the range and road tests for that type.
            if (building.stats.service != BuildingServiceType.None && !accessedServices.Contains(building.stats.service) && IsInServiceRange(building))
            {
                // Buildings with serviceNoRoad count on range alone; every other service also
                // needs a road connection to this house.
                if (building.stats.serviceNoRoad)
                {
                    accessedServices.Add(building.stats.service);
                }
                else if (HasRoadConnection(building))
                {
                    accessedServices.Add(building.stats.service);
                }
            }
        }

        accessedServices = accessedServices.Distinct().ToList();

        //Apply income bonuses
        incomeBonus = 0;

        // Example: two services with bonuses of 2 and 3 give an incomeBonus of 5, so incomeTotal
        // is goldIncome plus 5.
        foreach (BuildingServiceType serviceType in accessedServices)
        {
            incomeBonus += GlobalBuildings.GetServiceIncomeBonus(serviceType);
        }
    }

    public void SetHousingLevel(int level, bool updateModel = true)
    {
        currentHousingLevel = level;

        // For a level past the end of the list, the previous level data stays in place while
        // currentHousingLevel takes the new value.
        if (housingLevels.Count > currentHousingLevel)
            currentHousingLevelData = housingLevels[currentHousingLevel];

        buildingName = currentHousingLevelData.levelName;
        description = currentHousingLevelData.levelDesc;
        //Stats
        stats.maxHealth = currentHousingLevelData.health;

        // UpgradeHousing passes false because it first picks a new model variation and then
        // rebuilds the model itself.
        if (updateModel)
            UpdateHousingModel();

        if (ControlManager.instance.selectedBuilding == this && GUIBuildingHud.instance.customUI != null)
        {
            GUIBuildingHud.instance.customUI.RefreshUI();
        }
    }

    public void UpdateHousingModel()
    {
        //Delete current building model
        if (buildingModel != null)
            Destroy(buildingModel.gameObject);

        //Spawn model and set values
        BuildingModel modelScript = null;

        // modelVariationIndex picks the variation, and a level with fewer models falls back to its
        // last model. Example: index 2 with 2 models uses models[1].
        if (currentHousingLevelData.models.Count > 0)
        {
            if (currentHousingLevelData.models.Count > modelVariationIndex)
                modelScript = currentHousingLevelData.models[modelVariationIndex];
            else
                modelScript = currentHousingLevelData.models[currentHousingLevelData.models.Count - 1];
        }

        // With no model available, the method stops after destroying the old model.
        if (modelScript == null)
            return;

        var thisModel = Instantiate(modelScript, transform);
        thisModel.transform.position = transform.position;
        thisModel.transform.rotation = transform.rotation;
        //Set model and building values
        buildingModel = thisModel.gameObject;
        entranceTrans = thisModel.buildingEntrance;
        attackColliders.Clear();
        attackColliders.AddRange(thisModel.attackColliders);
        harvestPositions.Clear();
        harvestPositions.AddRange(thisModel.harvestPositions);
        UpdateNavObstacles();
        highlightRend = thisModel.highlightRend;
        //Position characters
        RepositionCharacters();
    }

    public void DoUpgrade(bool showWarnings = true)
    {
        // A house with no level data, or at a level where canUpgrade is off, ignores the request
        // before any cost is checked.
        if (currentHousingLevelData == null || !currentHousingLevelData.canUpgrade)
            return;

        // The cost is checked first, optionally with warnings, so no resources are taken when the
        // town cannot pay.
        if (!TownManager.instance.resources.HasResourceData(currentHousingLevelData.upgradeCost, showWarnings))
            return;

        //Take resources
        TownManager.instance.resources.AddResourceData(currentHousingLevelData.upgradeCost, true);
        //Do upgrade
        UpgradeHousing();
    }

    public void UpgradeHousing()
    {
        // There is no upgrade past the last entry of housingLevels.
        if (housingLevels.Count <= currentHousingLevel + 1)
            return;

        SetHousingLevel(currentHousingLevel + 1, false);

        //Set stats
        stats.health = stats.maxHealth;
        //Set random model
        modelVariationIndex = Random.Range(0, currentHousingLevelData.models.Count);
        // The integer Random.Range above excludes its upper bound, so the index drawn is a valid
        // model slot when the level has models.
        UpdateHousingModel();
        //Effects
        PlaceBuildingEffect();
        SoundManager.Play2DSound("HousingUpgrade");

        if (GUIBuildingHud.instance.customUI != null)
            GUIBuildingHud.instance.customUI.UpdateUI();
    }

    /// <summary>
    /// Restarts the wait before the next service update with a fresh 4 to 5 second delay.
    /// </summary>
    public void ResetHousingTimer()
    {
        housingUpdateTimer = housingUpdateDelay;
    }

    void ResidentCheckLogic()
    {
        if (!status.placed)
            return;

        if (workerData.workerPrefab == null)
            return;

        // No residents are spawned or tracked during an attack, or when the gameplay option
        // disables them.
        if (InvasionManager.instance.attackInProgress)
            return;

        if (OptionsManager.instance.gameplayOptions.disableResidents)
            return;

        // While the resident is alive nothing happens. When it dies, the reference is dropped and
        // a new random delay starts before the next spawn.
        if (workerData.worker)
        {
            if (!workerData.worker.status.isAlive)
            {
                workerData.worker = null;
                workerData.workerCheckTimer = residentCheckDelay;
            }
        }
        else
        {
            if (workerData.workerCheckTimer > 0f)
            {
                // Counts down with TimeManager.deltaTime, while the service timer uses
                // Time.deltaTime.
                workerData.workerCheckTimer -= TimeManager.deltaTime;
            }
            else
            {
                ResidentCheck();
                // The delay is reset after every attempt, including when WorkerCheck returned
                // nobody.
                workerData.workerCheckTimer = residentCheckDelay;
            }
        }
    }

    void ResidentCheck()
    {
        if (workerData.worker != null)
            return;

        // WorkerCheck also links the resident job to this house before an activity is chosen.
        Character worker = WorkerCheck();
        VillagerJobResident newResident = null;

        if (worker)
        {
            newResident = worker.GetComponent<VillagerJobResident>();
        }

        //Set activity
        if (newResident != null)
        {
            newResident.InitRandomValues();

            // When RandomChance.ChanceCheck(70) passes, the resident looks for a service building
            // to visit; otherwise it goes straight to idling at home.
            if (RandomChance.ChanceCheck(70))
            {
                //Search surrounding area for usable service buildings
                List<Building> validBuildings = new List<Building>();

                foreach (Building building in EntityManager.instance.allBuildings)
                {
                    if (building == null)
                        continue;

                    // Unlike UpdateServices, every matching building is collected, so a service
                    // type with several buildings in range has more chances to be picked.
                    if (building.stats.service != BuildingServiceType.None && IsInServiceRange(building))
                    {
                        if (building.stats.serviceNoRoad)
                        {
                            validBuildings.Add(building);
                        }
                        else if (HasRoadConnection(building))
                        {
                            validBuildings.Add(building);
                        }
                    }
                }

                Building pickBuilding = null;

                //Pick a building to visit
                if (validBuildings.Count > 0)
                    pickBuilding = validBuildings[Random.Range(0, validBuildings.Count)];

                //Send on activity
                if (pickBuilding)
                {
                    // A distance of -1 is rejected as no path, and a path longer than 200 units
                    // also falls through to idling.
                    float distance = CharacterAI.GetPathDistance(newResident.character.myTransform.position, pickBuilding.entrancePosition);

                    if (distance != -1 && distance <= 200f)
                    {
                        newResident.pickUpBuilding = pickBuilding;

                        // Wells and marketplaces get their own go states; every other service
                        // building uses the generic one.
                        if (pickBuilding.typeReference == BuildingType.Well)
                            newResident.jobState = ResidentJobState.WellGo;
                        else if (pickBuilding.typeReference == BuildingType.Marketplace)
                            newResident.jobState = ResidentJobState.MarketGo;
                        else
                            newResident.jobState = ResidentJobState.BuildingGo;

                        return;
                    }
                }
            }

            // Reached when the chance fails, no building is valid, or the picked building has no
            // path within 200 units.
            newResident.jobState = ResidentJobState.HouseIdle;
            newResident.StartHouseIdle();
        }
    }

    public override Character WorkerCheck()
    {
        Character i = base.WorkerCheck();

        if (i != null)
        {
            VillagerJobResident newJob = i.GetComponent<VillagerJobResident>();

            if (newJob)
            {
                newJob.housing = this;
                newJob.ResetJobState();
            }
        }

        return i;
    }
}

/// <summary>
/// Per-level settings read by BuildingHousing. The models list holds the variations chosen by
/// modelVariationIndex.
/// </summary>
[System.Serializable]
public class HousingLevelData
{
    public string levelName;
    public string levelDesc;
    public int goldIncome = 1;
    public int population;
    public float health;
    public bool canUpgrade;
    public ResourceData upgradeCost;
    public List<BuildingModel> models = new List<BuildingModel>();
}
