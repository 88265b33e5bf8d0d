/*
 * Holds team and highlight colors set in the Inspector and returns the one for a given team; any
 * team other than Attacker or Defender gets white.
 */
using UnityEngine;

public class GlobalTeams : MonoBehaviour {
	public Color teamColorAttacker;
	public Color teamColorDefender;
	public Color highlightColorAttacker;
	public Color highlightColorDefender;

	public Color GetTeamColor( Team team ) {
		if ( team == Team.Attacker )
			return teamColorAttacker;
		else if ( team == Team.Defender )
			return teamColorDefender;
		return Color.white;
	}
	
	public Color GetHighlightColor( Team team ) {
		if ( team == Team.Attacker )
			return highlightColorAttacker;
		else if ( team == Team.Defender )
			return highlightColorDefender;
		return Color.white;
	}
}
