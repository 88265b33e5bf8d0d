/*
 * Picks one model variation at random on Awake and activates it. Its SkinnedMeshRenderer goes to
 * the character, and the other variations are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterScriptThrall : CharacterScript
{

	public List<GameObject> modelVariations = new List<GameObject>();



	void Awake ()
	{
		InitModelVariation();
	}


	void InitModelVariation()
	{
		if(modelVariations.Count <= 0)
		{ return; }
		
		// Integer Range excludes the maximum, so with 3 variations the index is 0, 1 or 2.
		int randomInt = Random.Range(0, modelVariations.Count);
		
		GameObject chosenModel = modelVariations[randomInt];
		chosenModel.SetActive(true);
		
		modelVariations.RemoveAt(randomInt);
		
		
		//Note skinned mesh
		if(character)
		{ character.skinnedMesh = chosenModel.GetComponent<SkinnedMeshRenderer>(); }
		
		
		//Destroy other variations
		foreach(GameObject model in modelVariations)
		{
			if(model)
			{ Destroy(model); }
		}
		
		modelVariations.Clear();
	}



}


//END
