/*
 * Holds the content that one UI object shows in the shared tooltip, which GUITooltip reads. Each
 * StringReplacement swaps every occurrence of baseString in the description text, and an empty
 * text comes back empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class TooltipElement : MonoBehaviour
{

	public string title;
	public bool showCosts;
	public ResourceData cost;
	public bool showCastInfo;
	public float cooldownTime;
	public bool showUpkeep;
	public int upkeep;
	public string description;
	public List<StringReplacement> stringReplacements = new List<StringReplacement>();
}

[System.Serializable]
public class StringReplacement
{
	public string baseString;
	public string replacementString;

	public string ApplyReplacement(string orgString)
	{
		if(orgString == string.Empty)
		{
			return string.Empty;
		}

		return orgString.Replace(this.baseString, this.replacementString);
	}
}
