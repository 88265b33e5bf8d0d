/*
 * Each frame counts squads by team and shows "defenders / attackers" in team colors; null entries
 * are skipped and any squad not on Attacker counts as a defender.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleTesterSquadCountPanel : MonoBehaviour {
	public Text text;
	
	public Color colorAttacker;
	public Color colorDefender;

	private void Update() {
		int attackers = 0;
		int defenders = 0;

		foreach ( Squad squad in EntityManager.instance.allSquads ) {
			if ( squad == null ) continue;
			if ( squad.team == Team.Attacker )
				attackers++;
			else
				defenders++;
		}

		text.text = defenders.ToString().ApplyColor( colorDefender ) + " / " + attackers.ToString().ApplyColor( colorAttacker );
	}
}
