/*
 * Drives a hops-farm worker as a small state machine run each frame from Update. From Idle it
 * walks to its idle spot, and DecideAction chooses to deliver a stored harvest, plant an empty
 * field or harvest a grown one among the HopsField buildings on the farm's job tiles. Harvest and
 * Plant walk to a random harvest position on the target field, build jobProgress to 100 and then
 * change the field's jobStage. A finished harvest moves on to Deliver, to the closest deposit
 * building, or to Store, back at the farm. Fields held in another farmer's targetHarvestField or
 * targetPlantField are skipped, so those fields act as shared reservations; every state exits
 * through ResetJobState.
 */
using System.Collections.Generic;
using UnityEngine;

public class VillagerJobHopsFarmer : VillagerJob
{
    /// <summary>
    /// Owning farm: its jobTiles bound which fields this worker may use, and its deliveryReady and
    /// isDisabled flags steer DecideAction.
    /// </summary>
    public BuildingHopsFarm farm;

    /// <summary>
    /// Set by DecideAction and kept even when planting is chosen; other farmers read both target
    /// fields to avoid the same field, and ResetJobState clears them.
    /// </summary>
    public Building targetHarvestField;
    public Building targetPlantField;

    /// <summary>
    /// Spot on the current field that the worker walks to; null makes Harvest and Plant reset, and
    /// it is re-picked whenever changePositionTimer runs out.
    /// </summary>
    Transform targetWorkPosition;
    float changePositionTimer;
    /// <summary>
    /// Random.Range with two int arguments uses the integer overload, so each read yields 5, 6, 7,
    /// 8 or 9, never 10, and a new value is drawn on every access.
    /// </summary>
    float changePositionDelay { get { return Random.Range(5, 10); } }

    /// <summary>
    /// Progress added per unit of TimeManager.deltaTime while in place; jobs finish at 100, so
    /// planting takes 20 units of accumulated time and harvesting 100 / 3, about 33.3.
    /// </summary>
    const float plantSpeed = 5;
    const float harvestSpeed = 3;
    const float fieldWorkDistance = 2;
    /// <summary>
    /// Path length limit passed to HasPathToTile when filtering candidate fields.
    /// </summary>
    const float maxFieldPathDistance = 50;

    public HopsFarmerJobState jobState;

    /// <summary>
    /// Set by the job logic and copied to the Animator's Harvest and Plant bools each frame by
    /// AnimatorLogic.
    /// </summary>
    bool animHarvest;
    bool animPlant;

    // Models
    public GameObject harvestLoadModel;
    public GameObject deliverLoadModel;
    public GameObject hopsModel;

    // Sounds
    public Transform workSoundPos;

    public override void Update()
    {
        base.Update();

        // Presentation and disable checks run every frame, even in combat or when dead; only the
        // job state machine is skipped then.
        NullHomeCheck();
        ModelLogic();
        AnimatorLogic();
        DisableLogic();

        if (!character.status.isInCombat && character.status.isAlive)
        {
            JobLogic();
        }
    }

    void JobLogic()
    {
        if (jobState == HopsFarmerJobState.Idle)
        {
            IdleLogic();
        }
        else if (jobState == HopsFarmerJobState.Deliver)
        {
            DeliverLogic();
        }
        else if (jobState == HopsFarmerJobState.Store)
        {
            StoreLogic();
        }
        else if (jobState == HopsFarmerJobState.Plant)
        {
            PlantLogic();
        }
        else if ( jobState == HopsFarmerJobState.Harvest)
        {
            HarvestLogic();
        }
    }

    void IdleLogic()
    {
        if (MoveToIdlePosition())
        {
            DecideActionLogic();
        }
    }

