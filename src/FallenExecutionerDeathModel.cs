/*
 * Death model left behind by a character. Start registers it as a world object, and Update plays
 * the DeathModel clip at the game's time scale. Update also counts duration down and calls Sink
 * once it runs out. Explode hides the bloat model, throws the gibs, spawns a blood pool tied to
 * this object and activates the sound and effect objects. Sink freezes the gibs and enables
 * sinkRemove.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallenExecutionerDeathModel : MonoBehaviour
{
    public Animation anim;
    public GameObject gibObj;
    public GameObject bloatModel;
    public SoundEffect explodeSound;
    public ParticleSystem explodeEffect;
    public List<GibModel> gibs = new List<GibModel>();
    public SinkRemove sinkRemove;
    bool sinking = false;
    public float duration;

    void Start()
    {
        EntityManager.instance.worldObjects.Add(gameObject);
    }

    void Update()
    {
        if (anim)
        {
            // Tying the clip speed to the time scale makes slow motion and pauses affect the death
            // animation.
            anim["DeathModel"].speed = TimeManager.instance.timeScale;
        }

        if (duration > 0)
        {
            // With permanent bodies on, the countdown is held, so the model never sinks; a
            // duration of zero or less sinks it on the first Update.
            if (!GameManager.permanantBodies)
                duration -= TimeManager.deltaTime;
        }
        else if (!sinking)
        {
            // The sinking flag set inside Sink keeps this from running again on later frames.
            Sink();
        }
    }

    public void Explode()
    {
        if (bloatModel)
            bloatModel.SetActive(false);

        ExplodeGibs();
        BloodPool();

        if (explodeSound)
            explodeSound.gameObject.SetActive(true);

        if (explodeEffect)
            explodeEffect.gameObject.SetActive(true);
    }

    void ExplodeGibs()
    {
        if (gibObj)
        {
            gibObj.SetActive(true);
        }

        foreach (GibModel gib in gibs)
        {
            if (gib == null)
                continue;

            gib.gameObject.layer = 10;
            gib.noDuration = true;
            if (gib.rigBody)
            {
                gib.rigBody.isKinematic = false;
                gib.rigBody.useGravity = true;
            }
            if (gib.gibCollider)
                gib.gibCollider.enabled = true;

            if (gib.rigBody)
            {
                // Throws upward at 2 to 6 and sideways at up to 3 on each axis, with a random spin
                // of up to 45 on each axis.
                gib.rigBody.AddForce(new Vector3(Random.Range(-3.0f, 3.0f), Random.Range(2.0f, 6.0f), Random.Range(-3.0f, 3.0f)), ForceMode.VelocityChange);
                gib.rigBody.angularVelocity = new Vector3(Random.Range(-45f, 45f), Random.Range(-45f, 45f), Random.Range(-45f, 45f));
            }
        }
    }

    void BloodPool()
    {
        BloodPool newBloodPool = Global.instance.effects.SpawnBloodPool(transform.position, BloodEffectType.RedBlood, 20, 25);
        if (newBloodPool)
        {
            newBloodPool.attachedToObject = true;
            newBloodPool.attachObject = gameObject;
        }
    }

    void Sink()
    {
        sinking = true;
        if (sinkRemove)
            sinkRemove.enabled = true;

        foreach (GibModel gib in gibs)
        {
            if (gib == null)
                continue;

            // Frozen and collider-less, the gibs stop reacting to physics once the model starts
            // sinking.
            if (gib.rigBody)
                gib.rigBody.isKinematic = true;
            if (gib.gibCollider)
                gib.gibCollider.enabled = false;
        }
    }
}
