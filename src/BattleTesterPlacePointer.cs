/*
 * Tints the placement pointer sprite every frame: the defender color when the battle-tester
 * placement team is Defender, the attacker color for any other team.
 */
using UnityEngine;

public class BattleTesterPlacePointer : MonoBehaviour {
	public Color colorDefender;
	public Color colorAttacker;

	public SpriteRenderer spriteRend;

	void Update() {
		UpdateDisplay();
	}

	private void UpdateDisplay() {
		if ( spriteRend ) {
			if ( ControlManager.instance.battleTesterPlaceTeam == Team.Defender ) {
				spriteRend.color = colorDefender;
			}
			else {
				spriteRend.color = colorAttacker;
			}
		}
	}
}
