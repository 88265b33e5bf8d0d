/*
 * Rebuilds one item element per item in the player's available lord items under a holder
 * transform, destroying the previous elements first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUILordAvailableItemsPanel: MonoBehaviour 
{
	public GUILordItemElement elementPrefab;
	public Transform elementHolder;
	public bool victoryScreen;

	public List<GUILordItemElement> elements = new List<GUILordItemElement>();

	//=============================================================
	// general functions

	// refresh elements
	public void RefreshElements()
	{
		// Clearing runs before the null check, so stale elements are removed even when references
		// are missing.
		ClearElements();

		if(elementPrefab == null || elementHolder == null)
		{
			return;
		}

		PlayerManager.instance.CleanAvailableLordItems();

		foreach(LordItem item in PlayerManager.instance.availableLordItems)
		{
			GUILordItemElement newElement = Instantiate(elementPrefab, elementHolder);
			newElement.item = item;
			// Passes the victory-screen flag into each element's right-click discard flag.
			newElement.discardOnRightClick = victoryScreen;
			// Called directly so the icon is set before the element's first frame.
			newElement.Update();
			elements.Add(newElement);
		}
	}

	// clear elements
	public void ClearElements()
	{
		foreach(GUILordItemElement element in elements)
		{
			if(element)
			{
				Destroy(element.gameObject);
			}
		}

		elements.Clear();
	}
}
