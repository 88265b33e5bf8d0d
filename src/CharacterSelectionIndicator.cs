/*
 * Scales the flat indicator on x and z while keeping its height, ignores non-positive sizes, and
 * tints its first material.
 */
using UnityEngine;

public class CharacterSelectionIndicator : MonoBehaviour {

	public Renderer rend;

	//Set size
	public void SetSize(float size){
		if(size > 0f){
			transform.localScale = new Vector3(size, transform.localScale.y, size);
		}
	}

	//Set color
	public void SetColor(Color color){
		if(rend){
			rend.materials[0].SetColor("_Color", color);
		}
	}
}
