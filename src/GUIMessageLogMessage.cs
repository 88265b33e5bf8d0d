/*
 * A timed log line that removes itself. Update counts durationTimer down, then fades the text's
 * alpha until the object is destroyed; an optional location button moves the tactical camera to
 * the stored position.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIMessageLogMessage : MonoBehaviour
{
    public Text messageText;
    public bool hasLocation;
    public Vector3 location;
    public GameObject locationButton;

    // Helpers //
    bool fade = false;
    const float fadeSpeed = 0.2f;
    /// <summary>
    /// Seconds left before fading starts; zero or less makes the line fade from the first frame.
    /// </summary>
    public float durationTimer = 0f;

    // Unity Methods //
    void Update()
    {
        DurationLogic();
        FadeLogic();
    }

    // Private Methods //
    void DurationLogic()
    {
        if (durationTimer > 0f)
        {
            durationTimer -= Time.deltaTime;
        }
        else
        {
            fade = true;
        }
    }

    void FadeLogic()
    {
        if (!fade)
        {
            return;
        }

        if (messageText != null)
        {
            Color c = messageText.color;
            // Alpha drops by 0.2 per second, so text that starts at alpha 1 reaches the 0.1 cutoff
            // after about 4.5 seconds.
            float a = messageText.color.a - (fadeSpeed * Time.deltaTime);
            messageText.color = new Color(c.r, c.g, c.b, a);
            if (messageText.color.a <= 0.1f)
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            // With no text there is nothing to fade, so the object is destroyed at once.
            Destroy(this.gameObject);
        }
    }

    // Public Methods //
    public void LocationButtonLogic()
    {
        if (locationButton == null)
        {
            return;
        }

        locationButton.SetActive(hasLocation);
    }

    // Events //
    public void ClickLocation()
    {
        if (hasLocation && CameraTacticalTarget.instance)
        {
            CameraTacticalTarget.instance.FocusTo(location);
        }
    }
}
