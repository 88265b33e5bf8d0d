/*
 * Drives a priest villager that wanders around its home's first harvest area and sometimes stops
 * to preach. When an invasion attack starts, it walks home and is removed. jobProgress is reused
 * as a countdown: ResetJobState fills it with a random 4 to 8 delay, and WanderLogic drains it
 * before picking the next target or, on a 30 percent roll, switching to Preach. Update runs
 * animation and sound upkeep every frame, but runs the state logic only while alive and out of
 * combat. The preach sound is tracked through preachSoundResult, so only one plays at a time.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class VillagerJobPriest : VillagerJob {

    public PriestJobState jobState;
    /// <summary>
    /// Each read draws a new value between 4 and 8.
    /// </summary>
    private float wanderDelay { get { return Random.Range(4f, 8f); } }
    /// <summary>
    /// Vector3.zero means there is no current target.
    /// </summary>
    private Vector3 wanderPos;

    // SOUND
    private PlaySoundResult preachSoundResult;

    // ------ MONO ------
    public override void Start() {
        base.Start();
        // CHOOSE A VOICE PITCH
        if (character.charSound.voicePitch == 1) {
            character.charSound.voicePitch = Random.Range(0.9f, 1.1f);
        }
    }

    public override void Update() {
        base.Update();
        ResidentDisableLogic();
        NullHomeCheck();
        AnimationLogic();
        SoundLogic();

        // Animation and sound upkeep run every frame; the state logic pauses in combat or death.
        if (!character.status.isInCombat && character.status.isAlive) {
            JobLogic();
        }
    }

    private void JobLogic() {

        if (jobState == PriestJobState.Return) {
            ReturnLogic();
        }
        else if (jobState == PriestJobState.Wander) {
            WanderLogic();
        }
        else if (jobState == PriestJobState.Preach) {
            PreachLogic();
        }
    }

    // ------ RETURN -----

    private void ReturnLogic() {

        // With no home the priest stays in Return and does nothing.
        if (character.home == null) {
            return;
        }

        Building b = character.home;
        float distance = character.DistanceFromPosition(b.entrancePosition);

        bool setDest = character.charAI.MoveToPosition(b.entrancePosition, false);
        // NO PATH OR REACHED HOME
        if (!setDest || distance <= 0.5f) {
            Destroy(this.gameObject);
        }
    }

    // ------ WANDER -------

    private void WanderLogic() {

        // Switches to Return during an attack, but the rest of this method still runs for the
        // current frame.
        if (InvasionManager.instance.attackInProgress) {
            jobState = PriestJobState.Return;
        }

        // WAIT FOR NEXT DESTINATION
        if (jobProgress > 0f) {
            // Example: after a reset that draws 6, about 6 units of accumulated deltaTime pass,
            // with the priest still heading to its last target, before the next roll.
            jobProgress -= TimeManager.deltaTime;
        }
        // GO TO NEXT DESTINATION
        else {
            // CHANCE TO PREACH
            bool chance = RandomChance.ChanceCheck(30);
            if (chance) {
                TransitionToPreach();
                return;
            }
            // WANDER TO HARVEST POSITION
            else {
                wanderPos = GetWanderPos();
                jobProgress = wanderDelay;
            }
        }

        // MOVE TOWARDS CURRENT POSITION
        if (wanderPos != Vector3.zero) {
            character.charAI.MoveToPosition(wanderPos, false);
            // REACHED DESTINATION
            float distance = character.DistanceFromPosition(wanderPos);
            if (distance <= 0.5f) {
                wanderPos = Vector3.zero;
            }
        }
    }

    private Vector3 GetWanderPos() {

        Building b = character.home;

        // A Vector3.zero result leaves WanderLogic standing still until the next roll.
        if (b == null || b.harvestPositions.Count <= 0) {
            return Vector3.zero;
        }

        if (b.harvestPositions[0] != null) {
            Vector3 pos = VectorTools.GetRandomPosInTransform(b.harvestPositions[0]);
            // The random point is flattened to y 0 before CharacterAI.GetNavPos resolves it.
            return CharacterAI.GetNavPos(new Vector3(pos.x, 0, pos.z));
        }
        return Vector3.zero;
    }

    // ------ PREACH -------

    private void PreachLogic() {
        // STOP
        character.charAI.StopNavAgent();
        // LOOK TOWARDS ENTRANCE
        if (character.home && character.home.entranceTrans) {
            // Each frame in Preach the nav agent is stopped and the priest turns to the home
            // entrance's facing, when one exists.
            character.charMove.TurnTowardsRotation(character.home.entranceTrans.rotation, character.stats.turnSpeed, true);
        }
    }

    // ----- PREACH CHECK -----

    private void PreachCheck() {
        // END PREACH
        if (RandomChance.ChanceCheck(15) || InvasionManager.instance.attackInProgress) {
            // Preaching ends on a 15 percent roll or as soon as an attack is in progress.
            EndPreach();
            return;
        }
    }

    private void TransitionToPreach() {
        // ResetJobState sets Wander, so Preach must be assigned after it.
        ResetJobState();
        jobState = PriestJobState.Preach;
    }

    // ------ SOUND -------

    private void PlayPreachSound() {
        // ALREADY PLAYING
        if (preachSoundResult != null) {
            // Nothing plays while a previous preach sound is still tracked, when there is no voice
            // position, or beyond 30 units from the camera.
            return;
        }
        // NULL CHECKS
        if (character.charSound.voicePosition == null) {
            return;
        }
        // PLAY
        if (character.distanceFromCamera <= 30f) {
            preachSoundResult = MasterAudio.PlaySound3DFollowTransform("PriestPreach", character.charSound.voicePosition, 1f, character.charSound.voicePitch);
        }
    }

    private void EndPreach() {
        ResetJobState();
    }

    // ------ RESET JOB -------

    public void ResetJobState() {
        // A fresh 4 to 8 wait means that after preaching or a reset the priest pauses before
        // choosing a new target.
        jobProgress = wanderDelay;
        jobState = PriestJobState.Wander;
        RefreshNavAgent();
    }

    // -------- ANIMATION ---------

    private void AnimationLogic() {

        if (character.animator == null) {
            return;
        }

        bool preachAnim = false;

        // PREACH
        if (jobState == PriestJobState.Preach) {
            preachAnim = true;
        }

        character.animator.SetBool("Preach", preachAnim);
    }

    // ----- SOUND LOGIC -------

    private void SoundLogic() {
        // PREACH SOUND FINISHED, RESET
        if (preachSoundResult != null) {
            // Clearing the result once the sound stops lets PlayPreachSound start another.
            if (preachSoundResult.ActingVariation.IsPlaying == false) {
                preachSoundResult = null;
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

        return data;
    }

    public override void ApplyData(VillagerJobData data) {
        if (data == null) {
            return;
        }

        base.ApplyData(data);

        int numOfEnums = System.Enum.GetValues(typeof(PriestJobState)).Length;
        // The saved int is cast back only when it does not exceed the count of PriestJobState
        // values.
        if (numOfEnums >= data.jobState) {
            jobState = (PriestJobState)data.jobState;
        }

    }
}
