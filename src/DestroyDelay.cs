using UnityEngine;

// Removes its object after `delay` seconds, optionally sinking it into the ground first.
public class DestroyDelay : MonoBehaviour
{
    public float delay;
    public bool noTimeScale; // Count real time, so it runs out even while the game is paused
    public bool sink;

    const float sinkSpeed = 0.5f;
    const float sinkTime = 2f;

    private void Update()
    {
        float dt = noTimeScale ? Time.deltaTime : TimeManager.deltaTime;
        delay -= dt;
        if (sink && delay < sinkTime)
        {
            transform.position += Vector3.down * sinkSpeed * dt;
        }
        if (delay <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
