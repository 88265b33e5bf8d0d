/*
 * Grows an orchard harvest on a timer and links an apple-farmer job to the building. Each frame,
 * after the base update, growth adds to stats.jobProgress until it reaches 100 and sets
 * status.craftingReady. The model step then shows or hides the ready models from the status flags.
 * ResetHarvest clears both values so growth starts again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingAppleOrchard : Building
{
    //Components
    public List<Transform> trees = new List<Transform>();
    //Models
    public GameObject harvestReadyModel;
    public GameObject deliveryReadyModel;

    /// <summary>
    /// Progress added per unit of TimeManager.deltaTime. At 0.8, growing from 0 to 100 takes 125
    /// units.
    /// </summary>
    private const float growthSpeed = 0.8f;

    public override void Update()
    {
        base.Update();
        GrowthLogic();
        ModelLogic();
    }

    public override Character WorkerCheck()
    {
        Character i = base.WorkerCheck();

        if (i != null)
        {
            // Only a worker that carries the farmer job is linked back to this orchard, and its
            // job state is reset after the link.
            VillagerJobAppleFarmer newJob = i.GetComponent<VillagerJobAppleFarmer>();

            if (newJob)
            {
                newJob.orchard = this;
                newJob.ResetJobState();
            }
        }

        return i;
    }

    //Checks for growth and sets state
    void GrowthLogic()
    {
        // Growth pauses while a harvest is waiting or the building is disabled, so progress holds
        // its value until ResetHarvest.
        if (status.craftingReady || status.isDisabled)
            return;

        stats.jobProgress += growthSpeed * TimeManager.deltaTime;

        if (stats.jobProgress >= 100)
        {
            status.craftingReady = true;
        }
    }

    void ModelLogic()
    {
        if (harvestReadyModel)
        {
            if (status.craftingReady)
                harvestReadyModel.SetActive(true);
            else
                harvestReadyModel.SetActive(false);
        }

        if (deliveryReadyModel)
        {
            if (status.deliveryReady)
                deliveryReadyModel.SetActive(true);
            else
                deliveryReadyModel.SetActive(false);
        }
    }

    public void ResetHarvest()
    {
        status.craftingReady = false;
        stats.jobProgress = 0;
    }
}
