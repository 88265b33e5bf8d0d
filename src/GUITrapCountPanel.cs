/*
 * Shows the trap count against a limit of 15, colored by whether it is under, at or over, and
 * plays a flash animation on request through the static Flash.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUITrapCountPanel  : MonoBehaviour
{
	public static GUITrapCountPanel instance;

	public Text text;

	public Color colorEqual;
	public Color colorOver;

	public Animation flashAnim;
	private float flashDisableTimer = 0f;

	void Awake(){
		instance = this;
	}

	void Update(){
		if(text){
			Color color = Color.white;
			int count = EntityManager.trapCount;

			if(count == 15){
				color = colorEqual;
			}else if (count > 15){
				color = colorOver;
			}

			text.text = (EntityManager.trapCount.ToString()).ApplyColor(color) + " / " + 15;
		}

		if(flashAnim){
			// Flash sets a 1.5 second timer; once it runs out the animation object is hidden
			// again.
			if(flashDisableTimer > 0f){
				flashDisableTimer -= Time.deltaTime;
			}else{
				flashAnim.gameObject.SetActive(false);
			}
		}
	}

	public static void Flash(){
		if(instance){
			instance._Flash();
		}
	}

	public void _Flash(){
		if(flashAnim == null){
			return;
		}
		flashAnim.gameObject.SetActive(true);
		flashAnim.Play();
		flashDisableTimer = 1.5f;
	}
}
