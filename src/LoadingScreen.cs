/*
 * Fading overlay for the loading screen. ShowScreen sets the image alpha to 1, picks a random
 * sprite from the list and activates the overlay. While pauseFade is false, each Update lowers
 * alpha and hides the screen once alpha reaches 0.1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen instance;
	public Image image;
	public float fadeSpeed;
    /// <summary>
    /// While true, the overlay stays at its current alpha and never hides by itself.
    /// </summary>
    public bool pauseFade = false;
    public List<Sprite> imageList = new List<Sprite>();

    private void Update()
    {
        if (!pauseFade)
        {
            FadeLogic();
        }
    }
    
    void FadeLogic()
    {
        if (image)
        {
            if (image.color.a > 0.1f)
            {
                // fadeSpeed has a floor of 0.1, so a zero or negative value still fades: at 0.1
                // per second, alpha takes about 9 seconds to go from 1 to 0.1.
                image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - Mathf.Clamp(fadeSpeed, 0.1f, float.MaxValue) * Time.deltaTime);
            }
            else
            {
                HideScreen();
            }
        }
        else
        {
            // Without an image the screen hides on its first Update.
            HideScreen();
        }
    }

    void RandomiseImage()
    {
        if (image != null && imageList.Count > 0)
        {
            // The integer Random.Range excludes its maximum, so the index always falls inside the
            // list.
            image.sprite = imageList[Random.Range(0, imageList.Count)];
        }
    }

	public void ShowScreen()
	{
		if (image)
		{
			image.color = new Color(image.color.r, image.color.g, image.color.b, 1f);
		}

        RandomiseImage();

        gameObject.SetActive(true);
    }

    public void HideScreen()
    {
        gameObject.SetActive(false);
    }
}
