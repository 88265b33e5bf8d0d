/*
 * Play(false) shows this object and starts its animation, while Play(true) stops the animation and
 * hides the object. The Animation is looked up on this object if unassigned, and without one only
 * visibility changes.
 */
using UnityEngine;

// Looping flash on the rewards button while unclaimed rewards wait.
public class GUIRewardsButtonFlash : MonoBehaviour
{
    public Animation flashAnim;

    public void Play(bool stop)
    {
        if (flashAnim == null)
        {
            flashAnim = GetComponent<Animation>();
        }

        if (stop)
        {
            if (flashAnim)
            {
                flashAnim.Stop();
            }
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            if (flashAnim)
            {
                flashAnim.Play();
            }
        }
    }
}
