/*
 * Mills a delivery once other code sets craftingReady. While crafting, progress grows at millSpeed
 * and the blades turn. When progress has reached 100, the mill switches to deliveryReady and
 * restarts from 0. A creak plays at random 2 to 4 second intervals when the camera is near.
 * Disabling clears both flags and progress before milling runs in the same frame.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BuildingFlourMill : Building
{
    public GameObject deliveryReadyModel;

    const float millSpeed = 2f;
    public Transform millBlades;
    const float millBladeTurnSpeed = 40f;
    const float millStoneTurnSpeed = 150f;
    //Sounds
    public Transform soundPos;
    float soundTimer;

    /// <summary>
    /// Read fresh on each use, which gives a new random gap for every creak.
    /// </summary>
    float soundDelay
    {
        get { return Random.Range(2f, 4f); }
    }

    public override void Start()
    {
        base.Start();
        // A random start offset keeps several mills from creaking in step.
        soundTimer = Random.Range(0f, 1f);
    }

    public override void Update()
    {
        base.Update();
        DisableLogic();
        MillingLogic();
        ModelLogic();
        SoundLogic();
    }

    public override Character WorkerCheck()
    {
        Character i = base.WorkerCheck();

        if (i != null)
        {
            VillagerJobMiller newJob = i.GetComponent<VillagerJobMiller>();

            if (newJob)
            {
                newJob.mill = this;
                newJob.ResetJobState();
            }
        }

        return i;
    }

    void MillingLogic()
    {
        if (!status.craftingReady)
            return;

        // The 100 check runs before this frame's increment. At 2 per unit of
        // TimeManager.deltaTime, going from 0 to 100 takes 50 units.
        if (stats.jobProgress >= 100)
        {
            status.deliveryReady = true;
            status.craftingReady = false;
            stats.jobProgress = 0;
        }

        stats.jobProgress += millSpeed * TimeManager.deltaTime;

        if (millBlades) { millBlades.transform.Rotate(Vector3.up, -millBladeTurnSpeed * TimeManager.deltaTime); }
    }

    void ModelLogic()
    {
        if (deliveryReadyModel)
        {
            if (status.deliveryReady)
                deliveryReadyModel.SetActive(true);
            else
                deliveryReadyModel.SetActive(false);
        }
    }

    void SoundLogic()
    {
        if (soundPos == null)
            return;

        if (!status.craftingReady)
            return;

        if (soundTimer > 0f)
        {
            // Counts down with Unity's Time.deltaTime, while milling uses TimeManager.deltaTime.
            soundTimer -= Time.deltaTime;
        }
        else
        {
            soundTimer = soundDelay;

            // Only mills within 60 units of the camera play the creak. The timer still resets for
            // mills farther away.
            if (Vector3.Distance(soundPos.position, CameraControl.instance.myTransform.position) <= 60f)
            {
                MasterAudio.PlaySound3DAtTransformAndForget("FlourMillCreak", soundPos);
            }
        }
    }

    void DisableLogic()
    {
        if (!status.isDisabled)
            return;

        status.craftingReady = false;
        status.deliveryReady = false;
        stats.jobProgress = 0;
    }
}
