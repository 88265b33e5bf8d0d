/*
 * Shows which functions lost their key after a rebind, then fades the message out. Show builds a
 * localized label followed by the function names, sets alpha back to 1 and starts a 5 second hold.
 * Each Update counts the hold down, then lowers alpha by fadeSpeed per second and hides below 0.1.
 * With fadeSpeed 0.5, alpha drops from 1 to 0.1 in about 1.8 seconds, so the message is gone about
 * 6.8 seconds after Show.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIKeyUnbindMessage : MonoBehaviour
{
	public Text textDisplay;
	public Animation anim;

	float fadeTimer = 0f;
	const float fadeDelay = 5f;
	bool fade = false;
	float fadeSpeed = 0.5f;
	
	void Update()
	{
		FadeLogic();
	}

	public void Show(List<InputFunction> functions)
	{
		// An empty list or a missing text component leaves the current display and timer
		// untouched.
		if (textDisplay == null || functions.Count <= 0)
		{
			return;
		}

		fadeTimer = 5f;
		fade = false;

		string message = LanguageManager.GetLocalization("INPUT_UNBINDED") + ": ";

		for (int i = 0; i < functions.Count; i++)
		{
			message += LanguageManager.GetLocalization(InputManager.GetFunctionName(functions[i]));

			// A separator goes only between entries, so three functions read "A, B, C" with no
			// trailing comma.
			if (i < (functions.Count - 1))
			{
				message += ", ";
			}

			textDisplay.text = message;
		}

		textDisplay.color = new Color(textDisplay.color.r, textDisplay.color.g, textDisplay.color.b, 1f);

		gameObject.SetActive(true);

		if (anim)
		{
			anim.Play();
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);

		if (textDisplay)
		{
			textDisplay.text = string.Empty;
		}
	}

	void FadeLogic()
    {
		if (textDisplay == null)
        {
			Hide();
			return;
        }

		if (fadeTimer > 0)
		{
			fadeTimer -= Time.deltaTime;
		}
		else
		{
			fade = true;
		}

		if (fade)
		{
			textDisplay.color = new Color(textDisplay.color.r, textDisplay.color.g, textDisplay.color.b, textDisplay.color.a - fadeSpeed * Time.deltaTime);

			if (textDisplay.color.a < 0.1f)
			{
				Hide();
			}
		}
	}
}
