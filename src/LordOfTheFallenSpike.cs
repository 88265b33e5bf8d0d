/*
 * Plays one spike's animation at the game time scale. DestroySpike detaches and stops its particle
 * system first, so emitted particles outlive the destroyed spike.
 */
using UnityEngine;

public class LordOfTheFallenSpike : MonoBehaviour
{
    public Animation anim;
    public Explosion explosion;
    public ParticleSystem effects;

    // Update is called once per frame
    void Update()
    {
        if (anim)
        {
            anim["Spike"].speed = TimeManager.instance.timeScale;
        }
    }

    public void DestroySpike()
    {
        if (effects)
        {
            effects.transform.parent = null;
            effects.Stop();
        }
        
        Destroy(gameObject);
    }
}
