/*
 * Runs a grain farmer villager as a per-frame state machine that seeds and harvests the grain
 * fields on its farm's job tiles. Fields move through a shared stats.jobStage: seeding a field at
 * stage 0 sets it to 1, and harvesting a field at stage 4 or higher sets it back to 0 and clears
 * its progress. A finished harvest goes straight to the closest deposit building. When none
 * exists, it is stored at the farm by raising the farm's deliveryReady flag for a later Deliver
 * trip. Field choice reads the targets of every other farm's farmer so two farmers never pick the
 * same field, and targets are cleared on every reset. GetData and ApplyData persist the state and
 * the current target field's tile.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class VillagerJobGrainFarmer : VillagerJob
{

    public BuildingGrainFarm farm;
    /// <summary>
    /// Both targets are public because other farmers read them in GetFieldsInRange to avoid
    /// choosing the same field.
    /// </summary>
    public Building targetHarvestField;
    public Building targetSeedField;
    /// <summary>
    /// At 10 progress per unit of TimeManager time, seeding or harvesting takes 100 / 10 = 10 units
    /// spent within fieldWorkDistance.
    /// </summary>
    const float seedSpeed = 10;
    const float harvestSpeed = 10;
    const float fieldWorkDistance = 2;
    /// <summary>
    /// Passed to HasPathToTile when filtering candidate fields, so only fields reachable within
    /// this limit are chosen.
    /// </summary>
    const float maxFieldPathDistance = 50;

    public GrainFarmerJobState jobState;

    /// <summary>
    /// These flags feed the animator's "HarvestField" and "SeedField" bools and are true only while
    /// working within range.
    /// </summary>
    bool animHarvestField;
    bool animSeedField;

    public GameObject grainLoadModel;
    public GameObject scytheModel;

    public ParticleSystem grainSeedEffect;
    public Transform grainSeedEffectPos;
    public Transform workSoundPos;

    /// <summary>
    /// Models, animator and the disable check run every frame. States only advance while the
    /// character is alive and out of combat.
    /// </summary>
    public override void Update()
    {
        base.Update();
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
        if (jobState == GrainFarmerJobState.Idle)
        {
            IdleLogic();
        }
        else if (jobState == GrainFarmerJobState.Deliver)
        {
            DeliverLogic();
        }
        else if (jobState == GrainFarmerJobState.Store)
        {
            StoreLogic();
        }
        else if (jobState == GrainFarmerJobState.Seed)
        {
            SeedLogic();
        }
        else if (jobState == GrainFarmerJobState.Harvest)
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
        if (targetHarvestField == null)
        {
            ResetJobState();
            return;
        }

        // The field's stage and progress are written before ResetJobState, because the reset
        // clears targetHarvestField. The delivery building is looked up and jobState is set after
        // the reset, so neither is overwritten.
        if (jobProgress >= 100)
        {
            targetHarvestField.stats.jobStage = 0;
            targetHarvestField.stats.jobProgress = 0;
            ResetJobState();
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
            if (deliveryBuilding)
            {
                jobState = GrainFarmerJobState.Deliver;
            }
            else
            {
                // With no deposit building the grain is carried to the farm instead, and
                // DecideAction later turns the farm's deliveryReady flag into a Deliver trip.
                jobState = GrainFarmerJobState.Store;
            }
            return;
        }
        Transform fieldTransform = targetHarvestField.transform;
        float distance = character.DistanceFromPosition(fieldTransform.position);
        // Farther than fieldWorkDistance the farmer walks; progress only grows within that
        // distance. For example, at a deltaTime of 0.5 each in-range frame adds 5.
        if (distance > fieldWorkDistance)
        {
            animHarvestField = false;
            // An unreachable field aborts the job, like the fisherman does.
            if (!character.charAI.MoveToPosition(fieldTransform.position))
            {
                ResetJobState();
                return;
            }
        }
        else
        {
            character.charAI.StopNavAgent();

            character.charMove.TurnTowardsPosition(fieldTransform.position, character.stats.turnSpeed, true);
            jobProgress += harvestSpeed * TimeManager.deltaTime;
            animHarvestField = true;
        }
    }
    void SeedLogic()
    {
        if (targetSeedField == null)
        {
            ResetJobState();
            return;
        }
        // Seeding only moves the field from stage 0 to 1 and then returns to Idle.
        if (jobProgress >= 100)
        {
            targetSeedField.stats.jobStage = 1;
            ResetJobState();
            return;
        }
        Transform fieldTransform = targetSeedField.transform;
        float distance = character.DistanceFromPosition(fieldTransform.position);
        if (distance > fieldWorkDistance)
        {
            animSeedField = false;
            if (!character.charAI.MoveToPosition(fieldTransform.position))
            {
                ResetJobState();
                return;
            }
        }
        else
        {
            character.charAI.StopNavAgent();
            character.charMove.TurnTowardsPosition(fieldTransform.position, character.stats.turnSpeed, true);
            jobProgress += seedSpeed * TimeManager.deltaTime;
            animSeedField = true;
        }
    }
    /// <summary>
    /// Failures put deliveryReady back on the farm. A Deliver started from DecideAction had cleared
    /// that flag, and a Deliver started directly from HarvestLogic never set it. In both cases a
    /// failed trip leaves the load marked as ready at the farm.
    /// </summary>
    void DeliverLogic()
    {
        if (deliveryBuilding == null)
        {
            if (farm != null) farm.status.deliveryReady = true;
            ResetJobState();
            return;
        }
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
    /// <summary>
    /// Arriving at the farm only marks it deliveryReady; the grain is delivered on a later Deliver
    /// trip.
    /// </summary>
    void StoreLogic()
    {
        if (farm == null)
        {
            ResetJobState();
            return;
        }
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
    /// <summary>
    /// A stored load takes priority.
    /// </summary>
    public override void DecideAction()
    {
        if (farm == null || farm.status.isDisabled)
        {
            ResetJobState();
            return;
        }
        if (farm.status.deliveryReady)
        {
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
            if (deliveryBuilding != null)
            {
                jobState = GrainFarmerJobState.Deliver;
                farm.status.deliveryReady = false;
            }
            else
            {
                jobState = GrainFarmerJobState.Idle;
            }
        }
        else
        {
            // ResetJobState runs before the picks because it nulls both targets.
            ResetJobState();
            targetHarvestField = GetHarvestField();
            targetSeedField = GetSeedField();
            // With a harvestable field, seeding is chosen only when a seedable field also exists
            // and ChanceCheck(40f) passes. Both targets stay set while only one is worked, so
            // other farmers avoid both fields.
            if (targetHarvestField)
            {
                if (targetSeedField && RandomChance.ChanceCheck(40f))
                {
                    jobState = GrainFarmerJobState.Seed;
                }
                else
                {
                    jobState = GrainFarmerJobState.Harvest;
                }
            }
            else if (targetSeedField)
            {
                jobState = GrainFarmerJobState.Seed;
            }
            else
            {
                ResetJobState();
            }
        }
    }
    /// <summary>
    /// Candidates are this farm's fields not targeted by another farmer, at stage 4 or higher, with
    /// a path within maxFieldPathDistance. One is picked at random, or null when none remain.
    /// </summary>
    Building GetHarvestField()
    {
        List<Building> fieldsInRange = GetFieldsInRange();
        fieldsInRange.RemoveAll(obj => obj == null || obj.stats.jobStage < 4);
        if (character && character.charAI)
        {
            fieldsInRange.RemoveAll(obj => !character.charAI.HasPathToTile(obj.currentTile, maxFieldPathDistance, false));
        }
        if (fieldsInRange.Count > 0)
        {
            return fieldsInRange[Random.Range(0, fieldsInRange.Count)];
        }
        return null;
    }
    /// <summary>
    /// Same filtering as GetHarvestField, but keeps only fields at exactly stage 0.
    /// </summary>
    Building GetSeedField()
    {
        List<Building> fieldsInRange = GetFieldsInRange();
        fieldsInRange.RemoveAll(obj => obj == null || obj.stats.jobStage != 0);
        if (character && character.charAI)
        {
            fieldsInRange.RemoveAll(obj => !character.charAI.HasPathToTile(obj.currentTile, maxFieldPathDistance, false));
        }
        if (fieldsInRange.Count > 0)
        {
            return fieldsInRange[Random.Range(0, fieldsInRange.Count)];
        }

        return null;
    }
    /// <summary>
    /// Collects distinct, placed GrainField buildings on the farm's job tiles, so a field covering
    /// several tiles appears once. With removeOtherTarget set, fields that any other farmer targets
    /// for harvest or seeding are dropped. Returns an empty list when there is no farm or no job
    /// tiles.
    /// </summary>
    public List<Building> GetFieldsInRange(bool removeOtherTarget = true)
    {
        List<Building> fieldsInRange = new List<Building>();
        if (farm == null || farm.jobTiles.Count <= 0)
        {
            return fieldsInRange;
        }
        foreach (WorldMapTile tile in farm.jobTiles)
        {
            Building tileBuilding = tile.building;
            if (tileBuilding != null && tileBuilding.typeReference == BuildingType.GrainField && !fieldsInRange.Contains(tileBuilding) && tileBuilding.status.placed)
            {
                fieldsInRange.Add((tileBuilding));
            }
        }
        if (removeOtherTarget && fieldsInRange.Count > 0)
        {
            List<VillagerJobGrainFarmer> otherFarmers = GetOtherFarmers();
            List<Building> targetedFields = new List<Building>();
            foreach (VillagerJobGrainFarmer farmer in otherFarmers)
            {
                if (farmer == null)
                {
                    continue;
                }
                if (farmer.targetHarvestField != null && !targetedFields.Contains(farmer.targetHarvestField))
                {
                    targetedFields.Add(farmer.targetHarvestField);
                }
                if (farmer.targetSeedField != null && !targetedFields.Contains(farmer.targetSeedField))
                {
                    targetedFields.Add(farmer.targetSeedField);
                }
            }
            fieldsInRange.RemoveAll(obj => targetedFields.Contains(obj));
        }
        return fieldsInRange;
    }
    /// <summary>
    /// Finds farmers through each GrainFarm building's assigned worker, excluding this one. Farms
    /// with no worker, or whose worker lacks this component, are skipped.
    /// </summary>
    public List<VillagerJobGrainFarmer> GetOtherFarmers()
    {
        List<VillagerJobGrainFarmer> otherFarmers = new List<VillagerJobGrainFarmer>();
        foreach (Building building in EntityManager.instance.GetBuildingsOfType(BuildingType.GrainFarm))
        {
            VillagerJobGrainFarmer farmer = null;
            if (building.workerData.worker != null)
            {
                farmer = building.workerData.worker.GetComponent<VillagerJobGrainFarmer>();
            }
            if (farmer && farmer != this)
            {
                otherFarmers.Add(farmer);
            }
        }
        return otherFarmers;
    }
    /// <summary>
    /// Also clears both field targets, which frees those fields for other farmers. Callers assign a
    /// new jobState only after this call.
    /// </summary>
    public void ResetJobState()
    {
        jobProgress = 0;
        decideActionTimer = decideActionDelay;
        jobState = GrainFarmerJobState.Idle;
        animHarvestField = false;
        animSeedField = false;
        targetHarvestField = null;
        targetSeedField = null;
        RefreshNavAgent();
    }

    /// <summary>
    /// Models are left untouched while attacking or dead. Otherwise the scythe shows only in
    /// Harvest and the grain load only in Store or Deliver.
    /// </summary>
    void ModelLogic()
    {
        if (character.status.isAttacking || !character.status.isAlive)
        {
            return;
        }
        if (scytheModel)
        {
            if (jobState == GrainFarmerJobState.Harvest)
            {
                scytheModel.SetActive(true);
            }
            else
            {
                scytheModel.SetActive(false);
            }
        }
        if (grainLoadModel)
        {
            if (jobState == GrainFarmerJobState.Store || jobState == GrainFarmerJobState.Deliver)
            {
                grainLoadModel.SetActive(true);
            }
            else
            {
                grainLoadModel.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Layer 1 has weight only in Deliver or Store and layer 2 only in Harvest. A dead character
    /// gets both work bools forced to false.
    /// </summary>
    void AnimatorLogic()
    {
        Animator animator = character.animator;
        if (!animator)
        {
            return;
        }
        if (!character.status.isAlive)
        {
            animHarvestField = false;
            animSeedField = false;
        }
        animator.SetBool("HarvestField", animHarvestField);
        animator.SetBool("SeedField", animSeedField);

        if (jobState == GrainFarmerJobState.Deliver || jobState == GrainFarmerJobState.Store)
        {
            animator.SetLayerWeight(1, 1);
        }
        else
        {
            animator.SetLayerWeight(1, 0);
        }
        if (jobState == GrainFarmerJobState.Harvest)
        {
            animator.SetLayerWeight(2, 1);
        }
        else
        {
            animator.SetLayerWeight(2, 0);
        }
    }
    /// <summary>
    /// Spawns a copy of the seed particle system parented to grainSeedEffectPos and starts it.
    /// Skipped beyond 60 units from the camera.
    /// </summary>
    public void GrainSeedEffect()
    {
        if (grainSeedEffect == null || grainSeedEffectPos == null)
        {
            return;
        }
        if (character.distanceFromCamera > 60f)
        {
            return;
        }
        ParticleSystem particle = Object.Instantiate(grainSeedEffect, grainSeedEffectPos.position, grainSeedEffectPos.rotation, grainSeedEffectPos);
        particle.gameObject.SetActive(true);
        particle.Play();
    }
    /// <summary>
    /// The seed and scythe sounds play at workSoundPos. Each is skipped when that position is
    /// missing or the character is more than 60 units from the camera.
    /// </summary>
    public void PlaySeedSound()
    {
        if (workSoundPos == null)
        {
            return;
        }
        if (character.distanceFromCamera > 60f)
        {
            return;
        }
        MasterAudio.PlaySound3DAtVector3AndForget("GrainFarmerSeed", workSoundPos.position);
    }
    public void PlayScytheSound()
    {
        if (workSoundPos == null)
        {
            return;
        }
        if (character.distanceFromCamera > 60f)
        {
            return;
        }
        MasterAudio.PlaySound3DAtVector3AndForget("GrainFarmerScythe", workSoundPos.position);
    }
    /// <summary>
    /// Runs before JobLogic, so a disabled farm cancels any non-Idle state and frees its targets.
    /// </summary>
    void DisableLogic()
    {
        if (farm != null)
        {
            if (farm.status.isDisabled && jobState != GrainFarmerJobState.Idle)
            {
                ResetJobState();
            }
        }
    }
    public override VillagerJobData GetData()
    {
        VillagerJobData data = base.GetData();
        if (data == null)
        {
            return null;
        }
        data.jobState = (int)jobState;
        // Only the target that matches the current state is saved, because both targets can be set
        // while only one is worked.
        if (jobState == GrainFarmerJobState.Harvest && targetHarvestField != null)
        {
            data.targetWorkTile = TileCoord.GetCoord(targetHarvestField.currentTile);
        }
        if (jobState == GrainFarmerJobState.Seed && targetSeedField != null)
        {
            data.targetWorkTile = TileCoord.GetCoord(targetSeedField.currentTile);
        }
        return data;
    }
    public override void ApplyData(VillagerJobData data)
    {
        if (data == null)
        {
            return;
        }
        base.ApplyData(data);
        // The stored integer is cast only when it is not greater than the count of
        // GrainFarmerJobState values. The saved tile then becomes a target again only if it still
        // holds a GrainField building.
        if (System.Enum.GetValues(typeof(GrainFarmerJobState)).Length >= data.jobState)
        {
            jobState = (GrainFarmerJobState)data.jobState;
        }
        if (jobState == GrainFarmerJobState.Harvest)
        {
            if (data.targetWorkTile != null)
            {
                WorldMapTile tile = data.targetWorkTile.GetTile();
                if (tile.building != null && tile.building.typeReference == BuildingType.GrainField)
                {
                    targetHarvestField = tile.building;
                }
            }
        }
        if (jobState == GrainFarmerJobState.Seed)
        {
            if (data.targetWorkTile != null)
            {
                WorldMapTile tile = data.targetWorkTile.GetTile();
                if (tile.building != null && tile.building.typeReference == BuildingType.GrainField)
                {
                    targetSeedField = tile.building;
                }
            }
        }
    }
}
