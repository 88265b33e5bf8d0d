/*
 * Runs a blacksmith as a state machine. When the town has iron, the smith fetches one from the
 * closest deposit building (GetIron) and carries it to the craft position (StoreIron), where it
 * flags the smithy's craftingReady. It then crafts (Craft) until jobProgress passes 100, which
 * swaps craftingReady for deliveryReady. DecideAction then sends it to deliver to a deposit
 * building, and if iron remains and the building accepts resources it takes one and goes straight
 * to StoreIron. While crafting, a timer requests a HeatIron trigger that CraftAnimationCheck
 * consumes, and otherwise AltHammer sometimes fires.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Handles the VillagerJob for Blacksmith
/// </summary>
public class VillagerJobBlacksmith : VillagerJob {

    [Header("Setup")]
    public BuildingSmithy smithy;

    [Header("Status")]
    public float craftSpeed;
    public BlacksmithJobState jobState;

    bool animCraft;

    /// <summary>
    /// Seconds until the next HeatIron request. It counts down only while crafting at the craft
    /// position.
    /// </summary>
    float heatIronAnimTimer;
    /// <summary>
    /// The integer overload of Random.Range has an exclusive maximum, so each read gives a whole 10
    /// to 14 seconds.
    /// </summary>
    float heatIronAnimDelay { get { return Random.Range(10, 15); } }
    bool heatIronAnim;

    const float altHammerAnimChance = 20;

    [Header("Models")]
    public GameObject hammerModel;
    public GameObject craftModel;
    public GameObject deliveryModel;
    public GameObject ironLoadModel;

    [Header("Sounds")]
    public Transform workSoundPos;


    /// <summary>
    /// Arms the heat-iron timer so the first HeatIron does not fire on the first crafting frame.
    /// </summary>
    public override void Start() {
        base.Start();
        heatIronAnimTimer = heatIronAnimDelay;
    }

    /// <summary>
    /// Model, animator and disable checks run even in combat or after death. Only the job itself
    /// pauses.
    /// </summary>
    public override void Update() {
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
        if(jobState == BlacksmithJobState.Idle) {
            IdleLogic();
            return;
        }

        if (jobState == BlacksmithJobState.Deliver) {
            DeliverLogic();
            return;
        }

        if(jobState == BlacksmithJobState.GetIron) {
            GetIronLogic();
            return;
        }

        if (jobState == BlacksmithJobState.StoreIron) {
            StoreIronLogic();
            return;
        }

        if (jobState == BlacksmithJobState.Craft) {
            CraftLogic();
            return;
        }
    }

    void IdleLogic() {
        if (MoveToIdlePosition()) {
            DecideActionLogic();
        }
    }

    /// <summary>
    /// A missing target or path restores deliveryReady, so the crafted goods are retried later.
    /// </summary>
    void DeliverLogic() {
        if(deliveryBuilding == null || smithy == null) {
            if (smithy != null) smithy.status.deliveryReady = true;
            ResetJobState();
            return;
        }
  
        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath) {
            if (smithy != null) smithy.status.deliveryReady = true;
            ResetJobState();
            return;
        }

        if (result.reached) {
            DeliverResources(deliveryBuilding);
            ResetJobState();

            // After delivering, the smith takes one town iron at the same building to skip the
            // GetIron trip. ResetJobState has already set Idle, so this overrides it.
            if(TownManager.instance.resources.iron > 0 && deliveryBuilding.acceptsResources) {
                TownManager.instance.resources.iron -= 1;
                jobState = BlacksmithJobState.StoreIron;
            }
        }
    }

    void GetIronLogic() {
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

            // Iron is checked again on arrival because the amount may have changed during the
            // walk. With none left the smith returns to Idle.
            if (TownManager.instance.resources.iron > 0) {
                TownManager.instance.resources.iron -= 1;
                ResetJobState();
                jobState = BlacksmithJobState.StoreIron;
            } else {
                ResetJobState();
                return;
            }
        }
    }

    void StoreIronLogic() {
        if(smithy == null || smithy.craftPosition == null) {
            ResetJobState();
            return;
        }

        float dist = character.DistanceFromPosition(smithy.craftPosition.position, false);

        // Within 0.2 units the iron counts as stored. craftingReady is set before the reset, so
        // even an interrupted smith returns to Craft through DecideAction.
        if(dist > 0.2f) {
            character.charAI.MoveToPosition(smithy.craftPosition.position, false);
            return;
        }

        character.charAI.StopNavAgent();
        smithy.status.craftingReady = true;
        ResetJobState();
        jobState = BlacksmithJobState.Craft;
    }

    //when progress is above 100, finish this job
    void CraftLogic() {
        if(smithy == null || smithy.craftPosition == null) {
            ResetJobState();
            return;
        }

        float dist = character.DistanceFromPosition(smithy.craftPosition.position, true);

        // This is stricter than StoreIron: the smith must be within 0.05 units before crafting
        // starts, and its rotation then snaps to the craft position's.
        if(dist > 0.05f) {
            character.charAI.MoveToPosition(smithy.craftPosition.position, false);
            animCraft = false;
        }
        else {  //perfrom craft
            character.charMove.TurnTowardsRotationInstant(smithy.craftPosition.rotation);
            animCraft = true;

            CraftAnimationLogic();

            // Progress is jobProgress, which ResetJobState zeroes. An interruption therefore
            // restarts the piece from zero, while craftingReady keeps it queued for DecideAction.
            jobProgress += craftSpeed * TimeManager.deltaTime;
        }

        if(jobProgress > 100) {
            smithy.status.deliveryReady = true;
            smithy.status.craftingReady = false;
            ResetJobState();
        }
    }

    /// <summary>
    /// Only raises a flag when the timer expires, then rearms the timer. The trigger itself is
    /// fired later by CraftAnimationCheck.
    /// </summary>
    void CraftAnimationLogic() {
        if (heatIronAnimTimer > 0) {
            heatIronAnimTimer -= TimeManager.deltaTime;
            return;
        }

        //Heat the iron
        heatIronAnim = true;

        heatIronAnimTimer = heatIronAnimDelay;
    }

    /// <summary>
    /// A pending heat-iron request is consumed first and fires HeatIron once. Otherwise AltHammer
    /// fires when RandomChance.ChanceCheck passes for altHammerAnimChance, and on other calls
    /// nothing fires.
    /// </summary>
    public void CraftAnimationCheck() {
        Animator anim = character.animator;
        if (!anim) {
            return;
        }

        if (heatIronAnim) {
            heatIronAnim = false;
            anim.SetTrigger("HeatIron");
            return;
        }

        if(RandomChance.ChanceCheck(altHammerAnimChance)) {
            anim.SetTrigger("AltHammer");
            return;
        }

    }

    /// <summary>
    /// Checks run in this order: pending delivery, then queued crafting, then fetching iron if the
    /// town has any. With no deposit building deliveryReady stays set and the smith idles.
    /// </summary>
    public override void DecideAction() {
        if(smithy == null || smithy.status.isDisabled) {
            ResetJobState();
            return;
        }

        if (smithy.status.deliveryReady) { //is there stuff to deliver?
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);

            if (deliveryBuilding != null) { //Deliver to a Deposit type building
                jobState = BlacksmithJobState.Deliver;
                smithy.status.deliveryReady = false;
                return;
            }

            //there are no deliveryBuildings, so chill
            ResetJobState();
            return;
        }

        if (smithy.status.craftingReady) {  //is there stuff to craft?
            ResetJobState();
            jobState = BlacksmithJobState.Craft;
            return;
        }

        pickUpBuilding = GetPickUpBuilding();

        if (pickUpBuilding) {   //Get some iron
            ResetJobState();
            jobState = BlacksmithJobState.GetIron;
            return;
        }

        ResetJobState();
    }

    /// <summary>
    /// Returns null while the town has no iron. Otherwise it returns the closest deposit building.
    /// </summary>
    Building GetPickUpBuilding() {
        if(TownManager.instance.resources.iron <= 0) {
            return null;
        }

        return Building.GetClosestDepositBuilding(character.myTransform.position);
    }

    /// <summary>
    /// Forces Idle, zeroes craft progress, delays the next decision and rearms the heat-iron timer.
    /// Callers set any next state afterwards.
    /// </summary>
    public void ResetJobState() {
        jobProgress = 0;
        decideActionTimer = decideActionDelay;
        jobState = BlacksmithJobState.Idle;
        animCraft = false;

        heatIronAnimTimer = heatIronAnimDelay;

        RefreshNavAgent();
    }

    /// <summary>
    /// The hammer and work piece show in Craft, the finished load in Deliver, and iron while
    /// carrying it. Nothing changes while attacking or dead.
    /// </summary>
    void ModelLogic() {
        if (character.status.isAttacking || !character.status.isAlive) {
            return;
        }

        if (hammerModel) {
            if(jobState == BlacksmithJobState.Craft) {
                hammerModel.SetActive(true);
            }
            else {
                hammerModel.SetActive(false);
            }
        }

        if (craftModel) {
            if(jobState == BlacksmithJobState.Craft) {
                craftModel.SetActive(true);
            }
            else {
                craftModel.SetActive(false);
            }
        }

        if (deliveryModel) {
            if(jobState == BlacksmithJobState.Deliver) {
                deliveryModel.SetActive(true);
            }
            else {
                deliveryModel.SetActive(false);
            }
        }

        if (ironLoadModel) {
            if (jobState == BlacksmithJobState.StoreIron) {
                ironLoadModel.SetActive(true);
            } else {
                ironLoadModel.SetActive(false);
            }
        }
    }

    void AnimatorLogic() {
        Animator anim = character.animator;
        if (!anim) {
            return;
        }

        if (!character.status.isAlive) {
            animCraft = false;
        }

        character.animator.SetBool("Craft", animCraft);

        // Layer 1 is used for carrying iron and layer 2 for delivering. Each is either fully on or
        // fully off.
        if (jobState == BlacksmithJobState.StoreIron) {
            anim.SetLayerWeight(1, 1);
        }
        else {
            anim.SetLayerWeight(1, 0);
        }

        if (jobState == BlacksmithJobState.Deliver) {
            anim.SetLayerWeight(2, 1);
        } else {
            anim.SetLayerWeight(2, 0);
        }
    }

    /// <summary>
    /// A disabled smithy cancels any active state every frame, which loses craft progress but keeps
    /// the smithy's flags.
    /// </summary>
    void DisableLogic() {
        if(smithy != null && smithy.status.isDisabled) {
            if(jobState != BlacksmithJobState.Idle) {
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
    /// Applies the saved int only when it is below the number of BlacksmithJobState values.
    /// </summary>
    public override void ApplyData(VillagerJobData data) {
        if (data is null) {
            return;
        }

        base.ApplyData(data);

        if (System.Enum.GetValues(typeof(BlacksmithJobState)).Length > data.jobState) {
            jobState = (BlacksmithJobState)data.jobState;
        }

        // The heat-iron timer is not saved, so a restored Craft state rearms it.
        if(jobState == BlacksmithJobState.Craft) {
            heatIronAnimTimer = heatIronAnimDelay;
        }
    }

    /// <summary>
    /// Any positive soundType plays the small hammer, and zero or below plays the large one.
    /// Nothing plays beyond 60 units from the camera.
    /// </summary>
    public void PlayHammerSound(int soundType) {
        if(workSoundPos == null) {
            return;
        }

        string soundName = "SmithHammerLarge";
        if(soundType > 0) {
            soundName = "SmithHammerSmall";
        }

        float dist = Vector3.Distance(workSoundPos.position, CameraControl.instance.myTransform.position);
        if(dist > 60) {
            return;
        }

        MasterAudio.PlaySound3DAtVector3AndForget(soundName, workSoundPos.position);
    }

}
