/*
 * Serializable lists of animator trigger names for the resident's random animations, grouped by
 * situation.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ResidentRandomAnimationData
{
	public List<string> tavern = new List<string>();
	public List<string> marketShop = new List<string>();
	public List<string> babyHolder = new List<string>();
}
