/*
 * Stage-end banner. ShowMessage activates it, plays the animation and sets a 5 second delay.
 * Update counts the delay down with TimeManager.deltaTime, then hides the banner and asks
 * InvasionManager to show the stage message.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIStageEndMessage : MonoBehaviour
{
    public Animation anim;
    /// <summary>
    /// This starts at 0, so activating the object without ShowMessage hides it on the first Update
    /// and triggers the stage message at once.
    /// </summary>
    float hideDelay;

	void Update()
	{
		if (hideDelay > 0)
		{
			hideDelay -= TimeManager.deltaTime;
		}

		else
		{
			Hide();
            TriggerStageMessage();
		}
	}

    public void ShowMessage()
    {
        gameObject.SetActive(true);

        if (anim)
        {
            anim.Play();
        }

        hideDelay = 5;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        
        if (anim)
        {
            anim.Stop();
        }
    }

    public void TriggerStageMessage()
    {
        InvasionManager.instance.ShowStageMessage(true);
    }
}