    void HarvestLogic()
    {
        // A field removed mid-job, or a null from GetWorkPosition, ends the job instead of walking
        // toward a missing target.
        if (targetHarvestField == null || targetWorkPosition == null)
        {
            ResetJobState();
            return;
        }

        // The field goes back to stage 0, ready for planting, before ResetJobState, because
        // ResetJobState nulls targetHarvestField.
        if (jobProgress >= 100)
        {
            targetHarvestField.stats.jobStage = 0;
            targetHarvestField.stats.jobProgress = 0;
            ResetJobState();
            // ResetJobState sets Idle, so the next state is assigned after it; without a deposit
            // building the load is carried back to the farm in Store.
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position, null);
            if (deliveryBuilding)
            {
                jobState = HopsFarmerJobState.Deliver;
            }
            else
            {
                jobState = HopsFarmerJobState.Store;
            }
            
            return;
        }

        float distance = character.DistanceFromPosition(targetWorkPosition.position);
        // Within 0.5 units counts as in place: the worker stops, faces the spot and adds
        // harvestSpeed each frame; while walking, progress pauses and the animation flag is off.
        if (distance > 0.5f)
        {
            animHarvest = false;
            // MoveToPosition returning false abandons the job instead of retrying every frame.
            if (!character.charAI.MoveToPosition(targetWorkPosition.position))
            {
                ResetJobState();
                return;
            }
        }
        else
        {
            character.charAI.StopNavAgent();
            character.charMove.TurnTowardsPosition(targetWorkPosition.position, character.stats.turnSpeed, true);
            jobProgress += harvestSpeed * TimeManager.deltaTime;
            animHarvest = true;
        }

