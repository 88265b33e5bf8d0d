/*
 * Runs a staged bread cycle on stats.jobStage. Stage 1 shows the prepare model. Stage 2 bakes by
 * adding to jobProgress until 100, then returns to stage 0 and sets deliveryReady. Each frame runs
 * the disable reset, baking, models and the fire sound in that order, so a disabled bakery drops
 * to stage 0 before baking can advance. A baker job found through WorkerCheck is linked back to
 * this bakery.
 */
using UnityEngine;

public class BuildingBakery : Building
{
    //Components
    const float bakingSpeed = 10f;
    public Transform prepareBreadPosition;
    public Transform putFlourPosition;
    //Models
    public GameObject deliveryReadyModel;
    public GameObject prepareBreadModel;
    public GameObject bakeBreadModel;
    //Sounds
    public LoopingSoundEffect fireSoundLoop;

    public override void Update()
    {
        base.Update();
        DisableLogic();
        BakeBreadLogic();
        ModelLogic();
        SoundLogic();
    }

    public override Character WorkerCheck()
    {
        Character i = base.WorkerCheck();

        if (i != null)
        {
            VillagerJobBaker newJob = i.GetComponent<VillagerJobBaker>();

            if (newJob)
            {
                newJob.bakery = this;
                newJob.ResetJobState();
            }
        }

        return i;
    }

    void BakeBreadLogic()
    {
        if (stats.jobStage != 2)
            return;

        // At 10 per unit of TimeManager.deltaTime, a bake from 0 to 100 takes 10 units.
        stats.jobProgress += bakingSpeed * TimeManager.deltaTime;

        if (stats.jobProgress >= 100)
        {
            stats.jobProgress = 0;
            stats.jobStage = 0;
            status.deliveryReady = true;
        }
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

        if (prepareBreadModel)
        {
            if (stats.jobStage == 1)
                prepareBreadModel.SetActive(true);
            else
                prepareBreadModel.SetActive(false);
        }

        if (bakeBreadModel)
        {
            if (stats.jobStage == 2)
                bakeBreadModel.SetActive(true);
            else
                bakeBreadModel.SetActive(false);
        }
    }

    void SoundLogic()
    {
        if (fireSoundLoop)
        {
            // The loop starts only when it is not already playing, so it is not restarted every
            // frame. Outside stage 2 it is told to fade rather than stop at once.
            if (stats.jobStage == 2)
            {
                if (!fireSoundLoop.isPlaying)
                {
                    fireSoundLoop.Play();
                }
            }
            else
            {
                fireSoundLoop.fade = true;
            }
        }
    }

    void DisableLogic()
    {
        if (!status.isDisabled)
            return;

        // Any stage in progress is dropped along with its progress, which also keeps the baking
        // step from advancing this frame.
        if (stats.jobStage != 0)
        {
            stats.jobStage = 0;
            stats.jobProgress = 0;
        }
    }
}
