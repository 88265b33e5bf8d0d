/*
 * Wave banner that works like the stage-end one but makes no follow-up call when it hides. When
 * startMessage is set, ShowMessage writes the localized wave label and the current wave number
 * before showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIWaveTriggerMessage : MonoBehaviour
{
    public Animation anim;
    /// <summary>
    /// ShowMessage overwrites this with 5, so the inspector value only counts if the object is
    /// active before the first ShowMessage.
    /// </summary>
    public float hideDelay;
    public bool startMessage = false;
    public Text text;

	void Update()
	{
		if (hideDelay > 0)
		{
			hideDelay -= TimeManager.deltaTime;
		}

		else
		{
			Hide();
		}
	}

    public void ShowMessage()
    {
        if (startMessage && text)
        {
            text.text = LanguageManager.GetLocalization("WAVE") + " " + InvasionManager.instance.currentWave.ToString();
        }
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
}
