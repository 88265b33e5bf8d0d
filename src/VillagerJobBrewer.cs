/*
 * Runs a brewer villager as a per-frame state machine. From Idle it either delivers a finished
 * batch or fetches hops, then carries the hops to the brewery and brews there. A finished brew
 * sets the brewery's deliveryReady flag, and a later decision turns that flag into a delivery
 * trip. Each Update refreshes the carried models and animator flags from jobState and resets the
 * job when the brewery is disabled. It advances the current state only while the character is
 * alive and out of combat. The town-wide hops count is spent one unit per batch, and GetData and
 * ApplyData persist the state as an integer.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class VillagerJobBrewer : VillagerJob
{

    public BuildingBrewery brewery;
    public BrewerJobState jobState;
    /// <summary>
    /// Progress added per unit of TimeManager.deltaTime while at the brew spot. A batch ends once
    /// jobProgress passes 100, so 100 / 3 gives about 33.4 units of brewing time.
    /// </summary>
    const float brewSpeed = 3;

    /// <summary>
    /// Fed to the animator's "Brew" bool; true only while standing within 0.85 of the brew
    /// position.
    /// </summary>
    bool animBrew;

    public GameObject paddleModel;
    public GameObject hopsLoadModel;
    public GameObject aleLoadModel;

    public Transform workSoundPos;

    /// <summary>
    /// Models, animator and the disable check run even in combat, so visuals still follow jobState
    /// while the job itself is paused.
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
        if (jobState == BrewerJobState.Idle)
        {
            IdleLogic();
        }
        else if (jobState == BrewerJobState.Deliver)
        {
            DeliverLogic();
        }
        else if (jobState == BrewerJobState.GetHops)
        {
            GetHopsLogic();
        }
        else if (jobState == BrewerJobState.PutHops)
        {
            PutHopsLogic();
        }
        else if (jobState == BrewerJobState.Brew)
        {
            BrewLogic();
        }
    }
    void IdleLogic()
    {
        if (MoveToIdlePosition())
        {
            DecideActionLogic();
        }
    }
    /// <summary>
    /// Any failure before arrival sets deliveryReady back on the brewery, because DecideAction
    /// cleared it when it chose this trip. The batch is then offered again at the next decision.
    /// </summary>
    void DeliverLogic()
    {
        if (deliveryBuilding == null)
        {
            if (brewery != null) brewery.status.deliveryReady = true;
            ResetJobState();
            return;
        }
        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath)
        {
            if (brewery != null) brewery.status.deliveryReady = true;
            ResetJobState();
            return;
        }
        if (result.reached)
        {
            DeliverResources(deliveryBuilding);
            ResetJobState();
            // After delivering, a brewer takes one hop from town stock at once if any is left and
            // the delivery building accepts resources, then heads back to the brewery and skips
            // the GetHops trip. ResetJobState ran first, so this state is not overwritten.
            if (TownManager.instance.resources.hops > 0 && deliveryBuilding.acceptsResources)
            {
                TownManager.instance.resources.hops -= 1;
                jobState = BrewerJobState.PutHops;
            }
        }
    }
    /// <summary>
    /// Hops are only taken when the pick-up building is reached. The stock is checked again there
    /// because it may have dropped to zero since DecideAction; in that case the trip simply ends in
    /// Idle.
    /// </summary>
    void GetHopsLogic()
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
            if (TownManager.instance.resources.hops > 0)
            {
                TownManager.instance.resources.hops -= 1;
                ResetJobState();
                jobState = BrewerJobState.PutHops;
            }
            else
            {
                ResetJobState();
                return;
            }
        }
    }
    /// <summary>
    /// Completes once within 2 units of brewPosition and hands over to Brew, which then closes in
    /// to 0.85 before any progress counts.
    /// </summary>
    void PutHopsLogic()
    {
        if (brewery == null || brewery.brewPosition == null)
        {
            ResetJobState();
            return;
        }
        float distance = character.DistanceFromPosition(brewery.brewPosition.position);
        if (distance > 2)
        {
            if (!character.charAI.MoveToPosition(brewery.brewPosition.position))
            {
                ResetJobState();
                return;
            }
        }
        else
        {
            character.charAI.StopNavAgent();
            ResetJobState();
            jobState = BrewerJobState.Brew;
        }
    }
    void BrewLogic()
    {
        if (brewery == null || brewery.brewPosition == null)
        {
            ResetJobState();
            return;
        }
        float distance = character.DistanceFromPosition(brewery.brewPosition.position);
        if (distance > .85f)
        {
            character.charAI.MoveToPosition(brewery.brewPosition.position);
            animBrew = false;
        }
        else
        {
            character.charMove.TurnTowardsPosition(brewery.brewPosition.position, character.stats.turnSpeed, true);
            animBrew = true;
            // For example, at a deltaTime of 0.1 each in-range frame adds 0.3.
            jobProgress += brewSpeed * TimeManager.deltaTime;
        }
        // Finishing only raises deliveryReady; the actual delivery trip is chosen by the next
        // DecideAction.
        if (jobProgress > 100f)
        {
            brewery.status.deliveryReady = true;
            ResetJobState();
        }
    }
    /// <summary>
    /// Delivery takes priority over brewing. deliveryReady is cleared as soon as a deposit building
    /// is found, so only one trip starts per batch. With no deposit building the flag stays set and
    /// the brewer idles until one exists.
    /// </summary>
    public override void DecideAction()
    {
        if (brewery == null || brewery.status.isDisabled)
        {
            ResetJobState();
            return;
        }
        if (brewery.status.deliveryReady)
        {
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
            if (deliveryBuilding != null)
            {
                jobState = BrewerJobState.Deliver;
                brewery.status.deliveryReady = false;
            }
            else
            {
                jobState = BrewerJobState.Idle;
            }
        }
        else
        {
            pickUpBuilding = GetPickUpBuilding();
            if (pickUpBuilding)
            {
                ResetJobState();
                jobState = BrewerJobState.GetHops;
            }
            else
            {
                ResetJobState();
            }
        }
    }
    /// <summary>
    /// Returns the closest deposit building only when town hops are above zero, so the same
    /// building serves as both hops source and ale destination.
    /// </summary>
    Building GetPickUpBuilding()
    {
        if (TownManager.instance.resources.hops <= 0)
        {
            return null;
        }
        return Building.GetClosestDepositBuilding(character.myTransform.position);
    }
    /// <summary>
    /// Every abort and every finished step passes through here. Callers that chain into a next
    /// state assign jobState after this call, because it forces Idle.
    /// </summary>
    public void ResetJobState()
    {
        jobProgress = 0;
        decideActionTimer = decideActionDelay;
        jobState = BrewerJobState.Idle;
        animBrew = false;
        RefreshNavAgent();
    }

    /// <summary>
    /// The paddle needs both isAttacking and Brew; the hops load shows during PutHops and the ale
    /// load during Deliver. Nothing changes while dead, so models keep their last state.
    /// </summary>
    void ModelLogic()
    {
        if (!character.status.isAlive)
        {
            return;
        }
        if (paddleModel)
        {
            if (character.status.isAttacking && jobState == BrewerJobState.Brew)
            {
                paddleModel.SetActive(true);
            }
            else
            {
                paddleModel.SetActive(false);
            }
        }
        if (hopsLoadModel)
        {
            if (jobState == BrewerJobState.PutHops)
            {
                hopsLoadModel.SetActive(true);
            }
            else
            {
                hopsLoadModel.SetActive(false);
            }
        }
        if (aleLoadModel)
        {
            if (jobState == BrewerJobState.Deliver)
            {
                aleLoadModel.SetActive(true);
            }
            else
            {
                aleLoadModel.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Layer 1 is at full weight only while carrying hops (PutHops) and layer 2 only while carrying
    /// ale (Deliver). A dead character always gets "Brew" set to false.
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
            animBrew = false;
        }
        animator.SetBool("Brew", animBrew);
        if (jobState == BrewerJobState.PutHops)
        {
            animator.SetLayerWeight(1, 1);
        }
        else
        {
            animator.SetLayerWeight(1, 0);
        }
        if (jobState == BrewerJobState.Deliver)
        {
            animator.SetLayerWeight(2, 1);
        }
        else
        {
            animator.SetLayerWeight(2, 0);
        }
    }
    /// <summary>
    /// Skips playback when the work sound position is more than 60 units from the camera.
    /// </summary>
    public void PlayStirSound()
    {
        if (workSoundPos == null)
        {
            return;
        }
        if (Vector3.Distance(workSoundPos.position, CameraControl.instance.myTransform.position) > 60)
        {
            return;
        }
        MasterAudio.PlaySound3DAtVector3AndForget("BrewerStir", workSoundPos.position);
    }
    /// <summary>
    /// Runs before JobLogic each frame, so a disabled brewery cancels any non-Idle state, dropping
    /// brew progress, before that state can advance.
    /// </summary>
    void DisableLogic()
    {
        if (brewery != null)
        {
            if (brewery.status.isDisabled && jobState != BrewerJobState.Idle)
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
        return data;
    }
    /// <summary>
    /// Base data is applied before jobState. The stored integer is cast only when it is not greater
    /// than the number of BrewerJobState values.
    /// </summary>
    public override void ApplyData(VillagerJobData data)
    {
        if (data == null)
        {
            return;
        }
        base.ApplyData(data);
        if (System.Enum.GetValues(typeof(BrewerJobState)).Length >= data.jobState)
        {
            jobState = (BrewerJobState)data.jobState;
        }
    }
}
