/*
 * Defines PlayerStatus, a serializable class with no members, held by PlayerScript.
 */
using UnityEngine;

[System.Serializable]
public class PlayerStatus{
	
	
}
