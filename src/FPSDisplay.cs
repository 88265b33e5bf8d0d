/*
 * Shows a smoothed frames-per-second count in a UI Text; the average updates every frame, but the
 * label is rewritten only about every 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
	public Text text;

    private float fps;
    private float deltaTime;

	private float displayUpdateTimer;
	private const float displayUpdateDelay=0.3f;

	//MonoBehavior
	//-----------------------

    private void Awake() {
        if (text == null) {
			text = gameObject.GetComponent<Text>();
        }
    }

	private void Update() {
		// Moves the average a tenth of the way toward this frame's time: 0.020 + (0.030 - 0.020) *
		// 0.1 = 0.021 seconds.
		deltaTime += (Time.deltaTime-deltaTime)*0.1f;
		fps = 1.0f/deltaTime;

		//Display
		//---------------

		//Timer
		if (displayUpdateTimer > 0) {
			displayUpdateTimer -= Time.deltaTime;
		}
		else {
			if (text) {
				text.text = ((int)fps).ToString();
			}

			// Restarting the countdown here limits label rewrites.
			displayUpdateTimer = displayUpdateDelay;
		}
	}
}
