/*
 * A short-lived minimap blip that destroys its own GameObject about two seconds after it starts
 * updating. SetColor can tint it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapPing : MonoBehaviour
{
    public Animation anim;
    public Image image;

    /// <summary>
    /// Checked before subtracting, so the ping is destroyed on the first frame after the timer
    /// reaches zero or below.
    /// </summary>
    float destroyTimer = 2;

    // Update is called once per frame
    void Update()
    {
        if(destroyTimer > 0)
        {
            destroyTimer -= Time.deltaTime;
        }
        else
        {
            DestroyPing();
        }
    }

    public void SetColor(Color color)
    {
        if (image)
        {
            image.color = color;
        }
    }

    void DestroyPing()
    {
        Destroy(gameObject);
    }
}
