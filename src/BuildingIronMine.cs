/*
 * Smelts once other code sets craftingReady. Progress grows at 5 per unit of
 * TimeManager.deltaTime, and at 100 the mine switches to deliveryReady and restarts from 0. Each
 * frame runs the disable reset first, then smelting, models and the fire sound, which loops while
 * smelting and fades otherwise. The miner job found through WorkerCheck is stored, and it is
 * cleared when no worker is found. Construction needs an iron deposit on a surrounding tile.
 */
using UnityEngine;

public class BuildingIronMine : Building
{
    VillagerJobIronMiner miner;
    //Models
    public GameObject deliveryReadyModel;
    public GameObject smeltModel;
    //Job
    const float smeltSpeed = 5f;
    public LoopingSoundEffect fireSoundLoop;

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        DisableLogic();
        SmeltingLogic();
        ModelLogic();
        SoundLogic();
    }

    public override Character WorkerCheck()
    {
        Character i = base.WorkerCheck();

        if (i != null)
        {
            VillagerJobIronMiner newJob = i.GetComponent<VillagerJobIronMiner>();

            if (newJob)
            {
                newJob.mine = this;
                miner = newJob;
                newJob.ResetJobState();
            }
        }
        else if (miner != null)
        {
            miner = null;
        }

        return i;
    }

    void SmeltingLogic()
    {
        if (!status.craftingReady)
            return;

        // Progress is added before the 100 check, so completion happens on the frame in which
        // progress crosses 100.
        stats.jobProgress += smeltSpeed * TimeManager.deltaTime;

        if (stats.jobProgress >= 100)
        {
            status.deliveryReady = true;
            status.craftingReady = false;
            stats.jobProgress = 0;
        }
    }

    public override bool MeetsConstructionRequirements(bool showMessage = false)
    {
        UpdateSurroundingTiles();

        // The first surrounding tile with an iron deposit allows construction. The null check
        // skips tiles that have no deposit.
        foreach (WorldMapTile tile in surroundingTiles)
        {
            if (tile.resourceDeposit != null && tile.resourceDeposit.depositType == ResourceDepositType.Iron)
                return true;
        }

        if (showMessage)
            GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_PLACE_IRONMINE"), true, 4f, true);

        return false;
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

        if (smeltModel)
        {
            if (status.craftingReady)
                smeltModel.SetActive(true);
            else
                smeltModel.SetActive(false);
        }
    }

    void SoundLogic()
    {
        if (fireSoundLoop)
        {
            if (status.craftingReady)
            {
                // The loop plays only when it is not already playing, so it is not restarted each
                // frame.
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
        // This runs before smelting, so a disabled mine has its flags and progress cleared every
        // frame and nothing advances.
        if (!status.isDisabled)
            return;

        status.deliveryReady = false;
        status.craftingReady = false;
        stats.jobProgress = 0;
    }
}
