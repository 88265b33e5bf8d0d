/*
 * A button that flips the battle tester's placement team between Attacker and Defender and plays a
 * click sound; every frame its icon takes the attacker color when Attacker is selected and the
 * defender color otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleTesterTeamToggle : MonoBehaviour {
	public Image icon;
	public Color colorDefender;
	public Color colorAttacker;

	void Update() {
		UpdateDisplay();
	}

	private void UpdateDisplay() {
		if ( icon ) {
			if ( ControlManager.instance.battleTesterPlaceTeam == Team.Attacker ) {
				icon.color = colorAttacker;
			}
			else {
				icon.color = colorDefender;
			}
		}
	}

	public void OnClick() {
		// Any team other than Attacker switches to Attacker.
		if ( ControlManager.instance.battleTesterPlaceTeam == Team.Attacker ) {
			ControlManager.instance.battleTesterPlaceTeam = Team.Defender;
		}
		else {
			ControlManager.instance.battleTesterPlaceTeam = Team.Attacker;
		}
		SoundManager.PlayButtonClickSound();
	}
}
