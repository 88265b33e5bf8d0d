using UnityEngine;

// Drifts along +x; CloudSystem respawns it once it leaves the bounds.
public class CloudModel : MonoBehaviour
{
    public float speed = 2f;

    void Update()
    {
        transform.position += Vector3.right * speed * TimeManager.deltaTime;
    }
}
