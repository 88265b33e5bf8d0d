/*
 * Runs an apple farmer as a state machine. From Idle, DecideAction picks Deliver when a load waits
 * and a deposit building exists, or Harvest when the orchard is crafting-ready and a tree exists.
 * Harvest fills jobProgress at a tree until it reaches 100, then resets the orchard's harvest and
 * moves to Deliver, or to Store when there is no deposit building. Store and failed deliveries set
 * the orchard's deliveryReady, so a later DecideAction retries the delivery. Finished or failed
 * states return to Idle through ResetJobState, and the models, animator and save data follow
 * jobState.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Handles the VillagerJob for AppleFarmer
/// </summary>
public class VillagerJobAppleFarmer : VillagerJob {

    [Header("Setup")]
    public BuildingAppleOrchard orchard;

    [Header("Status")]
    public AppleFarmerJobState jobState;

    /// <summary>
    /// This is the tree being worked. While harvesting it is picked again at random whenever
    /// changeTreeTimer runs out.
    /// </summary>
    Transform harvestTree;

    const float harvestSpeed = 1.5f;
    const float harvestTreeDistance = 1;

    /// <summary>
    /// With int arguments Random.Range uses the integer overload, whose maximum is exclusive, so
    /// each read gives a whole 5 to 9 seconds.
    /// </summary>
    float changeTreeDelay { get { return Random.Range(5, 10); } }

    float changeTreeTimer;
    bool animHarvest;

    [Header("Models")]
    public GameObject harvestLoadModel;
    public GameObject deliveryLoadModel;
    public GameObject appleModel;

    [Header("Sounds")]
    public Transform workSoundPos;

	// Update is called once per frame
	public override void Update () {
        base.Update();
        NullHomeCheck();
        ModelLogic();
        AnimatorLogic();
        DisableLogic();

        //dont perform jobs while in combat or not alive
        if (character.status.isInCombat || !character.status.isAlive) {
            return;
        }

        JobLogic();
    }

    void JobLogic() {
        if (jobState == AppleFarmerJobState.Idle) {
            IdleLogic();
            return;
        }

        if (jobState == AppleFarmerJobState.Deliver) {
            DeliverLogic();
            return;
        }

        if (jobState == AppleFarmerJobState.Store) {
            StoreLogic();
            return;
        }

        if (jobState == AppleFarmerJobState.Harvest) {
            HarvestLogic();
            return;
        }
    }

    void IdleLogic() {
        if (MoveToIdlePosition()) {
            DecideActionLogic();
        }
    }

    void HarvestLogic() {
        if (orchard == null || harvestTree == null) {
            ResetJobState();
            return;
        }

        // ResetJobState is called first because it forces Idle and zeroes progress. The next state
        // must be set after it.
        if (jobProgress >= 100) {
            ResetJobState();
            orchard.ResetHarvest();

            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);

            if (deliveryBuilding) { //is there a deposit building?
                jobState = AppleFarmerJobState.Deliver;
            }
            else {  //store in storage
                jobState = AppleFarmerJobState.Store;
            }
            return;
        }

        float dist = character.DistanceFromPosition(harvestTree.position, false);
        if (dist > harvestTreeDistance) {
            animHarvest = false;
            character.charAI.MoveToPosition(harvestTree.position, false);
            return;
        }

        if (dist <= harvestTreeDistance) {
            character.charAI.StopNavAgent();
            character.charMove.TurnTowardsPosition(harvestTree.position, character.stats.turnSpeed, true);
            // At 1.5 per second, 100 takes about 67 seconds spent at a tree. Time spent walking
            // adds nothing.
            jobProgress += harvestSpeed * TimeManager.deltaTime;
            animHarvest = true;
        }

        // This timer only counts down while standing at a tree, because walking returns early
        // above. When it expires a new random tree is chosen, which may be the same one, and
        // progress is kept.
        if (changeTreeTimer > 0) {
            changeTreeTimer -= TimeManager.deltaTime;
            return;
        }

        harvestTree = GetHarvestTree();
        changeTreeTimer = changeTreeDelay;
    }

    /// <summary>
    /// A missing building or path puts deliveryReady back on the orchard, so a later DecideAction
    /// retries the load instead of it vanishing.
    /// </summary>
    void DeliverLogic() {
        if (deliveryBuilding == null) {
            if (orchard != null) orchard.status.deliveryReady = true;
            ResetJobState();
            return;
        }


        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath) {
            if (orchard != null) orchard.status.deliveryReady = true;
            ResetJobState();
            return;
        }

        if (result.reached) {
            DeliverResources(deliveryBuilding);
            ResetJobState();
        }
    }

    /// <summary>
    /// With no deposit building the load goes back to the orchard. Arriving there only flags
    /// deliveryReady, so a later DecideAction delivers it once a deposit building exists.
    /// </summary>
    void StoreLogic() {
        if (orchard == null) {
            ResetJobState();
            return;
        }

        MoveToBuildingsResult result = villager.MoveToBuilding(orchard.buildingScript);
        if (!result.hasPath) {
            ResetJobState();
            return;
        }

        if (result.reached) {
            orchard.status.deliveryReady = true;
            ResetJobState();
            return;
        }
    }


    /// <summary>
    /// A pending load is sent off before any new harvest starts. deliveryReady is cleared only when
    /// a deposit building is found, so without one the farmer idles and the flag stays set.
    /// </summary>
    public override void DecideAction() {
        if (orchard == null) {
            jobState = AppleFarmerJobState.Idle;
            return;
        }

        if (orchard.status.deliveryReady) { //is there stuff to deliver?
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);

            if (deliveryBuilding != null) { //Deliver to a Deposit type building
                jobState = AppleFarmerJobState.Deliver;
                orchard.status.deliveryReady = false;
                return;
            }

            //there are no deliveryBuildings, so chill
            jobState = AppleFarmerJobState.Idle;
            return;
        }

        //is there stuff to harvest?
        if (orchard.status.craftingReady) {
            harvestTree = GetHarvestTree();
            
            if (harvestTree) {
                ResetJobState();
                jobState = AppleFarmerJobState.Harvest;
                return;
            }

            jobState = AppleFarmerJobState.Idle;
            return;
        }

        //nothing to do? then wander
        jobState = AppleFarmerJobState.Idle;
    }

    /// <summary>
    /// Copies the orchard's tree list, drops null or destroyed entries, then picks one uniformly.
    /// For example, with three trees of which one is destroyed, the int Random.Range(0, 2) gives
    /// index 0 or 1.
    /// </summary>
    Transform GetHarvestTree() {
        if (orchard == null || orchard.trees.Count <= 0) {
            return null;
        }

        List<Transform> list = new List<Transform>();
        list.AddRange(orchard.trees);
        list.RemoveAll(obj => obj == null);

        if (list.Count > 0) {
            return list[Random.Range(0, list.Count)];
        }
        return null;
    }

    /// <summary>
    /// Skipped while attacking or dead, so the load models keep whatever state they had then.
    /// </summary>
    void ModelLogic() {
        if (character.status.isAttacking || !character.status.isAlive) {
            return;
        }

        if (harvestLoadModel) {
            if (jobState == AppleFarmerJobState.Harvest) {
                harvestLoadModel.SetActive(true);
            }
            else {
                harvestLoadModel.SetActive(false);
            }
        }

        if (deliveryLoadModel) {
            if(jobState == AppleFarmerJobState.Deliver || jobState == AppleFarmerJobState.Store) {
                deliveryLoadModel.SetActive(true);
            }
            else {
                deliveryLoadModel.SetActive(false);
            }
        }

        if (!character.status.isAttacking) {
            ShowApple(0);
        }
    }

    public void ShowApple(int show) {
        if (!appleModel) {
            return;
        }

        if (show <= 0) {
            appleModel.SetActive(false);
        } else {
            appleModel.SetActive(true);
        }
    }

    void AnimatorLogic() {
        Animator anim = character.animator;
        if (!anim) {
            return;
        }

        if (!character.status.isAlive) {
            animHarvest = false;
        }

        character.animator.SetBool("Harvest", animHarvest);

        if(jobState == AppleFarmerJobState.Deliver || jobState == AppleFarmerJobState.Harvest
            || jobState == AppleFarmerJobState.Store) {
            anim.SetLayerWeight(1, 1);
        }
        else {
            anim.SetLayerWeight(1, 0);
        }
    }

    /// <summary>
    /// Callers that want a state other than Idle must set jobState after this call, since it forces
    /// Idle. It also delays the next decision by decideActionDelay and rearms the tree-change
    /// timer.
    /// </summary>
    public void ResetJobState() {
        animHarvest = false;
        decideActionTimer = decideActionDelay;

        jobState = AppleFarmerJobState.Idle;
        jobProgress = 0;
        changeTreeTimer = changeTreeDelay;

        RefreshNavAgent();
    }

    /// <summary>
    /// Plays only when the work position is within 30 units of the camera.
    /// </summary>
    public void PlayHarvestSound() {
        if(workSoundPos == null) {
            return;
        }
      
        float dist = Vector3.Distance(workSoundPos.position, CameraControl.instance.myTransform.position);
        if(dist > 30) {
            return;
        }

        MasterAudio.PlaySound3DAtVector3AndForget("HarvestBush", workSoundPos.position);
    }

    /// <summary>
    /// A disabled orchard cancels any active state every frame, which discards harvest progress.
    /// Idle keeps running.
    /// </summary>
    void DisableLogic() {
        if (orchard != null && orchard.status.isDisabled) {
            if(jobState != AppleFarmerJobState.Idle) {
                ResetJobState();
            }
        }
    }

    public override VillagerJobData GetData() {
        VillagerJobData data = base.GetData();
        if (data == null) {
            return null;
        }

        data.jobState = (int)jobState;
        return data;
    }

    /// <summary>
    /// jobState is stored as an int and applied only when it is smaller than the number of
    /// AppleFarmerJobState values. For example, a saved 9 leaves the current state unchanged when
    /// fewer values exist.
    /// </summary>
    public override void ApplyData(VillagerJobData data) {
        if (data == null) {
            return;
        }

        base.ApplyData(data);

        if ( System.Enum.GetValues(typeof(AppleFarmerJobState)).Length > data.jobState) {
            jobState = (AppleFarmerJobState)data.jobState;
        }

        // The harvest tree is not part of the saved data, so a restored harvest picks a fresh one.
        if(jobState == AppleFarmerJobState.Harvest) {
            harvestTree = GetHarvestTree();
            changeTreeTimer = changeTreeDelay;
        }
    }
}
