/*
 * Fills the battle tester's unit list on Start with one option element per non-null squad in the
 * configured list, then hides mysterious-cave squads until the player has destroyed the mysterious
 * cave. The instance is registered in Awake so the static helpers can reset the scroll position or
 * recheck the cave unlock from elsewhere; both do nothing when no panel exists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUIBattleTesterUnitOptionsPanel : MonoBehaviour {
	public static GUIBattleTesterUnitOptionsPanel instance;

	public GUIBattleTesterUnitOptionElement elementPrefab;
	public Transform elementHolder;
	public Scrollbar elementScrollbar;

	public List<GUIBattleTesterUnitOptionElement> elements = new List<GUIBattleTesterUnitOptionElement>();
	public List<Squad> squads = new List<Squad>();

	void Awake() {
		instance = this;
	}

	void Start() {
		RefreshElements();
	}

	private void RefreshElements() {
		ClearElements();

		if ( elementPrefab == null || elementHolder == null ) return;

		foreach ( Squad squad in squads ) {
			if ( squad == null ) continue;
			GUIBattleTesterUnitOptionElement element = Instantiate( elementPrefab, elementHolder );
			element.squad = squad;
			element.Init();
			elements.Add( element );
		}

		_CheckMysteriousCaveSquads();
	}

	private void ClearElements() {
		foreach ( GUIBattleTesterUnitOptionElement element in elements ) {
			if ( element != null ) Destroy( element.gameObject );
		}
		elements.Clear();
	}

	public static void ResetScroll() {
		if ( instance && instance.elementScrollbar ) {
			instance.elementScrollbar.value = 1;
		}
	}

	public void _CheckMysteriousCaveSquads() {
		foreach ( GUIBattleTesterUnitOptionElement e in elements ) {
			// Only cave squads are touched here; every other element keeps the active state Init
			// gave it.
			if ( e.squad != null && e.squad.traits.mysteriousCave ) {
				e.gameObject.SetActive( PlayerManager.instance.playerStats.mysteriousCaveDestroyed );
			}
		}
	}

	public static void CheckMysteriousCaveSquads() {
		if ( instance ) {
			instance._CheckMysteriousCaveSquads();
		}
	}
}
