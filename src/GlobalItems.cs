/*
 * Holds item and resource lookup data: lord item prefabs, resource deposit prefabs and resource
 * icons. Each lookup maps an enum or ID to the matching asset and returns null when nothing
 * matches, including for a null or empty item ID. Random picks by rarity leave out unique item
 * types that are already present.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalItems : MonoBehaviour {
	public List<LordItem> lordItemPrefabs = new List<LordItem>();
	public ResourceDepositPrefabs resourceDepositPrefabs;
	public ResourceTypeIcons resourceIcons;

	/// <summary>
	/// Each resource type maps to its sprite in the icon set; a type with no branch here returns
	/// null.
	/// </summary>
	public Sprite GetResourceIcon( ResourceType resourceType ) {
		if ( resourceType == ResourceType.Gold ) {
			return resourceIcons.gold;
		}
		else if ( resourceType == ResourceType.Wood ) {
			return resourceIcons.wood;
		}
		else if ( resourceType == ResourceType.Stone ) {
			return resourceIcons.stone;
		}
		else if ( resourceType == ResourceType.Iron ) {
			return resourceIcons.iron;
		}
		else if ( resourceType == ResourceType.Food ) {
			return resourceIcons.food;
		}
		else if ( resourceType == ResourceType.Grain ) {
			return resourceIcons.grain;
		}
		else if ( resourceType == ResourceType.Flour ) {
			return resourceIcons.flour;
		}
		else if ( resourceType == ResourceType.Skins ) {
			return resourceIcons.skins;
		}
		else if ( resourceType == ResourceType.Hops ) {
			return resourceIcons.hops;
		}
		else if ( resourceType == ResourceType.Ale ) {
			return resourceIcons.ale;
		}
		else if ( resourceType == ResourceType.Weapons ) {
			return resourceIcons.weapons;
		}
		else if ( resourceType == ResourceType.LightArmor ) {
			return resourceIcons.lightArmor;
		}
		else if ( resourceType == ResourceType.HeavyArmor ) {
			return resourceIcons.heavyArmor;
		}
		return null;
	}
	
	public LordItem GetLordItem( string itemID ) {
		if ( itemID == null || itemID == string.Empty ) return null;
		// Returns the first prefab whose ID matches, so a duplicated ID always resolves to the
		// earlier entry in the list.
		return lordItemPrefabs.Find( obj => obj != null && obj.itemID == itemID );
	}
	
	public LordItem GetRandomLordItemOfRarity( LordItemRarity rarity ) {
		List<LordItem> list = GetLordItemsOfRarity( rarity );
		if ( list.Count > 0 ) {
			// Integer Random.Range excludes the upper bound, so indices run from 0 to Count-1;
			// with three items each has a one-in-three chance.
			return list[ Random.Range( 0, list.Count ) ];
		}
		return null;
	}

	public List<LordItem> GetLordItemsOfRarity( LordItemRarity rarity, bool checkUnique = true ) {
		List<LordItem> returnList = lordItemPrefabs.FindAll( obj => obj != null && obj.rarity == rarity );
		// Items of a unique type are dropped when LordItem.IsPresent is true for them; passing
		// false for checkUnique keeps them.
		if ( checkUnique ) returnList.RemoveAll( obj => LordItem.IsUniqueType( obj.itemType ) && LordItem.IsPresent( obj ) );
		return returnList;
	}
}

/// <summary>
/// Serializable so the four deposit prefabs can be set in the Inspector; GetPrefab returns null for
/// any deposit type other than those four.
/// </summary>
[System.Serializable]
public class ResourceDepositPrefabs {
	public ResourceDeposit trees;
	public ResourceDeposit iron;
	public ResourceDeposit stone;
	public ResourceDeposit sappling;

	public ResourceDeposit GetPrefab( ResourceDepositType depositType ) {
		if ( depositType == ResourceDepositType.Trees ) {
			return trees;
		}
		else if ( depositType == ResourceDepositType.Stone ) {
			return stone;
		}
		else if ( depositType == ResourceDepositType.Iron ) {
			return iron;
		}
		else if ( depositType == ResourceDepositType.Sappling ) {
			return sappling;
		}
		return null;
	}
}

/// <summary>
/// Serializable holder of one sprite per resource type, read by GetResourceIcon.
/// </summary>
[System.Serializable]
public class ResourceTypeIcons {
	public Sprite gold;
	public Sprite wood;
	public Sprite stone;
	public Sprite iron;
	public Sprite food;
	public Sprite grain;
	public Sprite flour;
	public Sprite skins;
	public Sprite hops;
	public Sprite ale;
	public Sprite weapons;
	public Sprite lightArmor;
	public Sprite heavyArmor;
}
