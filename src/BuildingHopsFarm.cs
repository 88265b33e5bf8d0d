/*
 * Holds the hops plot transforms, links a hops-farmer job through WorkerCheck, and shows its
 * delivery model from deliveryReady. While the farm is disabled, deliveryReady is cleared each
 * frame before the model step, so the model hides in that same frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingHopsFarm : Building
{
    //Models
    public GameObject deliveryReadyModel;
    //Components
    public List<Transform> hopsPlots = new List<Transform>();

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        DisableLogic();
        ModelLogic();
    }

    public override Character WorkerCheck()
    {
        Character i = base.WorkerCheck();

        if (i != null)
        {
            VillagerJobHopsFarmer newJob = i.GetComponent<VillagerJobHopsFarmer>();

            if (newJob)
            {
                newJob.farm = this;
                newJob.ResetJobState();
            }
        }

        return i;
    }

    void ModelLogic()
    {
        if (deliveryReadyModel)
        {
            deliveryReadyModel.SetActive(status.deliveryReady);
        }
    }

    void DisableLogic()
    {
        if (!status.isDisabled)
            return;

        status.deliveryReady = false;
    }
}
