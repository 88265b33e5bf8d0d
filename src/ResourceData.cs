/*
 * Serializable bag of resource counts that can be read or changed through a ResourceType. It can
 * add or subtract another bag and check whether it covers another bag, showing a localized warning
 * for the first shortfall. It also builds localization keys for resource names and descriptions.
 * Gold is stored as a float but read back as a floored integer. Types without a field are ignored
 * when adding and read as 0.
 */
using System;
using UnityEngine;

[Serializable]
public class ResourceData {

	/// <summary>
	/// Float, unlike the other resources; GetResourceAmount floors it, so 12.7 reads as 12.
	/// </summary>
	public float gold;

	public int wood;
	public int stone;

	public int food;
	public int grain;
	public int flour;
	public int skins;
	public int hops;
	public int ale;

	public int iron;
	public int weapons;
	public int lightArmor;
	public int heavyArmor;

	/// <summary>
	/// Types that match no branch, such as None, change nothing.
	/// </summary>
	public void AddResource(ResourceType resourceType, int amount) {
		if (resourceType == ResourceType.Gold) {
			gold += amount;
		} else if (resourceType == ResourceType.Wood) {
			wood += amount;
		} else if (resourceType == ResourceType.Stone) {
			stone += amount;
		} else if (resourceType == ResourceType.Iron) {
			iron += amount;
		} else if (resourceType == ResourceType.Food) {
			food += amount;
		} else if (resourceType == ResourceType.Grain) {
			grain += amount;
		} else if (resourceType == ResourceType.Flour) {
			flour += amount;
		} else if (resourceType == ResourceType.Skins) {
			skins += amount;
		} else if (resourceType == ResourceType.Hops) {
			hops += amount;
		} else if (resourceType == ResourceType.Ale) {
			ale += amount;
		} else if (resourceType == ResourceType.Weapons) {
			weapons += amount;
		} else if (resourceType == ResourceType.LightArmor) {
			lightArmor += amount;
		} else if (resourceType == ResourceType.HeavyArmor) {
			heavyArmor += amount;
		}
	}

	/// <summary>
	/// Walks every ResourceType, including None, which reads as 0. Gold is transferred only as a
	/// whole number: subtracting a bag holding 12.7 gold removes 12.
	/// </summary>
	public void AddResourceData(ResourceData resourceData, bool subtract = false) {
		foreach (ResourceType resourceType in Enum.GetValues(typeof(ResourceType))) {
			int resourceAmount = resourceData.GetResourceAmount(resourceType);
			if (subtract) {
				resourceAmount = -resourceAmount;
			}
			AddResource(resourceType, resourceAmount);
		}
	}

	/// <summary>
	/// Types the other bag requires at 0 or less are skipped. The first shortfall returns false, so
	/// at most one warning is shown. For example, wood 5 against a cost of 8 fails.
	/// </summary>
	public bool HasResourceData(ResourceData resourceData, bool showWarning = false) {
		foreach (ResourceType resourceType in Enum.GetValues(typeof(ResourceType))) {
			if (resourceType == ResourceType.None) {
				continue;
			}

			int checkAmount = resourceData.GetResourceAmount(resourceType);
			if (checkAmount > 0) {
				if (GetResourceAmount(resourceType) < checkAmount) {
					if (showWarning) {
						GUIHeadsUpMessage.ShowMessage(GenerateResourceWarning(resourceType), true, 4f, true);
					}
					return false;
				}
			}
		}
		return true;
	}

