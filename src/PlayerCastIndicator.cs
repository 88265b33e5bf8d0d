/*
 * Holds a range indicator transform and resolves the current player's PlayerControl through
 * EntityManager, or null without a player.
 */
using UnityEngine;

public class PlayerCastIndicator : MonoBehaviour {

	public Transform rangeIndicator;

	PlayerControl playerControl{
		get {
			if(EntityManager.instance.player) return EntityManager.instance.player.playerControl;
			return null;
		}
	}
	
	void Update () {
		
		
	}
}
