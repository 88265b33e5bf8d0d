/*
 * Singleton that lists the research prefabs, the IDs of completed research, and the research
 * currently queued in buildings. The queue is rebuilt on request by scanning every building's
 * active tasks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResearchManager : MonoBehaviour {

    public static ResearchManager instance;


    public List<ResearchData> researchFabs = new List<ResearchData>();

    public List<string> completedResearch = new List<string>();
    public List<ResearchData> queuedResearch = new List<ResearchData>();



    /// <summary>
    /// A second manager removes only its own component, leaving the first instance in place.
    /// </summary>
    private void Awake() {
        if (instance == null) {
            instance = this;
        }
        else if (instance != this) {
            Destroy(this);
        }
    }

    public void UpdateQueuedResearch() {
        queuedResearch = GetQueuedResearchTasks();
    }

    public List<ResearchData> GetQueuedResearchTasks() {
        List<ResearchData> tasks = new List<ResearchData>();
        foreach (Building building in EntityManager.instance.allBuildings) {
            if (building == null) {
                continue;
            }
            List<BuildingTask> bTasks = building.GetActiveTasks(true, true);
            foreach (BuildingTask task in bTasks) {
                if (task.research != null) {
                    ResearchData research = task.research;
                    tasks.Add(research);
                }
            }
		}
        // Distinct removes repeats, so the same ResearchData queued in two buildings appears once.
        tasks = tasks.Distinct().ToList();
        return tasks;
    }

}