	public int GetResourceAmount(ResourceType resourceType) {
		if (resourceType == ResourceType.Gold) {
			return Mathf.FloorToInt(gold);
		} else if (resourceType == ResourceType.Wood) {
			return wood;
		} else if (resourceType == ResourceType.Stone) {
			return stone;
		} else if (resourceType == ResourceType.Iron) {
			return iron;
		} else if (resourceType == ResourceType.Food) {
			return food;
		} else if (resourceType == ResourceType.Grain) {
			return grain;
		} else if (resourceType == ResourceType.Flour) {
			return flour;
		} else if (resourceType == ResourceType.Skins) {
			return skins;
		} else if (resourceType == ResourceType.Hops) {
			return hops;
		} else if (resourceType == ResourceType.Ale) {
			return ale;
		} else if (resourceType == ResourceType.Weapons) {
			return weapons;
		} else if (resourceType == ResourceType.LightArmor) {
			return lightArmor;
		} else if (resourceType == ResourceType.HeavyArmor) {
			return heavyArmor;
		}
		return 0;
	}

	public static Sprite GetResourceIcon(ResourceType resourceType) {
		return Global.instance.items.GetResourceIcon(resourceType);
	}

	/// <summary>
	/// Returns a localization key such as RESOURCE_NAME_WOOD, or an empty string for unmatched
	/// types; GetResourceDescription follows the same pattern.
	/// </summary>
	public static string GetResourceName(ResourceType resourceType) {
		string id = "RESOURCE_NAME_";
		if (resourceType == ResourceType.Gold) {
			return id + "GOLD";
		} else if (resourceType == ResourceType.Wood) {
			return id + "WOOD";
		} else if (resourceType == ResourceType.Stone) {
			return id + "STONE";
		} else if (resourceType == ResourceType.Iron) {
			return id + "IRON";
		} else if (resourceType == ResourceType.Food) {
			return id + "FOOD";
		} else if (resourceType == ResourceType.Grain) {
			return id + "GRAIN";
		} else if (resourceType == ResourceType.Flour) {
			return id + "FLOUR";
		} else if (resourceType == ResourceType.Skins) {
			return id + "SKINS";
		} else if (resourceType == ResourceType.Hops) {
			return id + "HOPS";
		} else if (resourceType == ResourceType.Ale) {
			return id + "ALE";
		} else if (resourceType == ResourceType.Weapons) {
			return id + "WEAPONS";
		} else if (resourceType == ResourceType.LightArmor) {
			return id + "LIGHTARMOR";
		} else if (resourceType == ResourceType.HeavyArmor) {
			return id + "HEAVYARMOR";
		}
		return string.Empty;
	}

	public static string GetResourceDescription(ResourceType resourceType) {
		string id = "RESOURCE_DESC_";
		if (resourceType == ResourceType.Gold) {
			return id + "GOLD";
		} else if (resourceType == ResourceType.Wood) {
			return id + "WOOD";
		} else if (resourceType == ResourceType.Stone) {
			return id + "STONE";
		} else if (resourceType == ResourceType.Iron) {
			return id + "IRON";
		} else if (resourceType == ResourceType.Food) {
			return id + "FOOD";
		} else if (resourceType == ResourceType.Grain) {
			return id + "GRAIN";
		} else if (resourceType == ResourceType.Flour) {
			return id + "FLOUR";
		} else if (resourceType == ResourceType.Skins) {
			return id + "SKINS";
		} else if (resourceType == ResourceType.Hops) {
			return id + "HOPS";
		} else if (resourceType == ResourceType.Ale) {
			return id + "ALE";
		} else if (resourceType == ResourceType.Weapons) {
			return id + "WEAPONS";
		} else if (resourceType == ResourceType.LightArmor) {
			return id + "LIGHTARMOR";
		} else if (resourceType == ResourceType.HeavyArmor) {
			return id + "HEAVYARMOR";
		}
		return string.Empty;
	}

	/// <summary>
	/// Looks up the localized warning pattern and inserts the localized resource name, coloured
	/// yellow, as its format argument.
	/// </summary>
	public static string GenerateResourceWarning(ResourceType resourceType) {
		string warning = LanguageManager.GetLocalization("WARNING_RESOURCES");
		return string.Format(warning, TextTools.ApplyColor(LanguageManager.GetLocalization(GetResourceName(resourceType)), Color.yellow));
	}

}
