using UnityEngine;

// A blood particle burst or trail; removes itself once its particles are gone.
public class ParticleBloodEffect : MonoBehaviour
{
    public ParticleSystem particles;
    public float maxLifetime = 10f; // Looping trails would otherwise never end

    private void Awake()
    {
        if (particles == null)
        {
            particles = gameObject.GetComponentInChildren<ParticleSystem>();
        }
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
