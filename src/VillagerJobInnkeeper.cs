/*
 * Keeps a tavern's aleStock topped up. While Idle and aleStock is below 100, the worker walks to
 * the closest deposit building, takes one unit of the town's ale, then carries it to the tavern's
 * storeAlePosition and adds 100 to aleStock. Each step falls back to Idle through ResetJobState
 * when the tavern, a building, a path or the ale is missing.
 */
using UnityEngine;

public class VillagerJobInnkeeper : VillagerJob
{
    public BuildingTavern tavern;

    public InnkeeperJobState jobState;

    public override void Update()
    {
        base.Update();

        NullHomeCheck();
        AnimatorLogic();

        if (!character.status.isInCombat && character.status.isAlive)
        {
            JobLogic();
        }
    }

    void JobLogic()
    {
        if (jobState == InnkeeperJobState.Idle)
        {
            IdleLogic();
        }
        else if (jobState == InnkeeperJobState.GetAle)
        {
            GetAleLogic();
        }
        else if (jobState == InnkeeperJobState.StoreAle)
        {
            StoreAleLogic();
        }
    }

    void IdleLogic()
    {
        if (MoveToIdlePosition())
        {
            DecideActionLogic();
        }
    }

    void GetAleLogic()
    {
        if (pickUpBuilding == null)
        {
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(pickUpBuilding);
        if (!result.hasPath)
        {
            ResetJobState();
            return;
        }
        if (result.reached)
        {
            // Town ale is checked again on arrival because it may have run out since
            // GetPickUpBuilding saw it; one unit is removed before switching to StoreAle.
            if (TownManager.instance.resources.ale > 0)
            {
                TownManager.instance.resources.ale--;
                // ResetJobState sets Idle, so StoreAle is assigned after it.
                ResetJobState();
                jobState = InnkeeperJobState.StoreAle;
                return;
            }
            else
            {
                ResetJobState();
                return;
            }
        }
    }

    void StoreAleLogic()
    {
        if (tavern == null || tavern.storeAlePosition == null)
        {
            ResetJobState();
            return;
        }

        float distance = character.DistanceFromPosition(tavern.storeAlePosition.position);
        // Within 0.2 units counts as arrived; one town unit becomes 100 aleStock, so a stock of 40
        // rises to 140.
        if (distance > 0.2f)
        {
            character.charAI.MoveToPosition(tavern.storeAlePosition.position);
        }
        else
        {
            character.charAI.StopNavAgent();
            tavern.aleStock += 100;
            ResetJobState();
        }
    }

    public override void DecideAction()
    {
        if (tavern == null)
        {
            ResetJobState();
            return;
        }

        // At 100 or more nothing changes and the worker stays Idle.
        if (tavern.aleStock < 100f)
        {
            pickUpBuilding = GetPickUpBuilding();
            if (pickUpBuilding != null)
            {
                // Reset comes first because it would overwrite the new state.
                ResetJobState();
                jobState = InnkeeperJobState.GetAle;
            }
            else
            {
                ResetJobState();
                return;
            }
        }
    }

    Building GetPickUpBuilding()
    {
        // No town ale means no pickup trip.
        if (TownManager.instance.resources.ale <= 0)
        {
            return null;
        }

        Building pickupBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
        return pickupBuilding;
    }

    /// <summary>
    /// Returns to Idle with zero progress and a restarted decision timer; pickUpBuilding keeps its
    /// value.
    /// </summary>
    public void ResetJobState()
    {
        jobProgress = 0;
        decideActionTimer = decideActionDelay;
        jobState = InnkeeperJobState.Idle;

        RefreshNavAgent();
    }

    void AnimatorLogic()
    {
    }
}
