/*
 * Flash shows the banner, plays its animation and sets a 1.5 second timer. Update counts the timer
 * down in Unity frame time and then hides the object, which stays hidden until the next Flash.
 */
using UnityEngine;

public class GUISquadBannerFlash : MonoBehaviour
{
    public Animation flashAnim;

    float disableTimer;

    void Update()
    {
        if (disableTimer > 0f)
        {
            disableTimer -= Time.deltaTime;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Flash()
    {
        if (flashAnim == null)
        {
            flashAnim = GetComponent<Animation>();
        }

        gameObject.SetActive(true);
        if (flashAnim)
        {
            flashAnim.Play();
        }
        // A repeat Flash restarts the full 1.5 seconds rather than adding to what is left.
        disableTimer = 1.5f;
    }
}
