/*
 * Rebuilds the keep garrison list on request: it destroys the elements it spawned earlier, then,
 * if the prefab and holder are set, spawns and activates one element per non-null squad in the
 * town's keep garrison. The spawned list is how the next refresh finds what to remove.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUIKeepGarrisonPanel : MonoBehaviour {
	public GUIKeepGarrisonElement elementPrefab;
	public Transform elementHolder;
	public List<GUIKeepGarrisonElement> spawnedElements = new List<GUIKeepGarrisonElement>();

	public void RefreshElements() {
		ClearElements();

		if ( elementPrefab == null || elementHolder == null ) return;

		foreach ( Squad squad in TownManager.instance.keepGarrison ) {
			if ( squad == null ) continue;
			GUIKeepGarrisonElement element = Instantiate( elementPrefab, elementHolder );
			element.squad = squad;
			element.Init();
			element.gameObject.SetActive( true );
			spawnedElements.Add( element );
		}
	}

	private void ClearElements() {
		foreach ( GUIKeepGarrisonElement element in spawnedElements ) {
			if ( element ) {
				Destroy( element.gameObject );
			}
		}
		spawnedElements.Clear();
	}
}
