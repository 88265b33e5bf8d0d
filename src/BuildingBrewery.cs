/*
 * Brewing here follows the state of the linked brewer job and not a timer of its own. WorkerCheck
 * stores the brewer job it finds. Each frame the model step shows the brewing model while that job
 * is in its Brew state, and the delivery model while deliveryReady is set.
 */
using UnityEngine;

public class BuildingBrewery : Building
{
    public Transform brewPosition;
    //Models
    public GameObject deliveryReadyModel;
    public GameObject brewingModel;
    //Job
    VillagerJobBrewer brewer;
    /// <summary>
    /// Stays false until WorkerCheck has linked a brewer, so the brewing model stays hidden before
    /// then.
    /// </summary>
    bool isBrewing
    {
        get
        {
            if (brewer != null && brewer.jobState == BrewerJobState.Brew)
                return true;

            return false;
        }
    }

    public override void Update()
    {
        base.Update();
        ModelLogic();
    }

    public override Character WorkerCheck()
    {
        Character i = base.WorkerCheck();

        if (i != null)
        {
            VillagerJobBrewer newJob = i.GetComponent<VillagerJobBrewer>();

            if (newJob)
            {
                newJob.brewery = this;
                newJob.ResetJobState();
                // The job is kept so that isBrewing can read its state on later frames.
                brewer = newJob;
            }
        }

        return i;
    }

    void ModelLogic()
    {
        if (deliveryReadyModel)
        {
            if (status.deliveryReady)
                deliveryReadyModel.SetActive(true);
            else
                deliveryReadyModel.SetActive(false);
        }

        if (brewingModel)
        {
            if (isBrewing)
                brewingModel.gameObject.SetActive(true);
            else
                brewingModel.gameObject.SetActive(false);
        }
    }

    void DisableLogic()
    {
        if (!status.isDisabled)
            return;

        status.deliveryReady = false;
    }
}
