/*
 * Saves and restores a building's task state, made up of the current task and the ordered queue of
 * pending tasks, each stored as a BuildingTaskQueueSaveData. GetData reads the building's
 * taskData. LoadData rebuilds each entry through LoadTaskQueue against the target building, and
 * does nothing when that building has no task logic.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BuildingTaskSaveData
{
    public BuildingTaskQueueSaveData currentTask;
    public List<BuildingTaskQueueSaveData> queuedTasks = new List<BuildingTaskQueueSaveData>();

    public BuildingTaskSaveData() { }

    public static BuildingTaskSaveData GetData(Building building)
    {
        if (building == null)
            return null;

        BuildingTaskSaveData data = new BuildingTaskSaveData();

        BuildingTaskData taskLogic = building.taskData;

        // A task that is null or flagged isNull is not saved, so currentTask stays null.
        if(taskLogic.currentTask != null && !taskLogic.currentTask.isNull)
        {
            data.currentTask = BuildingTaskQueueSaveData.GetData(taskLogic.currentTask);
        }

        foreach(BuildingTaskQueue taskQueue in taskLogic.taskQueue)
        {
            BuildingTaskQueueSaveData newSaveData = BuildingTaskQueueSaveData.GetData(taskQueue);

            // Entries for which GetData returns null are dropped, so the queue keeps its order
            // without gaps.
            if(newSaveData != null)
                data.queuedTasks.Add(newSaveData);
        }

        return data;
    }

    //Load
    public void LoadData(Building building)
    {
        if (building == null || !building.taskData.taskLogic)
            return;

        BuildingTaskData taskLogic = building.taskData;

        if (currentTask != null)
        {
            // The building's current task is replaced only when one was saved. Otherwise it keeps
            // the one it already has.
            building.taskData.currentTask = currentTask.LoadTaskQueue(building);
        }

        // The queue is cleared so that the loaded entries replace any existing tasks instead of
        // being appended to them.
        taskLogic.taskQueue.Clear();

        foreach(BuildingTaskQueueSaveData queueData in queuedTasks)
        {
            if(queueData != null)
            {
                taskLogic.taskQueue.Add(queueData.LoadTaskQueue(building));
            }
        }
    }
}
