/*
 * Runs an iron mine worker through Idle, Harvest, StoreOre and Deliver states each frame.
 * DecideAction sends a delivery when the mine has deliveryReady set, waits while the mine's
 * craftingReady is set, and otherwise picks a random iron deposit on the mine's surrounding tiles.
 * Harvest walks to within 2 units of the deposit and builds jobProgress to 100; StoreOre then
 * carries the ore back and sets craftingReady, and Deliver takes the mine's output to the closest
 * deposit building. ResetJobState is the shared exit, and GetData/ApplyData save and restore the
 * state and the deposit's tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class VillagerJobIronMiner : VillagerJob
{
    /// <summary>
    /// Deposit being mined; set in DecideAction or ApplyData and not cleared by ResetJobState.
    /// </summary>
    ResourceDeposit targetDeposit;

    public BuildingIronMine mine;

    IronMinerJobState jobState;

    bool animMineIron;

    /// <summary>
    /// Added per unit of TimeManager.deltaTime while in range, so 100 is reached after 10 units of
    /// accumulated time.
    /// </summary>
    const float mineSpeed = 10;

    // Models
    public GameObject pickaxeModel;
    public GameObject ironOreModel;
    public GameObject deliveryModel;

    // Sounds
    public Transform workSoundPos;

    public override void Update()
    {
        base.Update();

        NullHomeCheck();
        AnimatorLogic();
        ModelLogic();
        // Model, animator and disable checks run every frame; the job itself runs only out of
        // combat and while alive.
        DisableLogic();

        if (!character.status.isInCombat && character.status.isAlive)
        {
            JobLogic();
        }
    }

    void JobLogic()
    {
        if (jobState == IronMinerJobState.Idle)
        {
            IdleLogic();
        }
        else if (jobState == IronMinerJobState.Deliver)
        {
            DeliverLogic();
        }
        else if (jobState == IronMinerJobState.StoreOre)
        {
            StoreOreLogic();
        }
        else if (jobState == IronMinerJobState.Harvest)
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
        if (targetDeposit == null)
        {
            ResetJobState();
            return;
        }
        // ResetJobState sets Idle, so StoreOre is assigned after it; mined ore always goes to the
        // mine before any delivery.
        if (jobProgress >= 100)
        {
            ResetJobState();
            jobState = IronMinerJobState.StoreOre;
            return;
        }
        Vector3 workPosition = targetDeposit.transform.position;
        float distance = character.DistanceFromPosition(workPosition);
        // Beyond 2 units the worker keeps walking with progress paused and the mining animation
        // off.
        if (distance > 2)
        {
            character.charAI.MoveToPosition(workPosition);
            animMineIron = false;
        }
        else
        {
            character.charAI.StopNavAgent();
            character.charMove.TurnTowardsPosition(workPosition, character.stats.turnSpeed, true);
            jobProgress += mineSpeed * TimeManager.deltaTime;
            animMineIron = true;
        }
    }

    void StoreOreLogic()
    {
        if (mine == null)
        {
            ResetJobState();
            return;
        }
        MoveToBuildingsResult result = villager.MoveToBuilding(mine.buildingScript);
        if (!result.hasPath)
        {
            ResetJobState();
            return;
        }
        if (result.reached)
        {
            // Marks the ore as ready at the mine and zeroes the mine's own jobProgress;
            // DecideAction starts no new mining while craftingReady stays set.
            mine.status.craftingReady = true;
            mine.stats.jobProgress = 0;
            ResetJobState();
            return;
        }
    }

    void DeliverLogic()
    {
        // Without a deposit building or a path, deliveryReady is set again so a later decision
        // retries the delivery.
        if (deliveryBuilding == null)
        {
            if (mine != null) mine.status.deliveryReady = true;
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath)
        {
            if (mine != null) mine.status.deliveryReady = true;
            ResetJobState();
            return;
        }
        if (result.reached)
        {
            DeliverResources(deliveryBuilding);
            ResetJobState();
        }
    }

    public override void DecideAction()
    {
        if (mine == null || mine.status.isDisabled)
        {
            ResetJobState();
            return;
        }

        // Delivery comes first; the flag is cleared only when a deposit building is found,
        // otherwise the worker stays Idle with it still set.
        if (mine.status.deliveryReady)
        {
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
            if (deliveryBuilding != null)
            {
                jobState = IronMinerJobState.Deliver;
                mine.status.deliveryReady = false;
                return;
            }
            else
            {
                jobState = IronMinerJobState.Idle;
                return;
            }
        }

        // Ore already waiting at the mine blocks further mining until craftingReady is cleared.
        if (mine.status.craftingReady)
        {
            ResetJobState();
            return;
        }

        targetDeposit = GetTargetDeposit();
        if (targetDeposit)
        {
            jobState = IronMinerJobState.Harvest;
            // This branch skips ResetJobState, so progress is zeroed here and the decision timer
            // is left as it is.
            jobProgress = 0;
        }
        else
        {
            ResetJobState();
        }
    }

    ResourceDeposit GetTargetDeposit()
    {
        List<ResourceDeposit> depositsInRange = new List<ResourceDeposit>();

        // Only iron deposits on the mine's surrounding tiles count; a deposit on several tiles is
        // listed once, and one is picked at random.
        if (mine == null || mine.surroundingTiles.Count <= 0)
        {
            return null;
        }

        foreach (WorldMapTile tile in mine.surroundingTiles)
        {
            if (tile.resourceDeposit != null && tile.resourceDeposit.depositType == ResourceDepositType.Iron)
            {
                ResourceDeposit deposit = tile.resourceDeposit;
                if (!depositsInRange.Contains(deposit))
                {
                    depositsInRange.Add(deposit);
                }
            }
        }

        if (depositsInRange.Count > 0)
        {
            return depositsInRange[Random.Range(0, depositsInRange.Count)];
        }

        return null;
    }

    public void ResetJobState()
    {
        // Returns to Idle with zero progress, a restarted decision timer and the mining animation
        // off; targetDeposit and deliveryBuilding keep their values.
        jobState = IronMinerJobState.Idle;
        jobProgress = 0;
        decideActionTimer = decideActionDelay;

        animMineIron = false;

        RefreshNavAgent();
    }

    void ModelLogic()
    {
        // Attacking or dead leaves the models as they are; otherwise the pickaxe shows while
        // harvesting, the ore while carrying it to the mine, and the delivery load while
        // delivering.
        if (character.status.isAttacking || !character.status.isAlive)
        {
            return;
        }

        if (pickaxeModel)
        {
            if (jobState == IronMinerJobState.Harvest)
            {
                pickaxeModel.SetActive(true);
            }
            else
            {
                pickaxeModel.SetActive(false);
            }
        }

        if (ironOreModel)
        {
            if (jobState == IronMinerJobState.StoreOre)
            {
                ironOreModel.SetActive(true);
            }
            else
            {
                ironOreModel.SetActive(false);
            }
        }

        if (deliveryModel)
        {
            if (jobState == IronMinerJobState.Deliver)
            {
                deliveryModel.SetActive(true);
            }
            else
            {
                deliveryModel.SetActive(false);
            }
        }
    }

    void AnimatorLogic()
    {
        if (!character.status.isAlive)
        {
            animMineIron = false;
        }

        character.animator.SetBool("MineIron", animMineIron);

        // Layer 1 is weighted only while carrying ore to the mine or delivering.
        if (jobState == IronMinerJobState.Deliver || jobState == IronMinerJobState.StoreOre)
        {
            character.animator.SetLayerWeight(1, 1);
        }
        else
        {
            character.animator.SetLayerWeight(1, 0);
        }
    }

    public void PlayIronHitSound()
    {
        if (workSoundPos == null)
        {
            return;
        }

        float distance = Vector3.Distance(workSoundPos.position, CameraControl.instance.myTransform.position);
        // Plays only within 60 units of the camera, twice the hops farmer's range.
        if (distance > 60)
        {
            return;
        }

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("IronMinerHitIron", workSoundPos.position);
    }

    void DisableLogic()
    {
        // A disabled mine aborts any non-idle job on the next frame.
        if (mine != null && mine.status.isDisabled && jobState != IronMinerJobState.Idle)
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

        jobData.jobState = (int)jobState;

        // Only Harvest saves a target, the deposit's tile.
        if (jobState == IronMinerJobState.Harvest && targetDeposit != null)
        {
            jobData.targetWorkTile = TileCoord.GetCoord(targetDeposit.tile);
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
        if (System.Enum.GetValues(typeof(IronMinerJobState)).Length >= data.jobState)
        {
            jobState = (IronMinerJobState)data.jobState;
        }

        // The deposit is restored only if the saved tile still holds an iron deposit; otherwise
        // targetDeposit keeps its earlier value, and if that is null the Harvest state resets on
        // its first run.
        if (jobState == IronMinerJobState.Harvest)
        {
            if (data.targetWorkTile != null)
            {
                WorldMapTile tile = data.targetWorkTile.GetTile();
                if (tile.resourceDeposit != null && tile.resourceDeposit.depositType == ResourceDepositType.Iron)
                {
                    targetDeposit = tile.resourceDeposit;

                }
            }
        }
    }
}
