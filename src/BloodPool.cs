using UnityEngine;

// A flat pool of blood under a body. It spreads out, sinks with the body it is attached to, and
// fades away when its time is up or that body is gone.
public class BloodPool : MonoBehaviour
{
    public SpriteRenderer spriteRend;
    public float minSize = 1f;
    public float maxSize = 1f;
    public bool attachedToObject;
    public GameObject attachObject;
    public float durationTimer; // 0 or less: stays until the scene clears

    const float growTime = 2f;
    const float fadeTime = 2f;

    float size;
    float growTimer;
    float startY;
    float attachStartY;
    bool hasDuration;
    bool fading;
    float fadeTimer;
    float startAlpha;

    private void Awake()
    {
        if (spriteRend == null)
        {
            spriteRend = gameObject.GetComponentInChildren<SpriteRenderer>();
        }
    }

    // Spawners set the size, attachment and duration right after Instantiate, so they are read here.
    private void Start()
    {
        size = Random.Range(minSize, maxSize);
        transform.localScale = Vector3.one * size * 0.1f;
        transform.Rotate(Vector3.up, Random.Range(0f, 360f), Space.World);
        startY = transform.position.y;
        if (attachObject)
        {
            attachStartY = attachObject.transform.position.y;
        }
        hasDuration = durationTimer > 0f;
    }

    private void Update()
    {
        float dt = TimeManager.deltaTime;

        if (growTimer < growTime)
        {
            growTimer += dt;
            transform.localScale = Vector3.one * size * Mathf.Lerp(0.1f, 1f, growTimer / growTime);
        }

        if (attachedToObject)
        {
            if (attachObject)
            {
                // Only downward movement is followed: the body sinking into the ground.
                Vector3 pos = transform.position;
                pos.y = startY + Mathf.Min(0f, attachObject.transform.position.y - attachStartY);
                transform.position = pos;
            }
            else
            {
                fading = true;
            }
        }

        if (hasDuration && !fading)
        {
            if (!GameManager.permanantBodies)
            {
                durationTimer -= dt;
            }
            fading = durationTimer <= 0f;
        }

        if (fading)
        {
            FadeLogic(dt);
        }
    }

    private void FadeLogic(float dt)
    {
        if (fadeTimer <= 0f && spriteRend)
        {
            startAlpha = spriteRend.color.a;
        }
        fadeTimer += dt;
        if (spriteRend)
        {
            Color c = spriteRend.color;
            spriteRend.color = new Color(c.r, c.g, c.b, startAlpha * Mathf.Clamp01(1f - fadeTimer / fadeTime));
        }
        if (fadeTimer >= fadeTime)
        {
            Destroy(gameObject);
        }
    }
}
