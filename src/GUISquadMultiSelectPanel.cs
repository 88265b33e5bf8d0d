/*
 * Refreshes every non-null slot in list order; each slot decides for itself whether it has a squad
 * to show.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUISquadMultiSelectPanel : MonoBehaviour
{
	public List<GUISquadMultiSelectElement> elements = new List<GUISquadMultiSelectElement>();
		
	public void UpdatePanel()
	{
		UpdateElements();
	}

	private void UpdateElements()
	{
		foreach(var element in elements)
		{
			if(element)
			{
				element.UpdateElement();
			}
		}
	}
}
