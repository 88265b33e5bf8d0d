/*
 * Shows the load model from deliveryReady, clears that flag each frame while the hut is disabled,
 * and links a fisherman job to the hut. Construction needs at least one water tile among the
 * surrounding tiles.
 */
using UnityEngine;

public class BuildingFishingHut : Building
{
    public GameObject loadModel;

    public override void Update()
    {
        base.Update();
        DisableLogic();
        Modelogic();
    }

    void Modelogic()
    {
        if (loadModel)
        {
            loadModel.SetActive(status.deliveryReady);
        }
    }

    public override Character WorkerCheck()
    {
        Character i = base.WorkerCheck();

        if (i != null)
        {
            VillagerJobFisherman newJob = i.GetComponent<VillagerJobFisherman>();

            if (newJob)
            {
                newJob.fishingHut = this;
                newJob.ResetJobState();
            }
        }

        return i;
    }

    public override bool MeetsConstructionRequirements(bool showMessage = false)
    {
        // The tile list is refreshed first so the check matches the current placement. One water
        // tile is enough; otherwise an optional warning is shown and false is returned.
        UpdateSurroundingTiles();

        foreach (WorldMapTile tile in surroundingTiles)
        {
            if (tile.isWater)
                return true;
        }

        if (showMessage)
            GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_PLACE_FISHINGHUT"), true, 4f, true);

        return false;
    }

    void DisableLogic()
    {
        if (!status.isDisabled)
            return;

        status.deliveryReady = false;
    }
}
