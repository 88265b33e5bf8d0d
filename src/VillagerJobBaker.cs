/*
 * Runs a baker as a state machine driven by the bakery's jobStage. At stage 0 it fetches one town
 * flour from the closest deposit building (GetFlour) and carries it to the bakery (PutFlour),
 * which sets stage 1. It then prepares bread at the prepare position (PrepareBread) until the
 * bakery's progress reaches 100, which sets stage 2. When the bakery flags deliveryReady, the
 * baker takes the goods to a deposit building, and if flour is available there it takes one and
 * goes straight to PutFlour. Failures fall back to Idle via ResetJobState, where DecideAction
 * chooses again.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Handles the VillagerJob for Baker
/// </summary>
public class VillagerJobBaker : VillagerJob {

    [Header("Setup")]
    public BuildingBakery bakery;

    [Header("Status")]
    public BakerJobState jobState;

    /// <summary>
    /// This is bakery progress per second, so 100 is reached after 10 seconds at the prepare
    /// position.
    /// </summary>
    const float prepareBreadSpeed = 10;

    bool animPrepareBread;

    [Header("Models")]
    public GameObject breadLoadModel;
    public GameObject flourLoadModel;


    /// <summary>
    /// Model, animator and disable checks run even in combat or after death. Only the job itself
    /// pauses.
    /// </summary>
    public override void Update() {
        base.Update();
        NullHomeCheck();
        AnimatorLogic();
        ModelLogic();
        DisableLogic();

        //dont perform jobs while in combat or not alive
        if (character.status.isInCombat || !character.status.isAlive) {
            return;
        }

        JobLogic();
    }

    void JobLogic() {
        if(jobState == BakerJobState.Idle) {
            IdleLogic();
            return;
        }

        if (jobState == BakerJobState.Deliver) {
            DeliverLogic();
            return;
        }

        if(jobState == BakerJobState.GetFlour) {
            GetFlourLogic();
            return;
        }

        if (jobState == BakerJobState.PutFlour) {
            PutFlourLogic();
            return;
        }

        if (jobState == BakerJobState.PrepareBread) {
            PrepareBreadLogic();
            return;
        }
    }

    void IdleLogic() {
        if (MoveToIdlePosition()) {
            DecideActionLogic();
        }
    }

    /// <summary>
    /// A missing target or path puts deliveryReady back on the bakery, so the load is retried later
    /// instead of being lost.
    /// </summary>
    void DeliverLogic() {
        if(deliveryBuilding == null) {
            if (bakery != null) {
                bakery.status.deliveryReady = true;
            }
            ResetJobState();
            return;
        }
  
        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath) {
            if (bakery != null) {
                bakery.status.deliveryReady = true;
            }
            ResetJobState();
            return;
        }

        if (result.reached) {
            DeliverResources(deliveryBuilding);

            // Taking one flour at the deposit building chains straight into PutFlour and skips the
            // GetFlour trip. ResetJobState goes first because it forces Idle.
            if (TownManager.instance.resources.flour > 0 && deliveryBuilding.acceptsResources) { 
                TownManager.instance.resources.flour -= 1;
                ResetJobState();
                jobState = BakerJobState.PutFlour;
            }
            else {
                ResetJobState();
            }
        }
    }

    void GetFlourLogic() {
        if (pickUpBuilding == null) {
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(pickUpBuilding);
        if (!result.hasPath) {
            ResetJobState();
            return;
        }

        if (result.reached) {
            // The town's flour is checked again on arrival, since the amount seen by
            // GetPickUpBuilding may have changed during the walk. With none left the baker returns
            // to Idle empty-handed.
            if (TownManager.instance.resources.flour > 0) {
                TownManager.instance.resources.flour -= 1;
                ResetJobState();
                jobState = BakerJobState.PutFlour;
            } else {
                ResetJobState();
                return;
            }
        }
    }

    void PutFlourLogic() {
        if(bakery == null) {
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(bakery.buildingScript);
        if (!result.hasPath) {
            ResetJobState();
            return;
        }

        if(result.reached) {
            // Progress is zeroed so preparation starts fresh. Stage 1 lets DecideAction resume
            // PrepareBread after any interruption.
            bakery.stats.jobProgress = 0;
            bakery.stats.jobStage = 1;
            ResetJobState();
            jobState = BakerJobState.PrepareBread;
        }
    }

    void PrepareBreadLogic() {
        if(bakery == null || bakery.prepareBreadPosition == null) {
            ResetJobState();
            return;
        }

        float dist = character.DistanceFromPosition(bakery.prepareBreadPosition.position, true);

        // Progress lives on the bakery, not in jobProgress, so ResetJobState keeps it and an
        // interrupted preparation resumes where it stopped. This check runs before the distance
        // check, so a finished preparation ends wherever the baker stands.
        if(bakery.stats.jobProgress >= 100) {
            ResetJobState();
            bakery.stats.jobStage = 2;
            bakery.stats.jobProgress = 0;
            return;
        }

        // The baker must stand within 0.1 units before preparing. Walking clears the animation
        // flag.
        if(dist > 0.1f) {
            character.charAI.MoveToPosition(bakery.prepareBreadPosition.position, false);
            animPrepareBread = false;
            return;
        }

        character.charMove.TurnTowardsRotation(bakery.prepareBreadPosition.rotation, character.stats.turnSpeed, true);
        bakery.stats.jobProgress += prepareBreadSpeed * TimeManager.deltaTime;
        animPrepareBread = true;
    }

    /// <summary>
    /// Checks run in this order: pending delivery, then stage 2 (nothing to do, so Idle), then
    /// stage 1 (prepare), otherwise fetch flour if there is any. Without a deposit building
    /// deliveryReady stays set and the baker idles.
    /// </summary>
    public override void DecideAction() {
        if (bakery == null || bakery.status.isDisabled) {
            ResetJobState();
            return;
        }

        if (bakery.status.deliveryReady) { //is there stuff to deliver?
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);

            if (deliveryBuilding != null) { //Deliver to a Deposit type building
                jobState = BakerJobState.Deliver;
                bakery.status.deliveryReady = false;
                return;
            }

            //there are no deliveryBuildings, so chill
            jobState = BakerJobState.Idle;
            return;
        }

        if(bakery.stats.jobStage == 2) { //have the bread been baked?
            ResetJobState();
            return;
        }

        if(bakery.stats.jobStage == 1) { //have the flour been added?
            ResetJobState();
            jobState = BakerJobState.PrepareBread;
            return;
        }

        //has flour been collected?
        pickUpBuilding = GetPickUpBuilding();

        if (pickUpBuilding) { //Get some flour
            ResetJobState();
            jobState = BakerJobState.GetFlour;
            return;
        }

        ResetJobState();
    }

    /// <summary>
    /// Returns null while the town has no flour, so no trip starts. Otherwise it returns the
    /// deposit building closest to the baker.
    /// </summary>
    Building GetPickUpBuilding() {
        if (TownManager.instance.resources.flour <= 0) {
            return null;
        }

        return Building.GetClosestDepositBuilding(character.myTransform.position);
    }

    /// <summary>
    /// Forces Idle and delays the next decision, so callers set the next state afterwards. The
    /// bakery's progress and stage are left alone.
    /// </summary>
    public void ResetJobState() {
        jobState = BakerJobState.Idle;
        jobProgress = 0;
        decideActionTimer = decideActionDelay;

        animPrepareBread = false;

        RefreshNavAgent();
    }

    /// <summary>
    /// Bread is shown while delivering and flour while carrying it to the bakery. Nothing changes
    /// while attacking or dead.
    /// </summary>
    void ModelLogic() {
        if (character.status.isAttacking || !character.status.isAlive) {
            return;
        }

        if (breadLoadModel) {
            if (jobState == BakerJobState.Deliver) {
                breadLoadModel.SetActive(true);
            }
            else {
                breadLoadModel.SetActive(false);
            }
        }

        if (flourLoadModel) {
            if (jobState == BakerJobState.PutFlour) {
                flourLoadModel.SetActive(true);
            }
            else {
                flourLoadModel.SetActive(false);
            }
        }
    }

    void AnimatorLogic() {
        Animator anim = character.animator;
        if (anim == null) {
            return;
        }

        if (!character.status.isAlive) {
            animPrepareBread = false;
        }

        character.animator.SetBool("PrepareBread", animPrepareBread);

        // Layer 1 is used for carrying flour and layer 2 for carrying bread. Each is either fully
        // on or fully off.
        if (jobState == BakerJobState.PutFlour) {
            anim.SetLayerWeight(1, 1);
        }
        else {
            anim.SetLayerWeight(1, 0);
        }

        if (jobState == BakerJobState.Deliver) {
            anim.SetLayerWeight(2, 1);
        }
        else {
            anim.SetLayerWeight(2, 0);
        }
    }

    /// <summary>
    /// Skipped when the character is more than 30 units from the camera.
    /// </summary>
    void PlayKneadSound() {
        if (character.distanceFromCamera > 30) {
            return;
        }

        MasterAudio.PlaySound3DAtVector3AndForget("BakerKnead", character.myTransform.position);
    }

    /// <summary>
    /// A disabled bakery cancels any active state every frame. The bakery's stage and progress
    /// survive.
    /// </summary>
    void DisableLogic() {
        if (bakery != null && bakery.status.isDisabled) {
            if(jobState != BakerJobState.Idle) {
                ResetJobState();
            }
        }
    }


    public override VillagerJobData GetData() {
        VillagerJobData data = base.GetData();
        if(data is null) {
            return null;
        }

        data.jobState = (int)jobState;
        return data;
    }


    /// <summary>
    /// Applies the saved int only when it is below the number of BakerJobState values. Otherwise
    /// the current state stays.
    /// </summary>
    public override void ApplyData(VillagerJobData data) {
        if (data is null) {
            return;
        }

        base.ApplyData(data);

        if (System.Enum.GetValues(typeof(BakerJobState)).Length > data.jobState) {
            jobState = (BakerJobState)data.jobState;
        }
    }
}
