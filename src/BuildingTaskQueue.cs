/*
 * Tracks one BuildingTask waiting in or running on a building's queue: the progress it has built
 * up, plus its started and finished flags. Each ProgressTask call adds TimeManager.deltaTime until
 * the task's required progress is reached. FinishTask then runs the task's effect and sets
 * isFinished. CancelTask detaches the entry from the building's taskData and can refund the task's
 * cost to the town's resources. BuildingTaskQueueSaveData stores an entry by task ID and later
 * rebuilds it by looking that ID up on a building.
 */
using UnityEngine;

public class BuildingTaskQueue {

    public BuildingTask task;
    public bool isNull;
    public float currentProgress;
    public bool hasStarted;
    public bool isFinished;

    public BuildingTaskQueue() {
        
    }

    /// <summary>
    /// Removes every copy of this entry from the building's queue and clears it as the current task
    /// before UpdateTasks runs. The refund step below still runs when building is null, provided a
    /// task is set.
    /// </summary>
    public void CancelTask(Building building, bool refund = false) {

        if( building ) {
            building.taskData.taskQueue.RemoveAll(obj => obj == this);
            if( building.taskData.currentTask == this ) {
                building.taskData.currentTask = null;
            }
            building.UpdateTasks();
        }

        // The full cost from GetCost is returned, however much progress was made.
        if( refund && task ) {
            ResourceData cost = task.GetCost();
            if( cost != null ) {
                TownManager.instance.resources.AddResourceData(cost, false);
            }
        }
    }

    /// <summary>
    /// Gives progress as a fraction of the task's requirement: required 10 with current 4 gives
    /// 0.4. With no task, or a requirement of zero or less, it gives 1. Any non-positive progress
    /// gives 0. The result is not clamped, so it can go slightly above 1.
    /// </summary>
    public float GetProgressPercentage() {
        float percentage = 1f;
        if( task ) {
            float progress = task.GetProgressRequired();
            if( progress > 0 ) {
                if( currentProgress > 0 ) {
                    percentage = currentProgress / progress;
                }
                else {
                    percentage = 0;
                }
            }
        }

        return percentage;
    }

    /// <summary>
    /// Progress is added before finishing is checked, so the finish comes on a later call. For
    /// example, with a requirement of 2 and steps of 0.5, progress reaches 2.0 on the fourth call
    /// and FinishTask runs on the fifth.
    /// </summary>
    public void ProgressTask() {

        if (task == null) {
            return;
        }

        // hasStarted latches once CanStart succeeds, and nothing here clears it again.
        if (hasStarted == false && CanStart()) {
            hasStarted = true;
        }

        if (CanProgress() == false || hasStarted == false) {
            return;
        }



        if ( currentProgress < task.GetProgressRequired()) {
            currentProgress += TimeManager.deltaTime;
        }
        else {
            FinishTask();
        }
    }

    public void FinishTask() {
        
        if( task ) { 
            task.ExecuteTask();
        }

        isFinished = true;
    }

    bool CanProgress() {
        bool output = true;

        return output;
    }

    bool CanStart() {
        bool output = true;

        if (task == null) {
            return false;
        }
        
        return output;
    }

    public Sprite GetIcon() {
        if (task == null) {
            return null;
        }
        return task.GetIcon();
    }


}

[System.Serializable]
public class BuildingTaskQueueSaveData {
    public string taskID;
    public float currentProgress;
    public bool hasStarted;
    public bool isFinished;

    /// <summary>
    /// Returns null for a missing entry, one flagged isNull, or one with no task, so callers must
    /// handle a null result.
    /// </summary>
    public static BuildingTaskQueueSaveData GetData( BuildingTaskQueue taskQueue ) {

        // Check task queue
        if (taskQueue == null || taskQueue.isNull || taskQueue.task == null ) {
            return null;
        }

        BuildingTaskQueueSaveData tmpData = new BuildingTaskQueueSaveData();
        tmpData.taskID = taskQueue.task.taskID;
        tmpData.currentProgress = taskQueue.currentProgress;
        tmpData.hasStarted = taskQueue.hasStarted;
        tmpData.isFinished = taskQueue.isFinished;

        return tmpData;
    }

    /// <summary>
    /// Resolves taskID against the building's own tasks. If the building has no task with that ID,
    /// null is returned and the saved progress is dropped. The rebuilt entry is not added to the
    /// building's queue here.
    /// </summary>
    public BuildingTaskQueue LoadTaskQueue( Building building ) {
        if( building == null ) {
            return null;
        }

        BuildingTask task = building.taskData.GetTaskByID(taskID);
        if (task == null) {
            return null;
        }

        BuildingTaskQueue taskQueue = new BuildingTaskQueue();
        taskQueue.task = task;
        taskQueue.currentProgress = currentProgress;
        taskQueue.hasStarted = hasStarted;
        taskQueue.isFinished = isFinished;

        return taskQueue;
    }

}
