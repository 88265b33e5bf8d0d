/*
 * Shows one heads-up text message at a time, with optional flash animation and sound, and hides it
 * after its duration. Static ShowMessage and HideMessage route through
 * GameGUI.instance.headsUpMessage. Update counts the timer down and hides the message when it
 * reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIHeadsUpMessage : MonoBehaviour
{
    public float durationTimer;
	public Text message;
	public Animation anim;
	
	private Color baseColor;
	
	//Mono Behavior
	//-----------------

	private void Awake() {
		// Captures the text's starting color so stopping the flash can restore it.
		baseColor = Color.white;
		if (message) {
			baseColor = message.color;
		}
	}

    private void Update() {
		MessageLogic();
   	}

	//Main
    //---------------
	
	//Message
	//----------------

	//Reduce duration
	private void MessageLogic() {
		//Duration
		if (durationTimer > 0) {
			durationTimer -= Time.deltaTime;
		}
		else {
			// Once the timer reaches zero, this runs every frame, keeping the message hidden until
			// the next show.
			_HideMessage();
		}
	}
	
    //Show message
    public static void ShowMessage(string message, bool flash=true, float duration=4.0f, bool playSound=true) {
        //Null check
        if (GameGUI.instance.headsUpMessage == null) {
            return;
        }

        // The static path flashes by default, while a direct _ShowMessage call does not.
        GameGUI.instance.headsUpMessage._ShowMessage(message, flash, duration, playSound);
    }
    
     /// <summary>
     /// A later call replaces the text and restarts the timer, so only the newest message is shown.
     /// </summary>
     public void _ShowMessage(string message, bool flash=false, float duration=4.0f, bool playSound=true) {
        //Null check
        if (message == null || message == string.Empty) {
            // Null or empty messages are ignored, so the current message and timer are kept.
            return;
        }

        //Add message
        this.message.text = message;
        this.message.gameObject.SetActive(true);

        //Flash
        Flash(flash);

        //Sound
        if (playSound) {
            // Plays the SoundManager entry named "HeadsUpMessage".
            SoundManager.Play2DSound("HeadsUpMessage");
        }

        //Duration
        this.durationTimer = duration;
    }
    
    //Hide message
    public static void HideMessage() {
        //Null check
        if (GameGUI.instance.headsUpMessage == null) {
            return;
        }

        GameGUI.instance.headsUpMessage._HideMessage();
    }

    /// <summary>
    /// Passing false stops the animation and resets the color, since the animation may have left
    /// the text mid-flash.
    /// </summary>
    private void Flash(bool play=true) {
		//Null check
		if (!anim) {
			return;
		}
		
		//Animate
		if (play) {
			anim.Play();
		}
		//Stop
		else {
			anim.Stop();
			
			if (message) {
				message.color = baseColor;
			}
		}
	}
    
    public void _HideMessage() {
        if (message) {
			message.gameObject.SetActive(false);
		}
		
		// Zeroing the timer keeps MessageLogic treating the message as expired.
		this.durationTimer = 0.0f;
    }

}
