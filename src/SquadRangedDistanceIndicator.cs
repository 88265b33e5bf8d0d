/*
 * Scales the range indicator's x and z to the given distance, with y kept at 1.
 */
using UnityEngine;

public class SquadRangedDistanceIndicator : MonoBehaviour {

	public Transform rangeInd;

	//Set distance
	public void SetDistance(float distance){
		if(rangeInd == null){
			return;
		}

		rangeInd.localScale = new Vector3(distance, 1f, distance);
	}
}