        // Change Work Position if cooldown is done
        if (changePositionTimer > 0)
        {
            // The timer runs whether or not the worker has arrived, so a long walk can be
            // redirected to a new random spot on the same field; a delay of 7 gives about 7 units
            // of TimeManager.deltaTime per spot.
            changePositionTimer -= TimeManager.deltaTime;
        }
        else
        {
            targetWorkPosition = GetWorkPosition(targetHarvestField);
            changePositionTimer = changePositionDelay;
        }
    }

    Transform GetWorkPosition(Building field)
    {
        // Null when the field has no harvest positions, which makes the calling state reset on its
        // next run.
        if (field == null || field.harvestPositions.Count <= 0)
        {
            return null;
        }

        // Works on a copy so null entries can be dropped without changing the field's own list.
        List<Transform> tempList = new List<Transform>();
        tempList.AddRange(field.harvestPositions);
        tempList.RemoveAll(obj => obj == null);

        if (tempList.Count > 0)
        {
            return tempList[Random.Range(0, tempList.Count)];
        }

        // Every listed position was null, so the field's own transform is used instead.
        return field.transform;
    }

    void PlantLogic()
    {
        if (targetPlantField == null || targetWorkPosition == null)
        {
            ResetJobState();
            return;
        }

        if (jobProgress >= 100)
        {
            // Stage 1 marks the field as planted; the stages between this and the harvestable
            // stage 4 are not changed in this class.
            targetPlantField.stats.jobStage = 1;
            ResetJobState();
            return;
        }

        // Same in-place test, movement failure handling and position rotation as HarvestLogic,
        // using plantSpeed.
        float distance = character.DistanceFromPosition(targetWorkPosition.position);
        if (distance > 0.5f)
        {
            animPlant = false;
            if (!character.charAI.MoveToPosition(targetWorkPosition.position))
            {
                ResetJobState();
                return;
            }
        }
        else
        {
            character.charAI.StopNavAgent();
            character.charMove.TurnTowardsPosition(targetWorkPosition.position, character.stats.turnSpeed, true);
            jobProgress += plantSpeed * TimeManager.deltaTime;
            animPlant = true;
        }

        // Change Work Position if cooldown is done
        if (changePositionTimer > 0)
        {
            changePositionTimer -= TimeManager.deltaTime;
        }
        else
        {
            targetWorkPosition = GetWorkPosition(targetPlantField);
            changePositionTimer = changePositionDelay;
        }
    }

    void DeliverLogic()
    {
        // With no deposit building or no path, deliveryReady is set again so a later DecideAction
        // tries the delivery once more.
        if (deliveryBuilding == null)
        {
            if (farm != null) farm.status.deliveryReady = true;
            ResetJobState();
            return;
        }

        // Called every frame while delivering; reached hands the load over through
        // DeliverResources and returns to Idle.
        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath)
        {
            if (farm != null) farm.status.deliveryReady = true;
            ResetJobState();
            return;
        }
        if (result.reached)
        {
            DeliverResources(deliveryBuilding);
            ResetJobState();
        }
    }

    void StoreLogic()
    {
        if (farm == null)
        {
            ResetJobState();
            return;
        }

        // Walks back to the farm's building and on arrival leaves the load there by flagging
        // deliveryReady for a later delivery trip.
        MoveToBuildingsResult result = villager.MoveToBuilding(farm.buildingScript);
        if (!result.hasPath)
        {
            ResetJobState();
            return;
        }
        if (result.reached)
        {
            farm.status.deliveryReady = true;
            ResetJobState();
            return;
        }
    }

    public override void DecideAction()
    {
        // Priority order: missing or disabled farm, then a stored harvest waiting for delivery,
        // then field work.
        if (farm == null || farm.status.isDisabled)
        {
            ResetJobState();
            return;
        }

        if (farm.status.deliveryReady)
        {
            // The flag is cleared only when a deposit building exists; otherwise the worker stays
            // Idle with the flag still set, so the check repeats at the next decision.
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
            if (deliveryBuilding != null)
            {
                jobState = HopsFarmerJobState.Deliver;
                farm.status.deliveryReady = false;
                return;
            }
            else
            {
                jobState = HopsFarmerJobState.Idle;
                return;
            }
        }

        // Starts field selection from Idle with zero progress and no targets of its own.
        ResetJobState();

        targetHarvestField = GetHarvestField();
        targetPlantField = GetSeedField();

        // When both fields exist, planting is chosen if RandomChance.ChanceCheck(40) passes,
        // otherwise harvesting; both targets stay set, so a planting farmer still reserves the
        // ripe field against others.
        if (targetHarvestField)
        {
            if (targetPlantField && RandomChance.ChanceCheck(40))
            {
                jobState = HopsFarmerJobState.Plant;
                targetWorkPosition = GetWorkPosition(targetPlantField);
            }
            else
            {
                jobState = HopsFarmerJobState.Harvest;
                targetWorkPosition = GetWorkPosition(targetHarvestField);
            }
        }
        else if (targetPlantField)
        {
            jobState = HopsFarmerJobState.Plant;
            targetWorkPosition = GetWorkPosition(targetPlantField);
        }
        else
        {
            // No usable field: stay Idle.
            ResetJobState();
        }
    }

    Building GetHarvestField()
    {
        List<Building> fieldsInRange = GetFieldsInRange();
        // Only fields at jobStage 4 or higher are ripe for harvest.
        fieldsInRange.RemoveAll(obj => obj == null || obj.stats.jobStage < 4);
        // Remove ones you can't get to
        if (character && character.charAI)
        {
            // Drops fields whose tile has no path within maxFieldPathDistance; the check is
            // skipped when the character has no AI component.
            fieldsInRange.RemoveAll(obj => !character.charAI.HasPathToTile(obj.currentTile, maxFieldPathDistance));
        }

        if (fieldsInRange.Count > 0)
        {
            // A random pick spreads work over all ripe fields instead of always taking the first.
            return fieldsInRange[Random.Range(0, fieldsInRange.Count)];
        }

        return null;
    }

    Building GetSeedField()
    {
        List<Building> fieldsInRange = GetFieldsInRange();
        // Only stage 0 fields, such as freshly harvested ones, can be planted.
        fieldsInRange.RemoveAll(obj => obj == null || obj.stats.jobStage != 0);
        // Remove ones you can't get to
        if (character && character.charAI)
        {
            fieldsInRange.RemoveAll(obj => !character.charAI.HasPathToTile(obj.currentTile, maxFieldPathDistance));
        }

        if (fieldsInRange.Count > 0)
        {
            return fieldsInRange[Random.Range(0, fieldsInRange.Count)];
        }
        return null;
    }

    /// <summary>
    /// Lists each placed HopsField on the farm's job tiles once, even when one field covers several
    /// tiles, and by default removes fields other farmers target; passing false returns every field
    /// on the tiles. A missing farm or no job tiles gives an empty list.
    /// </summary>
    public List<Building> GetFieldsInRange(bool removeOtherTarget = true)
    {
        List<Building> fields = new List<Building>();

        if (farm == null || farm.jobTiles.Count <= 0)
        {
            return fields;
        }

        foreach (WorldMapTile tile in farm.jobTiles)
        {
            Building buildingScript = tile.building;
            if (buildingScript != null && buildingScript.typeReference == BuildingType.HopsField && !fields.Contains(buildingScript) && buildingScript.status.placed)
            {
                fields.Add(buildingScript);
            }
        }

        if (removeOtherTarget && fields.Count > 0)
        {
            // Targets are read live from the other farmers, so a field is free again as soon as
            // that farmer's ResetJobState clears it.
            List<VillagerJobHopsFarmer> allOtherFarmers = GetOtherFarmers();
            List<Building> targetedFields = new List<Building>();
            foreach (VillagerJobHopsFarmer farmer in allOtherFarmers)
            {
                if (farmer == null)
                {
                    continue;
                }

                if (farmer.targetHarvestField != null && !targetedFields.Contains(farmer.targetHarvestField))
                {
                    targetedFields.Add(farmer.targetHarvestField);
                }
                if (farmer.targetPlantField != null && !targetedFields.Contains(farmer.targetPlantField))
                {
                    targetedFields.Add(farmer.targetPlantField);
                }
            }

            fields.RemoveAll(obj => targetedFields.Contains(obj));
        }

        return fields;
    }

    public List<VillagerJobHopsFarmer> GetOtherFarmers()
    {
        List<VillagerJobHopsFarmer> farmers = new List<VillagerJobHopsFarmer>();

        // Reaches other farmers through the worker assigned to each HopsFarm building, skipping
        // buildings with no worker, workers without this job, and this instance.
        List<Building> allFarms = EntityManager.instance.GetBuildingsOfType(BuildingType.HopsFarm);
        foreach (Building farm in allFarms)
        {
            VillagerJobHopsFarmer jobScript = null;
            if (farm.workerData.worker != null)
            {
                jobScript = farm.workerData.worker.GetComponent<VillagerJobHopsFarmer>();
            }

            if (jobScript && jobScript != this)
            {
                farmers.Add(jobScript);
            }
        }

        return farmers;
    }

    /// <summary>
    /// Common exit of every state: zero progress, restarted decision timer, Idle, animation flags
    /// off, and field targets cleared so other farmers may take them; targetWorkPosition and
    /// deliveryBuilding keep their values.
    /// </summary>
    public void ResetJobState()
    {
        jobProgress = 0;
        decideActionTimer = decideActionDelay;
        jobState = HopsFarmerJobState.Idle;

        animHarvest = false;
        animPlant = false;

        targetHarvestField = null;
        targetPlantField = null;

        RefreshNavAgent();
    }

    void ModelLogic()
    {
        // While attacking or dead the models are left as they are.
        if (character.status.isAttacking || !character.status.isAlive)
        {
            return;
        }

        if (!character.status.isAttacking)
        {
            ShowHopsModel(0);
        }

        if (deliverLoadModel)
        {
            // The delivery load shows while carrying the harvest in Deliver or Store, the harvest
            // load only while harvesting.
            if (jobState == HopsFarmerJobState.Deliver || jobState == HopsFarmerJobState.Store)
            {
                deliverLoadModel.SetActive(true);
            }
            else
            {
                deliverLoadModel.SetActive(false);
            }
        }

        if (harvestLoadModel)
        {
            if (jobState == HopsFarmerJobState.Harvest)
            {
                harvestLoadModel.SetActive(true);
            }
            else
            {
                harvestLoadModel.SetActive(false);
            }
        }
    }

    void ShowHopsModel(int show)
    {
        if (!hopsModel)
        {
            return;
        }

        if (show > 0)
        {
            hopsModel.SetActive(true);
        }
        else
        {
            hopsModel.SetActive(false);
        }
    }

    void AnimatorLogic()
    {
        Animator animator = character.animator;
        if (!animator)
        {
            return;
        }

        // A dead character never plays the work animations, even if the flags were left set.
        if (!character.status.isAlive)
        {
            animHarvest = false;
            animPlant = false;
        }

        animator.SetBool("Harvest", animHarvest);
        animator.SetBool("Plant", animPlant);

        // Layer 1 is fully weighted while harvesting or carrying the load, and off otherwise.
        if (jobState == HopsFarmerJobState.Deliver || jobState == HopsFarmerJobState.Harvest || jobState == HopsFarmerJobState.Store)
        {
            animator.SetLayerWeight(1, 1);
        }
        else
        {
            animator.SetLayerWeight(1, 0);
        }
    }

    /// <summary>
    /// Plays only when workSoundPos is within 30 units of the camera, so distant workers stay
    /// silent.
    /// </summary>
    public void PlayHarvestSound()
    {
        if (workSoundPos == null)
        {
            return;
        }

        float distance = Vector3.Distance(workSoundPos.position, CameraControl.instance.myTransform.position);
        if (distance > 30)
        {
            return;
        }

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("HarvestBush", workSoundPos.position);
    }

    /// <summary>
    /// Same 30-unit camera cutoff as PlayHarvestSound, with the dig sound.
    /// </summary>
    public void PlayDigSound()
    {
        if (workSoundPos == null)
        {
            return;
        }

        float distance = Vector3.Distance(workSoundPos.position, CameraControl.instance.myTransform.position);
        if (distance > 30)
        {
            return;
        }

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("HopsFarmerDig", workSoundPos.position);
    }

    void DisableLogic()
    {
        // Checked every frame, so a disabled farm stops any non-idle job at once, including a
        // delivery in progress.
        if (farm != null && farm.status.isDisabled && jobState != HopsFarmerJobState.Idle)
        {
            ResetJobState();
        }
    }

    public override VillagerJobData GetData()
    {
        VillagerJobData jobData = base.GetData();

        if (jobData == null)
        {
            return null;
        }

        // The state is saved as its enum index; only Harvest and Plant also save the target
        // field's tile.
        jobData.jobState = (int)jobState;

        if (jobState == HopsFarmerJobState.Harvest)
        {
            if (targetHarvestField != null)
            {
                jobData.targetWorkTile = TileCoord.GetCoord(targetHarvestField.currentTile);
            }
        }
        if (jobState == HopsFarmerJobState.Plant)
        {
            if (targetPlantField != null)
            {
                jobData.targetWorkTile = TileCoord.GetCoord(targetPlantField.currentTile);
            }
        }

        return jobData;
    }

    public override void ApplyData(VillagerJobData data)
    {
        if (data == null)
        {
            return;
        }

        base.ApplyData(data);
        if (System.Enum.GetValues(typeof(HopsFarmerJobState)).Length >= data.jobState)
        {
            jobState = (HopsFarmerJobState)data.jobState;
        }

        // The field is taken from the saved tile only if a HopsField still stands there; the work
        // spot is not saved, so a new random one and a fresh timer are picked, and a missing field
        // leaves it null so the state resets on its first run.
        if (jobState == HopsFarmerJobState.Harvest)
        {
            if (data.targetWorkTile != null)
            {
                WorldMapTile tile = data.targetWorkTile.GetTile();
                if (tile.building != null && tile.building.typeReference == BuildingType.HopsField)
                {
                    targetHarvestField = tile.building;
                }

                targetWorkPosition = GetWorkPosition(targetHarvestField);
                changePositionTimer = changePositionDelay;
            }
        }
        if (jobState == HopsFarmerJobState.Plant)
        {
            if (data.targetWorkTile != null)
            {
                WorldMapTile tile = data.targetWorkTile.GetTile();
                if (tile.building != null && tile.building.typeReference == BuildingType.HopsField)
                {
                    targetPlantField = tile.building;
                }

                targetWorkPosition = GetWorkPosition(targetPlantField);
                changePositionTimer = changePositionDelay;
            }
        }
    }
}
