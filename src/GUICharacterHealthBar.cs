/*
 * Keeps a world-anchored health bar for one character on the canvas. It registers with GameGUI on
 * Start. Each frame it can follow the character's screen position, count down an optional
 * lifetime, and update a two-layer fill. It destroys itself when the character is gone or the game
 * leaves tactical mode.
 */
using UnityEngine;

public class GUICharacterHealthBar : MonoBehaviour
{
	public GUIHealthBar healthBar;
	public Character character;

	public bool hasDuration;
	public float durtionTimer;

	public bool followCharacter;

	private float opacity;

	RectTransform rectTransform;

	//MonoBehavior
	//---------------------
	private void Awake() {
        rectTransform = transform as RectTransform;
    }

	private void Start() {
		Init();
	}

	public void Update() {
		if (followCharacter) {
			FollowCharacter();
		}

		//Timer
		if (hasDuration) {
			DestroyLogic();
		}

		//Health bar logic
		HealthBarLogic();
	}

	//Main
	//--------------------
	private void Init() {
		// Needs GameGUI.instance to exist before this Start runs.
		GameGUI.instance.allCharacterHealthBars.Add(this);
	}

	//Health bar
	private void HealthBarLogic() {
		//No character
		if (character == null || ControlManager.instance.controlMode != ControlMode.TacticalMode) {
			// Destroys the bar instead of hiding it, so each entry into tactical mode needs a
			// fresh bar.
			DestroyBar();
			return;
		}

		//Logic
		float barSpeed = 0.5f;

		if (healthBar) {
			healthBar.fillTopAmount = character.stats.healthPercentage;

			// The bottom layer jumps up with healing but drains at 0.5 per second after damage.
			// Health falling from 1.0 to 0.6 leaves a trailing strip that closes in 0.8 seconds.
			if (healthBar.fillTopAmount >= healthBar.fillBottomAmount) {
				healthBar.fillBottomAmount = healthBar.fillTopAmount;
			}
			else {
				healthBar.fillBottomAmount -= barSpeed * Time.deltaTime;
			}

			// The bar's Update is called here by hand, after both fill amounts are set.
			healthBar.Update();

			//Visibility
			if (character.skinnedMesh != null) {
				// The bar follows the mesh's render visibility; without a skinned mesh, its active
				// state is left unchanged.
				if (!character.skinnedMesh.isVisible) {
					healthBar.gameObject.SetActive(false);
				}
				else {
					healthBar.gameObject.SetActive(true);
				}
			}
		}
	}

	//Destroy logic
	private void DestroyLogic() {
		//Counting
		if (durtionTimer > 0.0f) {
			durtionTimer -= Time.deltaTime;
		}
		//Destroy
		else {
			DestroyBar();
		}
	}

	private void FollowCharacter() {
		if (character) {
			rectTransform.localPosition = GameGUI.instance.WorldToCanvasPoint(character.myTransform.position);
		}
	}

	//Destroy
	//------------
	private void DestroyBar() {
		//Null remove reference on character
		if (character != null && character.healthBar == this) {
			// Clears the character's reference only if it still points at this bar, so a newer bar
			// is not cut loose.
			character.healthBar = null;
		}

		Destroy(gameObject);
	}
}
