using UnityEngine;

// A flying body piece. Loose gibs lie for `duration` seconds of game time, then sink into the
// ground and are removed; gibs whose owner removes them set noDuration.
public class GibModel : MonoBehaviour
{
    public Rigidbody rigBody;
    public Collider gibCollider;
    public Transform reparentTransform; // New parent when the gib is released
    public Transform bloodTrailPos;     // Where the gib-trail blood is attached

    public bool noDuration;
    public float duration;

    const float sinkSpeed = 0.25f;
    const float removalHeight = -2f;
    bool sinking;

    private void Awake()
    {
        if (rigBody == null)
        {
            rigBody = gameObject.GetComponent<Rigidbody>();
        }
        if (gibCollider == null)
        {
            gibCollider = gameObject.GetComponent<Collider>();
        }
    }

    private void Update()
    {
        if (noDuration)
        {
            return;
        }

        if (duration > 0f)
        {
            // Bodies kept permanently also keep their gibs.
            if (!GameManager.permanantBodies)
            {
                duration -= TimeManager.deltaTime;
            }
            return;
        }

        if (!sinking)
        {
            sinking = true;
            if (rigBody)
            {
                rigBody.isKinematic = true;
            }
            if (gibCollider)
            {
                gibCollider.enabled = false;
            }
        }
        transform.position += Vector3.down * sinkSpeed * TimeManager.deltaTime;
        if (transform.position.y <= removalHeight)
        {
            Destroy(gameObject);
        }
    }
}
