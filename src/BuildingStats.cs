/*
 * Serializable data blocks a building holds: stats, status flags, tile size, tasks, worker, health
 * bar and upgrade data. The job buildings in this document use jobProgress as a 0 to 100 timer and
 * the status flags as their job states. The bakery also uses jobStage as its step number.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuildingStats
{
    public float health;
    public float maxHealth = 100;
    public int jobRange;
    public bool jobCheckCliff;
    public int territoryRange;
    public int goldUpkeep;
    public ResourceData constructionCost;
    public BuildingServiceType service;
    public bool serviceNoRoad;
    /// <summary>
    /// Counts toward 100 in the job buildings shown here.
    /// </summary>
    public float jobProgress;
    public int jobStage;
}

[System.Serializable]
public class BuildingStatus
{
    public bool placed;
    public bool canUndo;
    public bool isDisabled;
    public bool deliveryReady;
    /// <summary>
    /// Besides marking crafting, this flag is the gate's open state and the orchard's harvest-ready
    /// state.
    /// </summary>
    public bool craftingReady;
    public bool isDestroyed;
}

[System.Serializable]
public class BuildingTileSize
{
    public int width;
    public int height;
}

[System.Serializable]
public class BuildingTaskData
{
    public bool taskLogic;
    public List<BuildingTask> tasks = new List<BuildingTask>();
    public List<BuildingTaskQueue> taskQueue = new List<BuildingTaskQueue>();
    public BuildingTaskQueue currentTask;

    public BuildingTask GetTaskByID(string taskID)
    {
        // An empty ID returns null without searching the list.
        if (taskID == string.Empty)
            return null;

        return tasks.Find(obj => obj.taskID == taskID);
    }
}

[System.Serializable]
public class BuildingWorkerData
{
    public bool workerLogic;
    public Character workerPrefab;
    public Character worker;
    public Vector3 loadPos;
    /// <summary>
    /// Housing uses this as the countdown to its next resident check.
    /// </summary>
    public float workerCheckTimer;
}

[System.Serializable]
public class BuildingHealthBarData
{
    /// <summary>
    /// Static, so the value is shared by every health bar data instance.
    /// </summary>
    public static float minBarWidth = 50f;
    public GUIBuildingHealthBar healthBar;
    public float barWidth = 50f;
}

[System.Serializable]
public class BuildingUpgradeData
{
    public bool canUpgrade;
    public bool isUpgraded;
    public string description;
    public GameObject upgradeModel;
    public ResourceData upgradeCost;
}
