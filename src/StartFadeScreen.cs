/*
 * Fades its Image out by one alpha unit per second and destroys its GameObject once alpha falls to
 * 0.05 or below, so a fully opaque screen lasts about 0.95 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartFadeScreen : MonoBehaviour
{
	public Image image;
	private const float fadeSpeed = 1f;

	void Awake()
	{
		image = gameObject.GetComponent<Image>();
	}
    void Update()
    {
		if(image)
		{
			if(image.color.a > 0.05f)
			{
				image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - Mathf.Clamp(fadeSpeed, 0.1f, float.MaxValue) * Time.deltaTime);
			}
			else
			{
				Destroy(gameObject);
			}
		}
        
    }
}
