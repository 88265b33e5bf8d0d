/*
 * A spawned tentacle attack. On Start it enables its weapon collider and plays a release sound at
 * its position, and Update keeps its clip at the game time scale. DestroyTentacles detaches and
 * stops the particles before destroying the object, so they can finish on their own.
 */
using UnityEngine;

public class LordOfTheFallenTentacles : MonoBehaviour
{
    public Animation anim;
    public WeaponCollider weaponCollider;
    public ParticleSystem particles;

    // Start is called before the first frame update
    void Start()
    {
        EnableCollider(1);

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("LordOfTheFallenTentacleRelease", transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        if (anim)
        {
            anim["Tentacle"].speed = TimeManager.instance.timeScale;
        }
    }

    void EnableCollider(int enable)
    {
        if (weaponCollider == null)
            return;

        // Any positive value enables the collider; zero or negative disables it.
        if(enable > 0)
        {
            weaponCollider.EnableCollider(true);
        }
        else
        {
            weaponCollider.EnableCollider(false);
        }
    }

    void DestroyTentacles()
    {
        if (particles)
        {
            particles.transform.parent = null;
            particles.Stop();
        }
        
        Destroy(gameObject);
    }
}
