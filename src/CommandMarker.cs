/*
 * Shows a colored marker at a commanded position, restarts its animation and hides it three
 * seconds later.
 */
using UnityEngine;

public class CommandMarker : MonoBehaviour {

	public SkinnedMeshRenderer rend;
	public SpriteRenderer circle;
	public Animation anim;

	private float hideDelayTimer;
	private const float hideDelay = 3f;

	//Update
	private void Update () {
		// The timer starts at zero, so a marker active before any ShowMarker call hides on its
		// first update.
		if(hideDelayTimer <= 0f){ //Hid automatically over a delay
			Hide();
		}else{
			hideDelayTimer -= Time.deltaTime;
		}
	}

	//Show marker
	public void ShowMarker(Vector3 position, Color color){
		transform.position = position;

		//Set color
		if(rend){
			rend.material.color = color;
		}

		if(circle){
			circle.color = color;
		}

		//Show
		if(anim){
			// Stopping before activation and playing after makes every new command replay the
			// animation.
			anim.Stop();
		}

		gameObject.SetActive(true);

		if(anim){
			anim.Play();
		}

		//Reset hide delay
		hideDelayTimer = hideDelay;
	}

	//Hide
	public void Hide(){
		if(anim){
			anim.Stop();
		}

		gameObject.SetActive(false);
	}

}
