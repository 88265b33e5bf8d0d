using UnityEngine;

// The lord's smash skill: a wave that travels forward for a short time, hitting what it passes.
public class LordSmashWave : MonoBehaviour
{
    public WeaponCollider weapCollider; // The spawner sets its owner
    public float speed = 15f;
    public float duration = 1f;
    public ParticleSystem effect;

    private void Start()
    {
        if (weapCollider)
        {
            weapCollider.EnableCollider(true);
        }
    }

    private void Update()
    {
        transform.position += transform.forward * speed * TimeManager.deltaTime;
        duration -= TimeManager.deltaTime;
        if (duration <= 0f)
        {
            EndWave();
        }
    }

    // The effect is detached and stopped so its particles fade out after the wave is gone.
    private void EndWave()
    {
        if (weapCollider)
        {
            weapCollider.EnableCollider(false);
        }
        if (effect)
        {
            effect.transform.parent = null;
            effect.Stop();
            effect.gameObject.AddComponent<DestroyParticle>();
        }
        Destroy(gameObject);
    }
}
