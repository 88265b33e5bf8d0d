using UnityEngine;

// Added to a stopped particle system that was left behind; removes it once its particles are gone.
public class DestroyParticle : MonoBehaviour
{
    ParticleSystem particles;
    float maxLifetime = 30f;

    private void Awake()
    {
        particles = gameObject.GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        maxLifetime -= TimeManager.deltaTime;
        if (particles == null || !particles.IsAlive(true) || maxLifetime <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
