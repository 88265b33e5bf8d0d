/*
 * Drives a pig farmer villager that turns town grain into pigs and pigs into delivered output at
 * its assigned farm. Each frame, Update refreshes the models, the animator and the disabled check,
 * then runs the current state only while the farmer is alive and out of combat. DecideAction
 * chooses in priority order: deliver finished output, resume processing, fetch a pig while
 * processPigMode is on, fetch grain, or else fetch any pig. GetGrain leads to Feed, which adds a
 * pig, while GetPig leads to PutPig and then Process, which ends by flagging output for delivery.
 * The farm's pigAmount and its craftingReady and deliveryReady flags carry progress between trips.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class VillagerJobPigFarmer : VillagerJob {

    public BuildingPigFarm farm;
    public PigFarmerJobState jobState;
    /// <summary>
    /// Progress gained per unit of TimeManager.deltaTime while processing; at 5, reaching 100 takes
    /// 20 units of accumulated time.
    /// </summary>
    private const float processSpeed = 5;
    /// <summary>
    /// Latches on when the pen is full and off when it is empty, so the farmer drains every pig
    /// before feeding again; saved in miscBool.
    /// </summary>
    private bool processPigMode;

    public GameObject cleaverModel;
    public GameObject pigLoadModel;
    public GameObject grainLoadModel;
    public GameObject deliverModel;
    public GameObject meatPieceModel;

    public Transform bloodPos;
    /// <summary>
    /// Set only while standing at the process position in ProcessLogic; it drives the ProcessPig
    /// animator bool.
    /// </summary>
    private bool animProcessPig;

    public Transform workSoundPos;

    // ------ MONO ------

    public override void Update() {
        base.Update();
        NullHomeCheck();
        ModelLogic();
        AnimatorLogic();
        DisableLogic();

        // Visual and disable updates above run even in combat or death; only the job logic pauses.
        if (!character.status.isInCombat && character.status.isAlive) {
            JobLogic();
        }
    }

    private void JobLogic() {
        if (jobState == PigFarmerJobState.Idle) {
            IdleLogic();
        }
        else if (jobState == PigFarmerJobState.Deliver) {
            DeliverLogic();
        }
        else if (jobState == PigFarmerJobState.GetGrain) {
            GetGrainLogic();
        }
        else if (jobState == PigFarmerJobState.Feed) {
            FeedLogic();
        }
        else if (jobState == PigFarmerJobState.GetPig) {
            GetPigLogic();
        }
        else if (jobState == PigFarmerJobState.PutPig) {
            PutPigLogic();
        }
        else if (jobState == PigFarmerJobState.Process) {
            ProcessLogic();
        }
    }

    private void IdleLogic() {

        if (farm == null) {
            return;
        }

        // MOVE TO POS
        Transform pos = farm.idlePosition;
        // With output awaiting delivery the farmer waits at the process position instead; with
        // neither position set it uses its own transform, whose distance is zero, so it decides at
        // once.
        if (farm.status.deliveryReady && farm.processPosition) {
            pos = farm.processPosition;
        }
        if (pos == null) {
            pos = this.transform;
        }
        // Within 0.5 units it turns to the position's facing and lets the base decision logic run.
        float distance = character.DistanceFromPosition(pos.position);
        if (distance > 0.5f) {
            character.charAI.MoveToPosition(pos.position);
        }
        else {
            if (pos != null) {
                character.charMove.TurnTowardsRotation(pos.rotation, character.stats.turnSpeed, false);
            }
            DecideActionLogic();
        }
    }

    // ---- DELIVER ------

    private void DeliverLogic() {

        // A missing or unreachable target puts the output back up for delivery through
        // deliveryReady.
        if (deliveryBuilding == null) {
            if (farm != null) farm.status.deliveryReady = true;
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath) {
            if (farm != null) farm.status.deliveryReady = true;
            ResetJobState();
            return;
        }

        if (result.reached) {
            DeliverResources(deliveryBuilding);
            ResetJobState();
        }
    }

    // ------ PROCESSS PIG -------

    private void ProcessLogic() {

        if (farm == null || farm.processPosition == null) {
            ResetJobState();
            return;
        }

        // FINISH
        if (this.jobProgress >= 100) {
            // Finishing clears craftingReady and raises deliveryReady, so the next DecideAction
            // sends this output to a deposit building.
            ResetJobState();
            farm.status.craftingReady = false;
            farm.status.deliveryReady = true;
            return;
        }

        // The process spot uses a tighter 0.1 threshold than the 0.5 used elsewhere; walking
        // toward it turns the processing animation off.
        float distance = character.DistanceFromPosition(farm.processPosition.position, true);
        // MOVE TOWARDS DELIVERY POSITION
        if (distance > 0.1f) {
            animProcessPig = false;
            character.charAI.MoveToPosition(farm.processPosition.position, false);
        }
        // PROCESS PIG
        else {
            character.charMove.TurnTowardsRotation(farm.processPosition.rotation, character.stats.turnSpeed, true);
            // Example: with processSpeed 5, jobProgress reaches 100 after 20 units of accumulated
            // deltaTime; a ResetJobState midway zeroes it, but craftingReady stays set, so
            // DecideAction restarts Process from the beginning.
            this.jobProgress += (processSpeed * TimeManager.deltaTime);
            animProcessPig = true;
        }
    }

    // ----- GET GRAIN LOGIC -------

    private void GetGrainLogic() {

        if (pickUpBuilding == null) {
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(pickUpBuilding);
        if (!result.hasPath) {
            ResetJobState();
            return;
        }

        // Grain is rechecked on arrival; one unit is consumed and carried to the pen in Feed.
        if (result.reached) {
            if (TownManager.instance.resources.grain > 0) {
                TownManager.instance.resources.grain -= 1;
                ResetJobState();
                jobState = PigFarmerJobState.Feed;
            }

            else {
                ResetJobState();
                return;
            }
        }
    }

    // ------- FEED -------

    private void FeedLogic() {

        if (farm == null || farm.pigPosition == null) {
            ResetJobState();
            return;
        }

        float distance = character.DistanceFromPosition(farm.pigPosition.position);
        // MOVE TOWARDS PIG POSITION
        if (distance > 0.5f) {
            character.charAI.MoveToPosition(farm.pigPosition.position, false);
        }
        // FEED IN PIG POSITION
        else {
            // Arriving at the pig position turns the carried grain into one pig and returns the
            // farmer to Idle.
            ResetJobState();
            farm.pigAmount += 1;
            return;
        }
    }

    // ------- GET PIG -------

    private void GetPigLogic() {

        if (farm == null || farm.pigPosition == null) {
            ResetJobState();
            return;
        }

        float distance = character.DistanceFromPosition(farm.pigPosition.position);
        // MOVE TOWARDS PIG POSITION
        if (distance > 0.5f) {
            character.charAI.MoveToPosition(farm.pigPosition.position, false);
        }
        else {
            // ResetJobState comes first because it forces Idle; if the pen emptied in the meantime
            // the farmer simply stays Idle.
            ResetJobState();
            if (farm.pigAmount > 0) {
                farm.pigAmount -= 1;
                jobState = PigFarmerJobState.PutPig;
            }
        }
    }

    // ------- PUT PIG -------

    private void PutPigLogic() {
        if (farm == null || farm.processPosition == null) {
            ResetJobState();
            return;
        }

        float distance = character.DistanceFromPosition(farm.processPosition.position);
        // MOVE TOWARDS PROCESS POSITION
        if (distance > 0.5f) {
            character.charAI.MoveToPosition(farm.processPosition.position, false);
        }
        else {
            // Arriving with the pig sets craftingReady on the farm before processing starts, so
            // the work is remembered even if the processing is cut short.
            EnterProcessPigMode();
        }
    }

    // ------ DECIDE ACTION ------

    public override void DecideAction() {

        if (farm == null || farm.status.isDisabled) {
            ResetJobState();
            return;
        }

        // Example with maxPigs 3: feeding raises pigAmount to 1, 2 and 3, which turns the mode on;
        // GetPig trips then lower it to 0, which turns it off and returns the farmer to grain.
        // Between the bounds the flag keeps its last value.
        if (farm.pigAmount >= farm.maxPigs) {
            processPigMode = true;
        }
        else if (farm.pigAmount <= 0) {
            processPigMode = false;
        }

        // DELIVER
        if (farm.status.deliveryReady) {
            // deliveryReady is cleared only once a deposit building exists; otherwise the output
            // waits for one.
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
            if (deliveryBuilding != null) {
                jobState = PigFarmerJobState.Deliver;
                farm.status.deliveryReady = false;
            }
            else {
                jobState = PigFarmerJobState.Idle;
            }
        }
        // PROCESS PIG
        else if (farm.status.craftingReady) {
            // ResetJobState is called before each new state is assigned because it forces Idle.
            ResetJobState();
            jobState = PigFarmerJobState.Process;
        }
        // PROCESS PIG MODE
        else if (processPigMode && farm.pigAmount > 0) {
            ResetJobState();
            jobState = PigFarmerJobState.GetPig;
        }
        // GET GRAIN MODE
        else {
            // Reached when the mode is off or the pen is empty; without grain, an existing pig is
            // processed instead.
            processPigMode = false;
            this.pickUpBuilding = GetPickUpBuilding();
            if (pickUpBuilding != null) {
                ResetJobState();
                jobState = PigFarmerJobState.GetGrain;
            }
            // GET PIG
            else if (farm.pigAmount > 0) {
                ResetJobState();
                jobState = PigFarmerJobState.GetPig;
            }
            else {
                // With nothing to do the state is set to Idle without ResetJobState, so the
                // decision timer is not restarted here.
                jobState = PigFarmerJobState.Idle;
                return;
            }
        }
    }

    /// <summary>
    /// Turns a delivered pig into a crafting job on the farm and switches straight to processing.
    /// </summary>
    private void EnterProcessPigMode() {
        farm.status.craftingReady = true;
        ResetJobState();
        jobState = PigFarmerJobState.Process;
    }

    private Building GetPickUpBuilding() {

        // Any deposit building serves as a grain source while the town total is above zero.
        if (TownManager.instance.resources.grain <= 0) {
            return null;
        }

        Building newBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
        return newBuilding;
    }

    public void ResetJobState() {
        // Returns to Idle with a full decision delay and clears both the progress and the
        // processing animation flag.
        decideActionTimer = decideActionDelay;
        jobProgress = 0;
        animProcessPig = false;
        jobState = PigFarmerJobState.Idle;
        RefreshNavAgent();
    }

    private void ModelLogic() {

        // While attacking or dead the models keep their last state.
        if (character.status.isAttacking || !character.status.isAlive) {
            return;
        }

        // Each carried model belongs to one state: pig for PutPig, grain for Feed, the delivery
        // load for Deliver and the cleaver for Process.
        if (pigLoadModel) {
            if (this.jobState == PigFarmerJobState.PutPig) {
                this.pigLoadModel.SetActive(true);
            }
            else {
                this.pigLoadModel.SetActive(false);
            }
        }

        if (grainLoadModel) {
            if (this.jobState == PigFarmerJobState.Feed) {
                this.grainLoadModel.SetActive(true);
            }
            else {
                this.grainLoadModel.SetActive(false);
            }
        }

        if (deliverModel) {
            if (this.jobState == PigFarmerJobState.Deliver) {
                this.deliverModel.SetActive(true);
            }
            else {
                this.deliverModel.SetActive(false);
            }
        }

        if (cleaverModel) {
            if (this.jobState == PigFarmerJobState.Process) {
                this.cleaverModel.SetActive(true);
            }
            else {
                this.cleaverModel.SetActive(false);
            }
        }

        // Past the early return the villager is not attacking, so the meat piece is hidden on
        // every pass that gets here.
        if (!character.status.isAttacking) {
            ShowMeatPiece(0);
        }
    }

    private void ShowMeatPiece(int show) {
        if (!meatPieceModel) {
            return;
        }
        // Any positive value shows the piece; zero or negative hides it.
        if (show > 0) {
            meatPieceModel.SetActive(true);
        }
        else {
            meatPieceModel.SetActive(false);
        }
    }

    private void BloodSplatterEffect() {
        if (bloodPos == null || character == null) {
            return;
        }
        // Blood appears at bloodPos on half of the calls, and only within 60 units of the camera.
        if (RandomChance.ChanceCheck(50)) {
            if (Vector3.Distance(character.myTransform.position, CameraControl.instance.myTransform.position) < 60) {
                character.effects.BloodHitEffect(this.bloodPos.position);
            }
        }
    }

    // ----- ANIMATOR LOGIC -------

    private void AnimatorLogic() {
        
        Animator anim = character.animator;
        if (!anim) {
            return;
        }

        // When dead, the animation flag is cleared and the layers are left as they were.
        if (!this.character.status.isAlive) {
            animProcessPig = false;
            return;
        }

        // PROCESS PIG
        anim.SetBool("ProcessPig", animProcessPig);
        // FEED PIG
        if (jobState == PigFarmerJobState.Feed) {
            // Layer 1 is weighted in Feed, layer 2 in PutPig and layer 3 in Deliver; each is zero
            // in every other state.
            anim.SetLayerWeight(1, 1);
        }
        else {
            anim.SetLayerWeight(1, 0);
        }
        // CARRY PIG
        if (jobState == PigFarmerJobState.PutPig) {
            anim.SetLayerWeight(2, 1);
        }
        else {
            anim.SetLayerWeight(2, 0);
        }
        // DELIVER
        if (jobState == PigFarmerJobState.Deliver) {
            anim.SetLayerWeight(3, 1);
        }
        else {
            anim.SetLayerWeight(3, 0);
        }
    }

    public void PlayChopSound() {
        if (workSoundPos == null) {
            return;
        }
        // Beyond 60 units from the camera no sound plays; otherwise a fire-and-forget 3D sound
        // plays at workSoundPos.
        if (Vector3.Distance(workSoundPos.position, CameraControl.instance.myTransform.position) > 60) {
            return;
        }
        MasterAudio.PlaySound3DAtVector3AndForget("PigFarmerChop", workSoundPos.position);
    }

    private void DisableLogic() {
        if (this.farm != null) {
            // A disabled farm aborts any active task; Idle is left alone, so the timer is not
            // reset every frame.
            if (farm.status.isDisabled && jobState != PigFarmerJobState.Idle) {
                ResetJobState();
            }
        }
    }

    // ------ SAVE AND LOAD------
    public override VillagerJobData GetData() {
        VillagerJobData data = base.GetData();
        if (data == null) {
            return null;
        }

        data.jobState = (int)this.jobState;
        // processPigMode goes into the shared miscBool field so a drain cycle resumes after
        // loading.
        data.miscBool = this.processPigMode;

        return data;
    }

    public override void ApplyData(VillagerJobData data) {
        if (data == null) {
            return;
        }

        base.ApplyData(data);

        int numOfEnums = System.Enum.GetValues(typeof(PigFarmerJobState)).Length;
        // The int is cast back only when it does not exceed the count of PigFarmerJobState values;
        // otherwise the current state stays.
        if (numOfEnums >= data.jobState) {
            jobState = (PigFarmerJobState)data.jobState;
        }

        this.processPigMode = data.miscBool;
    }
}
