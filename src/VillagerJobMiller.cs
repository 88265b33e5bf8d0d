/*
 * Drives a miller villager through a small state machine that turns town grain into flour at its
 * assigned mill. Each frame, Update refreshes the carried models, the animator layers and the
 * disabled check. It then runs the current state's logic, but only while the villager is alive and
 * out of combat. From Idle, DecideAction picks Deliver when the mill has output ready, otherwise
 * GetGrain when the town holds grain. Deliver and GetGrain can each take one grain and move on to
 * PourGrain, which marks the mill ready to craft. The mill's deliveryReady and craftingReady flags
 * hand work between the mill and each decision, and GetData and ApplyData carry the state as an
 * int.
 */
using UnityEngine;

public class VillagerJobMiller : VillagerJob {

    public BuildingFlourMill mill;
    public MillerJobState jobState;

    public GameObject grainLoadModel;
    public GameObject flourLoadModel;
    
    // ----- MONO ------
    public override void Update() {
        base.Update();
        NullHomeCheck();
        ModelLogic();
        AnimatorLogic();
        DisableLogic();

        // Models, animator layers and the disable check above run even in combat or death; only
        // the state machine pauses.
        if (!character.status.isInCombat && character.status.isAlive) {
            JobLogic();
        }
    }

    private void JobLogic() {
        if (jobState == MillerJobState.Idle) {
            IdleLogic();
        }
        else if (jobState == MillerJobState.Deliver) {
            DeliverLogic();
        }
        else if (jobState == MillerJobState.GetGrain) {
            GetGrainLogic();
        }
        else if (jobState == MillerJobState.PourGrain) {
            PourGrainLogic();
        }
    }

    private void IdleLogic() {
        bool atIdlePos = MoveToIdlePosition();
        if (atIdlePos) {
            DecideActionLogic();
        }
    }

    // -------- DECIDE ACTION -------

    public override void DecideAction() {

        // A missing or disabled mill sends the villager back to Idle, which also restarts the
        // decision timer.
        if (mill == null || mill.status.isDisabled) {
            ResetJobState();
            return;
        }
        // deliveryReady is cleared only once a deposit building is found, so the output stays
        // flagged when there is nowhere to take it; DeliverLogic sets it back if the trip fails.
        if (mill.status.deliveryReady) {
            this.deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
            if (deliveryBuilding != null) {
                jobState = MillerJobState.Deliver;
                mill.status.deliveryReady = false;
            }
            else {
                jobState = MillerJobState.Idle;
            }
        }
        else if (mill.status.craftingReady) {
            // While the mill is crafting there is nothing to carry, so the villager waits in Idle.
            ResetJobState();
            return;
        }
        else {
            // GetPickUpBuilding returns null when town grain is zero, so GetGrain is chosen only
            // when at least one grain exists at decision time.
            this.pickUpBuilding = GetPickUpBuilding();
            if (pickUpBuilding) {
                // ResetJobState forces Idle, so it has to run before the new state is assigned,
                // not after.
                ResetJobState();
                jobState = MillerJobState.GetGrain;
            }
            else {
                ResetJobState();
                return;
            }
        }
    }

    // ---------- DELIVER LOGIC ---------

    private void DeliverLogic() {

        // Restoring deliveryReady hands the unfinished delivery back to the mill so a later
        // DecideAction picks it up again.
        if (deliveryBuilding == null || mill == null) {
            if (mill != null) mill.status.deliveryReady = true;
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath) {
            if (mill != null) mill.status.deliveryReady = true;
            ResetJobState();
            return;
        }

        if (result.reached) {
            // On arrival the output is handed over; since the villager now stands at a deposit
            // building, it takes one grain at once and heads to the mill, skipping a separate
            // GetGrain trip, or stays Idle when there is no grain.
            DeliverResources(deliveryBuilding);
            ResetJobState();
            if (TownManager.instance.resources.grain > 0) {
                TownManager.instance.resources.grain -= 1;
                jobState = MillerJobState.PourGrain;
            }
        }
    }

