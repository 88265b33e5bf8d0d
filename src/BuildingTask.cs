using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildingTask : MonoBehaviour
{
	//Notes: We really haven't wrapped this up well, all children are bad scripts...
	//It really should be a class in a separate file which keeps everything from being all pooled up in one place
	public Building building;
	//Unique string to differentiate this task of others
	public string taskID;

	public Squad recruitSquad;
	//Not deleted from this tasks, just for ease of use in QueueTask()
	public ResourceData resourceReward;
	//Has a resource reward?
	public bool hasResourceReward;	
	//Research associated with this task, if any
	public ResearchData research;

	//Name of this task
	public string taskName;
	//Icon to represent this task on the UI
	public Sprite icon;
	//How long the delay is when queueing up a task
	public float progressRequired;
	//Description of the task
	public string description;
	//Cost to order this task
	public ResourceData cost;
	
	//Is executed instantly (won't be queued)
	public bool isInstant;
	//Is disabled? Cannot be used.
	public bool isDisabled;

	//Max tasks in queue
	const int maxTaskQueue = 8;

	//Sound played on execution
	public string executeSound;
	//Play minimap ping on execute?
	public bool minimapPing;
	//Log message on execute
	public string messageLog;

	/// <summary>
	/// Building code runs before research is applied.
	/// </summary>
	public virtual void ExecuteTask()
	{
		//Run the relevant building code first
		if (building)
		{
			building.ExecuteTask(this);
		}

		//Research code
		if (research)
		{
			research.ApplyResearch();
		}
	}
	
	/// <summary>
	/// Priority is the task's own icon, then the research icon, then the squad icon; null if none
	/// is set.
	/// </summary>
	public Sprite GetIcon()
	{
		if(icon)
		{
			return icon;
		}
		if(research)
		{
			return research.icon;
		}
        if(recruitSquad)
        {
            return recruitSquad.smallIcon;
        }
		return null;
	}

	public string GetDescription()
	{
		string val = description;

		//Nothing listed?
		if (val == null || val == string.Empty)
		{
			if (research)
			{
				val = research.description;
			}
            else if(recruitSquad)
            {
                val = recruitSquad.description;
            }
		}

		return val;
	}

	public string GetName()
	{
		string val = taskName;

		// Only an empty string falls back; a null name is returned as is.
		if (val == string.Empty)
		{
			//Name comes from various sources
			if (research)
			{
				val = research.researchName;
			}
            else if(recruitSquad)
            {
                val = string.Format(LanguageManager.GetLocalization ("TASK_TRAIN_SQUAD"), recruitSquad.LocalizedName);
            }
		}

		return val;
	}

	public float GetProgressRequired()
	{
		float val = progressRequired;

		// Zero or negative progress falls back to the research time, then the squad's recruit
		// time.
		if (val <= 0)
		{
			if (research)
			{
				val = research.researchTime;
			}
			else if (recruitSquad)
			{
				val = recruitSquad.stats.recruitTime;
			}
		}

		return val;
	}

	/// <summary>
	/// Research and squad costs take precedence over the cost field, even when that field is set.
	/// </summary>
	public ResourceData GetCost()
	{
		if(research)
		{
			return research.cost;
		}
        if(recruitSquad)
        {
            return recruitSquad.stats.recruitCost;
        }
		return cost;
	}

	public virtual void QueueTask()
	{
		//Missing building owner?
		if (building == null)
		{
			return;
		}

		if (isInstant == false)
		{
			//Queue is full
			if (building.taskData.taskQueue.Count >= maxTaskQueue)
			{
				return;
			}
			//Check to see building meets task criteria
			if (CheckTask(true, true) == false)
			{
				return;
			}
			//Pay for it
			TownManager.instance.resources.AddResourceData(GetCost(), true);
			//Add taskQueue
			building.taskData.taskQueue.Add(GenerateTaskQueue());
			building.UpdateTasks();
		}
		else
		{
			//Instant tasks can be cancelled if for some reason the player cannot meet requirements or afford it.
			if (CheckTask(true, true) == false)
			{
				return;
			}
			//Pay for it
			TownManager.instance.resources.AddResourceData(GetCost(), true);
			//Run instantly
			ExecuteTask();
		}
	}

	//Returns a task queue version of this task
	BuildingTaskQueue GenerateTaskQueue()
	{
		//Generate taskQueue entry with info pulled from this task
		BuildingTaskQueue taskQueue = new BuildingTaskQueue
		{
			task = this,
		};

		return taskQueue;
	}

	//Does the building meet the requirements to perform this task?
	public bool CheckTask(bool showWarnings = true, bool checkCost = true)
	{
		//Can't afford it?
		if (checkCost && TownManager.instance.resources.HasResourceData(GetCost(), showWarnings) == false)
		{
			return false;
		}

		return true;
	}

	//Disables this task if certain criteria is met.
	public virtual bool CheckDisable()
	{
		//Should this task be disabled?
		bool disabled = false;
		//Disable if the player already owns the relevant research
		if (research != null)
		{
			// Disabled once the research is completed or already queued.
			if (ResearchManager.instance.completedResearch.Find(obj => obj == research.ID) != null || ResearchManager.instance.queuedResearch.Find(obj => obj.ID == research.ID) != null)
			{
				disabled = true;
			}
		}

		//Disable task if a unique squad exists
		if (recruitSquad && recruitSquad.traits.isUnique)
		{
			//See if we already have this squad somewhere
			if (EntityManager.instance.allSquads.Find(obj => obj.squadID == recruitSquad.squadID) != null)
			{
				disabled = true;
			}
			//Check to see if any other building/instant task is pumping out this squad
			foreach (Building building in EntityManager.instance.allBuildings)
			{
				if (building == null)
				{
					continue;
				}
				//Get active tasks
				List<BuildingTask> buildingTasks = building.GetActiveTasks(true, true);
				//Clear out tasks we don't plan to use
				buildingTasks.RemoveAll(obj => obj == null || obj.recruitSquad == null);
				//Found? disable this task
				if (buildingTasks.Find(obj => obj.recruitSquad.squadID == recruitSquad.squadID) != null)
				{
					disabled = true;
					break;
				}
			}
		}

		// The result is stored on the task as well as returned.
		isDisabled = disabled;
		return disabled;
	}

	//Applies this task to a tooltip element for display
	public void ApplyToTooltipElement(TooltipElement element)
	{
		if (element == null)
		{
			return;
		}

		element.title = GetName();
		element.cost = GetCost();
		element.description = GetDescription();
		//Clear upkeep stuff, set if found
		if (recruitSquad != null)
		{
			element.showUpkeep = true;
			element.upkeep = recruitSquad.stats.goldUpkeep;
		}
		else
		{
			element.showUpkeep = false;
			element.upkeep = 0;
		}
	}
}
