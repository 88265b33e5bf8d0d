/*
 * Builds the battle tester's list of lord items that can still be picked: it copies the available
 * items, drops null entries, accessories and anything already in the lord inventory, then spawns
 * one element per remaining item. Each refresh destroys the previous elements first, so repeated
 * calls do not stack duplicates.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUIBattleTesterItemPanel : MonoBehaviour {
	public static GUIBattleTesterItemPanel instance;

	public GUILordItemElement elementPrefab;
	public Transform elementHolder;

	public List<GUILordItemElement> elements = new List<GUILordItemElement>();

	private void Awake() {
		instance = this;
	}

	public void RefreshElements() {
		ClearElements();

		if ( elementPrefab == null || elementHolder == null ) return;

		// Filtering works on this copy, so RemoveAll leaves the manager's own list untouched.
		List<LordItem> items = new List<LordItem>();
		items.AddRange( PlayerManager.instance.availableLordItems );

		List<LordItem> equipped = PlayerManager.instance.lordInventory.GetAllItems();

		items.RemoveAll( obj => obj == null || obj.itemType == LordItemType.Accessory || equipped.Contains( obj ) );
		
		foreach ( LordItem li in items ) {
			GUILordItemElement element = Instantiate( elementPrefab, elementHolder );
			element.item = li;
			element.battleTester = true;
			element.Update();
			elements.Add( element );
		}
	}

	public void ClearElements() {
		foreach ( GUILordItemElement element in elements ) {
			if ( element )
				Destroy( element.gameObject );
		}
		elements.Clear();
	}
}