    // -------- GET GRAIN LOGIC -------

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

        if (result.reached) {
            // Grain is checked again on arrival because it may have been spent during the walk;
            // the one unit taken here is what the villager carries to the mill.
            if (TownManager.instance.resources.grain > 0) {
                TownManager.instance.resources.grain -= 1;
                ResetJobState();
                jobState = MillerJobState.PourGrain;
            }

            else {
                ResetJobState();
                return;
            }
        }
    }

    // ---------- POUR GRAIN LOGIC -------------

    private void PourGrainLogic() {

        if (mill == null) {
            ResetJobState();
            return;
        }

        if (mill == null) {
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(mill.buildingScript);
        if (!result.hasPath) {
            ResetJobState();
            return;
        }

        // Reaching the mill hands over the grain by setting craftingReady and zeroing the mill's
        // progress; the villager then waits in Idle until the mill reports deliveryReady.
        if (result.reached) {
            mill.status.craftingReady = true;
            mill.stats.jobProgress = 0;
            ResetJobState();
            return;
        }
    }

    // ------ OTHER ------

    private Building GetPickUpBuilding() {

        // Any deposit building counts as a grain source; only the town total decides whether one
        // is returned.
        if (TownManager.instance.resources.grain <= 0) {
            return null;
        }

        Building newBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
        return newBuilding;
    }

    /// <summary>
    /// Returns to Idle with cleared progress and a full decision delay, so the villager waits
    /// before choosing again.
    /// </summary>
    public void ResetJobState() {
        jobState = MillerJobState.Idle;
        this.jobProgress = 0;
        decideActionTimer = decideActionDelay;
        RefreshNavAgent();
    }

    private void ModelLogic() {

        // While attacking or dead the carried models keep whatever state they last had.
        if (character.status.isAttacking || !character.status.isAlive) {
            return;
        }

        // Grain shows only on the way to the mill and flour only while delivering.
        if (grainLoadModel) {
            if (this.jobState == MillerJobState.PourGrain) {
                this.grainLoadModel.SetActive(true);
            }
            else {
                this.grainLoadModel.SetActive(false);
            }
        }

        if (flourLoadModel) {
            if (this.jobState == MillerJobState.Deliver) {
                this.flourLoadModel.SetActive(true);
            }
            else {
                this.flourLoadModel.SetActive(false);
            }
        }
    }

    private void AnimatorLogic() {

        Animator anim = character.animator;
        if (!anim) {
            return;
        }

        // GRAIN
        if (jobState == MillerJobState.PourGrain) {
            // Layer 1 is fully weighted only in PourGrain and layer 2 only in Deliver; every other
            // state zeroes both.
            anim.SetLayerWeight(1, 1);
        }
        else {
            anim.SetLayerWeight(1, 0);
        }
        // DELIVER
        if (jobState == MillerJobState.Deliver) {
            anim.SetLayerWeight(2, 1);
        }
        else {
            anim.SetLayerWeight(2, 0);
        }
    }

    private void DisableLogic() {
        if (this.mill != null) {
            // Aborts any active task as soon as the mill is disabled; an Idle villager is left
            // alone, so the decision timer is not reset every frame.
            if (mill.status.isDisabled && jobState != MillerJobState.Idle) {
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

        // The enum is stored as its int value.
        data.jobState = (int)this.jobState;

        return data;
    }

    public override void ApplyData(VillagerJobData data) {
        // Null data leaves the job untouched, base fields included.
        if (data == null) {
            return;
        }

        base.ApplyData(data);

        // The saved int is cast back only when it does not exceed the count of MillerJobState
        // values; a larger value keeps the current state.
        int numOfEnums = System.Enum.GetValues(typeof(MillerJobState)).Length;
        if (numOfEnums >= data.jobState) {
            jobState = (MillerJobState)data.jobState;
        }
    }
}
