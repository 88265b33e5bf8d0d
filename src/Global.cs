/*
 * Gathers the game's shared data-holder components on one persistent object (characters, teams,
 * effects, sounds, buildings, items, tiling and invasions), so other code reaches them through
 * Global.instance. GlobalBuildings maps building types to prefabs, picks rubble prefabs and
 * neutral camps at random, and builds localisation keys for building services. GlobalEffects maps
 * effect enums to particle prefabs and instantiates them at given positions. The serializable
 * classes are groups of prefab and sprite references filled in the inspector and read by these
 * lookups. Most lookups return null for an unmapped type or an empty list, so callers must check
 * what they get back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class Global : MonoBehaviour
{
    public static Global instance = null;

    public GlobalCharacters characters;
    public GlobalTeams teams;
    public GlobalEffects effects;
    public GlobalSounds sounds;
    public GlobalBuildings buildings;
    public GlobalItems items;
    public GlobalTilingTiles tiling;
    public GlobalInvasions invasion;

    //-

    private void Awake()
    {
        // Same single-instance pattern as GameManager: the first Global survives scene loads and
        // any later copy destroys itself.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        //-

        if (characters == null)
        {
            // A reference left empty in the inspector is taken from a component on this same
            // GameObject; if no such component is present, the field stays null.
            characters = GetComponent<GlobalCharacters>();
        }
        if (teams == null)
        {
            teams = GetComponent<GlobalTeams>();
        }
        if (effects == null)
        {
            effects = GetComponent<GlobalEffects>();
        }
        if (sounds == null)
        {
            sounds = GetComponent<GlobalSounds>();
        }
        if (buildings == null)
        {
            buildings = GetComponent<GlobalBuildings>();
        }
        if (items == null)
        {
            items = GetComponent<GlobalItems>();
        }
        if (tiling == null)
        {
            tiling = GetComponent<GlobalTilingTiles>();
        }
        if (invasion == null)
        {
            invasion = GetComponent<GlobalInvasions>();
        }
    }
}

//-

[System.Serializable]
public class BuildingPrefabs
{
	/// <summary>
	/// Each field holds one building prefab, matched to a BuildingType by GetBuilding.
	/// </summary>
	public Building keep;
	public Building road;
    public Building housing;
	public Building storehouse;
    public Building woodcutterHut;
	public Building stoneQuarry;
	public Building ironMine;
	public Building grainFarm;
	public Building appleOrchard;
	public Building pigFarm;
	public Building hopsFarm;
	public Building flourMill;
	public Building bakery;
	public Building brewery;
    public Building tavern;
	public Building tannery;
	public Building weaponSmithy;
	public Building armorSmithy;
    public Building grainField;
    public Building hopsField;
	public Building wall;
	public Building gate;
	public Building barracks;
	public Building well;
	public Building chapel;
    public Building towerArrow;
    public Building towerBallista;
    public Building towerBombard;
    public Building fishingHut;
    public Building marketplace;
    public Building wallWood;
    public Building trapSpike;

}

/// <summary>
/// Sprites for the four building services, returned by GetBuildingServiceIcon.
/// </summary>
[System.Serializable]
public class BuildingServiceIcons
{
    public Sprite tavern;
    public Sprite chapel;
    public Sprite well;
    public Sprite market;

}

/// <summary>
/// Banner and HUD sprites for each of the four veterancy ranks.
/// </summary>
[System.Serializable]
public class SquadVeterancyRankIcons
{
    public Sprite bannerRecruit;
    public Sprite bannerRegular;
    public Sprite bannerVeteran;
    public Sprite bannerElite;

    public Sprite hudRecruit;
    public Sprite hudRegular;
    public Sprite hudVeteran;
    public Sprite hudElite;

}

/// <summary>
/// Holds building, rubble and neutral camp prefabs and answers lookups on them for other code
/// through Global.instance.buildings.
/// </summary>
public class GlobalBuildings : MonoBehaviour
{
    public BuildingPrefabs prefabs;
    /// <summary>
    /// Kept separately from prefabs.keep, which GetBuilding returns for BuildingType.Keep.
    /// </summary>
    public BuildingKeep keepPrefab;

    public BuildingJobRangeIndicator jobRangeIndicatorPrefab;

    public BuildingServiceIcons buildingServiceIcons;

    public List<GameObject> rubblePrefabsStone = new List<GameObject>();
    public List<GameObject> rubblePrefabsWood = new List<GameObject>();

    public List<NeutralCamp> neutralCampPrefabs = new List<NeutralCamp>();

    public GameObject neutralCampHoverIndicatorPrefab;



    //-

    public Building GetBuilding(BuildingType buildingType)
    {
        // Maps each listed BuildingType to its field in prefabs, one branch each. None and any
        // type without a branch return null. A new building type needs both a field in
        // BuildingPrefabs and a branch here.
        Building returnVal = null;

        if (buildingType == BuildingType.None)
        {
            return null;
        }      
        if (buildingType == BuildingType.Road)
        {
            return prefabs.road;
        }
        if (buildingType == BuildingType.Keep)
        {
            return prefabs.keep;
        }        
        if (buildingType == BuildingType.Housing)
        {
            return prefabs.housing;
        }
        if (buildingType == BuildingType.Storehouse)
        {
            return prefabs.storehouse;
        }
        if (buildingType == BuildingType.WoodcutterHut)
        {
            return prefabs.woodcutterHut;
        }     
        if (buildingType == BuildingType.StoneQuarry)
        {
            return prefabs.stoneQuarry;
        }  
        if (buildingType == BuildingType.IronMine)
        {
            return prefabs.ironMine;
        }
        if (buildingType == BuildingType.GrainFarm)
        {
            return prefabs.grainFarm;
        }
        if (buildingType == BuildingType.AppleOrchard)
        {
            return prefabs.appleOrchard;
        }
        if (buildingType == BuildingType.PigFarm)
        {
            return prefabs.pigFarm;
        }
        if (buildingType == BuildingType.HopsFarm)
        {
            return prefabs.hopsFarm;
        }       
        if (buildingType == BuildingType.FlourMill)
        {
            return prefabs.flourMill;
        }
        if (buildingType == BuildingType.Bakery)
        {
            return prefabs.bakery;
        }  
        if (buildingType == BuildingType.Brewery)
        {
            return prefabs.brewery;
        }
        if (buildingType == BuildingType.Tavern)
        {
            return prefabs.tavern;
        }
        if (buildingType == BuildingType.Tannery)
        {
            return prefabs.tannery;
        }  
        if (buildingType == BuildingType.WeaponSmithy)
        {
            return prefabs.weaponSmithy;
        }
        if (buildingType == BuildingType.ArmorSmithy)
        {
            return prefabs.armorSmithy;
        }
        if (buildingType == BuildingType.GrainField)
        {
            return prefabs.grainField;
        }
        if (buildingType == BuildingType.HopsField)
        {
            return prefabs.hopsField;
        }  
        if (buildingType == BuildingType.Wall)
        {
            return prefabs.wall;
        }
        if (buildingType == BuildingType.Gate)
        {
            return prefabs.gate;
        }
        if (buildingType == BuildingType.Barracks)
        {
            return prefabs.barracks;
        }
        if (buildingType == BuildingType.Well)
        {
            return prefabs.well;
        }
        if (buildingType == BuildingType.Chapel)
        {
            return prefabs.chapel;
        }
        if (buildingType == BuildingType.TowerArrow)
        {
            return prefabs.towerArrow;
        }            
        if (buildingType == BuildingType.TowerBallista)
        {
            return prefabs.towerBallista;
        }          
        if (buildingType == BuildingType.TowerBombard)
        {
            return prefabs.towerBombard;
        }    
        if (buildingType == BuildingType.FishingHut)
        {
            return prefabs.fishingHut;
        }    
        if (buildingType == BuildingType.Marketplace)
        {
            return prefabs.marketplace;
        }
        if (buildingType == BuildingType.WallWood)
        {
            return prefabs.wallWood;
        }
        if (buildingType == BuildingType.TrapSpike)
        {
            return prefabs.trapSpike;
        }
        return returnVal;
    }

    //-

    public GameObject GetRubble(BuildingRubbleType rubbleType)
    {
        // Starts as a fresh empty list, so a rubble type matching no branch falls through to the
        // Count check and returns null.
        List<GameObject> prefabs = new List<GameObject>();

        if (rubbleType == BuildingRubbleType.Wood)
        {
            prefabs = rubblePrefabsWood;
        }
        else if (rubbleType == BuildingRubbleType.Stone)
        {
            prefabs = rubblePrefabsStone;
        }
        else if (rubbleType == BuildingRubbleType.Random)
        {
            // Random rubble picks the wood list or the stone list by RandomChance.ChanceCheck(50).
            if (RandomChance.ChanceCheck(50))
            {
                prefabs = rubblePrefabsWood;
            }
            else
            {
                prefabs = rubblePrefabsStone;
            }
        }

        if (prefabs.Count > 0)
        {
            // The integer overload of Random.Range excludes its maximum; for example, Count 3
            // yields index 0, 1 or 2.
            return prefabs[Random.Range(0, prefabs.Count)];
        }
        else
        {
            return null;
        }
    }

    //-
    public static int GetServiceIncomeBonus(BuildingServiceType serviceType)
    {
        // Fixed bonus for each service: Well 1, Market 2, Chapel 3, Tavern 4, and 0 for any other
        // value.
        if (serviceType == BuildingServiceType.Well)
        {
            return 1;
        }
        if (serviceType == BuildingServiceType.Market)
        {
            return 2;
        }
        if (serviceType == BuildingServiceType.Chapel)
        {
            return 3;
        }
        if (serviceType == BuildingServiceType.Tavern)
        {
            return 4;
        }
        return 0;
    }

    /// <summary>
    /// Returns the sprite for the service from buildingServiceIcons, or null for any other type.
    /// </summary>
    public Sprite GetBuildingServiceIcon(BuildingServiceType sType)
    {
        if (sType == BuildingServiceType.Chapel)
        {
            return buildingServiceIcons.chapel;
        }
        if (sType == BuildingServiceType.Tavern)
        {
            return buildingServiceIcons.tavern;
        }
        if (sType == BuildingServiceType.Well)
        {
            return buildingServiceIcons.well;
        }
        if (sType == BuildingServiceType.Market)
        {
            return buildingServiceIcons.market;
        }
        return null;
    }

    /// <summary>
    /// Builds a localisation key by appending the service name; for example, Chapel gives
    /// "BUILDING_SERVICE_NAME_CHAPEL". An unmatched type returns the prefix alone.
    /// </summary>
    public static string GetBuildingServiceName(BuildingServiceType sType)
    {
        string displayName = "BUILDING_SERVICE_NAME_";

        if (sType == BuildingServiceType.Chapel)
        {
            displayName += "CHAPEL";
        }
        else if (sType == BuildingServiceType.Tavern)
        {
            displayName += "TAVERN";
        }
        else if (sType == BuildingServiceType.Well)
        {
            displayName += "WELL";
        }
        else if (sType == BuildingServiceType.Market)
        {
            displayName += "MARKET";
        }

        return displayName;
    }

    /// <summary>
    /// Same key scheme as GetBuildingServiceName but with the DESC prefix; for example, Well gives
    /// "BUILDING_SERVICE_DESC_WELL".
    /// </summary>
    public static string GetBuildingServiceDesc(BuildingServiceType sType)
    {
        string displayName = "BUILDING_SERVICE_DESC_";

        if (sType == BuildingServiceType.Chapel)
        {
            displayName += "CHAPEL";
        }
        else if (sType == BuildingServiceType.Tavern)
        {
            displayName += "TAVERN";
        }
        else if (sType == BuildingServiceType.Well)
        {
            displayName += "WELL";
        }
        else if (sType == BuildingServiceType.Market)
        {
            displayName += "MARKET";
        }

        return displayName;
    }

    public NeutralCamp GetNeutralCamp(string ID)
    {
        // The Unity bool check skips null or destroyed entries. List.Find returns the first camp
        // whose ID matches, or null if none does.
        NeutralCamp camp = neutralCampPrefabs.Find(obj => (obj) && obj.ID == ID);
        return camp;
    }

    /// <summary>
    /// Picks from the whole list without the noMapGeneration or tier filters that
    /// GetRandomNeutralCampOfTier applies.
    /// </summary>
    public NeutralCamp GetRandomNeutralCamp()
    {
        if (neutralCampPrefabs.Count > 0)
        {
            return neutralCampPrefabs[Random.Range(0, neutralCampPrefabs.Count)];
        }
        else
        {
            return null;
        }
    }

    public NeutralCamp GetRandomNeutralCampOfTier(NeutralCampTier tier)
    {
        List<NeutralCamp> camps = new List<NeutralCamp>();

        foreach(NeutralCamp cmp in neutralCampPrefabs)
        {
            // Keeps only live camps of the requested tier that are allowed in map generation.
            if(cmp && cmp.noMapGeneration == false && cmp.tier == tier)
            {
                camps.Add(cmp);
            }
        }
        // Removes duplicates, so a camp listed twice in the inspector is no more likely to be
        // picked than any other.
        camps = camps.Distinct().ToList();

        if (camps.Count > 0)
        {
            return camps[Random.Range(0, camps.Count)];
        }
        else
        {
            return null;
        }
    }

}

//-

[System.Serializable]
public class BloodEffectPrefabs
{
    /// <summary>
    /// One set of blood data per BloodEffectType, chosen by GetBloodEffect.
    /// </summary>
    public BloodEffectData redBlood;
    public BloodEffectData blackBlood;

}

[System.Serializable]
public class BloodEffectData
{
    public ParticleBloodEffect bloodParticleHit;
    public ParticleBloodEffect bloodParticleDeath;
    public ParticleBloodEffect bloodParticleHitTrail;
    public BloodPool bloodPool;
    public ParticleBloodEffect bloodParticleGibTrail;

    public List<GibModel> gibModels = new List<GibModel>();

    /// <summary>
    /// Picks a gib model uniformly at random, or returns null when the list is empty.
    /// </summary>
    public GibModel GetRandomGib()
    {
        if(gibModels.Count > 0)
        {
            return gibModels[Random.Range(0, gibModels.Count)];
        }
        else
        {
            return null;
        }
    }

}

//-

[System.Serializable]
public class HitEffectPrefabs
{
    public ParticleSystem stone;
    public ParticleSystem wood;
    public ParticleSystem bone;

}

[System.Serializable]
public class GroundHitEffectPrefabs {
	public ParticleSystem small;
	public ParticleSystem large;
	public ParticleSystem veryLarge;
}

[System.Serializable]
public class BlockEffectPrefabs {
	public ParticleSystem metal;
}

/// <summary>
/// Maps effect enums to particle prefabs and spawns them. Other code reaches it through
/// Global.instance.effects, and the static PlayGroundHitEffect goes the same way.
/// </summary>
public class GlobalEffects : MonoBehaviour
{
    // Blood
    public BloodEffectPrefabs bloodPrefabs;

    public GroundHitEffectPrefabs groundHitPrefabs;
    public HitEffectPrefabs hitEffectPrefabs;
    public BlockEffectPrefabs blockEffectPrefabs;

    public List<StatusEffect> statusEffectPrefabs = new List<StatusEffect>();

    public GameObject placeBuildingEffect;
    public GameObject destroyBuildingEffect;

    /// <summary>
    /// Distance in world units from the camera within which ground-hit sounds are played.
    /// </summary>
    public static float hitEffectDistance
    {
        get
        {
            return 60f;
        }
    }

    //- 

    public BloodEffectData GetBloodEffect(BloodEffectType bloodType)
    {
        // Returns null for any blood type other than red or black.
        if (bloodType == BloodEffectType.RedBlood)
        {
            return bloodPrefabs.redBlood;
        }
        if (bloodType == BloodEffectType.BlackBlood)
        {
            return bloodPrefabs.blackBlood;
        }
        return null;
    }


    /// <summary>
    /// Instantiates the pool prefab for the blood type at the given x and z with y set to 0, and
    /// sets its size range. A sprite alpha below 0.8 is raised to a random value from 0.8 to 0.9;
    /// for example, 0.5 becomes about 0.85, while 0.95 is left unchanged. Returns null when the
    /// type has no data or the data has no pool.
    /// </summary>
    public BloodPool SpawnBloodPool(Vector3 position, BloodEffectType bloodType, float minSize, float maxSize)
    {
        BloodPool returnVal = null;

        BloodPool pool = null;

        BloodEffectData bloodData = GetBloodEffect(bloodType);

        if (bloodData != null)
        {
            pool = bloodData.bloodPool;
        }



        if (pool)
        {
            BloodPool newBlood = Instantiate(pool, new Vector3(position.x, 0, position.z), Quaternion.identity);
            newBlood.minSize = minSize;
            newBlood.maxSize = maxSize;

            SpriteRenderer rend = newBlood.spriteRend;
            if (rend)
            {
                if (newBlood.spriteRend.color.a < 0.8f)
                {
                    // The colour is changed on the new instance's renderer, not on the prefab.
                    rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, Random.Range(0.8f, 0.9f));
                }
            }

            return newBlood;
        }



        return returnVal;
    }

    public StatusEffect GetStatusEffect(StatusEffectType statusType)
    {
        // List.Find returns the first prefab with the matching statusType, or null if none
        // matches.
        return statusEffectPrefabs.Find(obj => obj.statusType == statusType);
    }

    //-

    public ParticleSystem GetGroundHitEffect(GroundHitEffectType hitType)
    {
        // Returns null for any type other than small, large or very large.
        if (hitType == GroundHitEffectType.Small)
        {
            return groundHitPrefabs.small;
        }
        if (hitType == GroundHitEffectType.Large)
        {
            return groundHitPrefabs.large;
        }
        if (hitType == GroundHitEffectType.VeryLarge)
        {
            return groundHitPrefabs.veryLarge;
        }
        return null;
    }

    /// <summary>
    /// Static, so it looks the prefab up through Global.instance. By default the effect is dropped
    /// to y = 0, and the distance check for the sound uses that flattened position.
    /// </summary>
    public static ParticleSystem PlayGroundHitEffect(GroundHitEffectType hitType, Vector3 position, bool playSound = true, bool onGround = true)
    {
        ParticleSystem prefab = Global.instance.effects.GetGroundHitEffect(hitType);
        if (prefab == null)
        {
            return null;
        }

        if(onGround == true)
        {
            position = new Vector3(position.x, 0, position.z);
        }

        ParticleSystem newEffect = Instantiate(prefab, position, Quaternion.identity);
        // The integer overload gives a random yaw in whole degrees from 0 to 359.
        newEffect.transform.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);

        // The sound plays only if it is requested and the camera is within hitEffectDistance.
        if (playSound && Vector3.Distance(position, CameraControl.instance.myTransform.position) <= GlobalEffects.hitEffectDistance)
        {
            SoundManager.PlayGroundHitSound(hitType, position);
        }

        return newEffect;
    }

    //-

    public ParticleSystem PlayHitEffect(Vector3 position, HitEffectType hType)
    {
        // Spawns the hit particle for the material with no rotation; returns null when no prefab
        // is mapped.
        ParticleSystem prefab = GetHitEffect(hType);
        ParticleSystem effect = null;

        if (prefab)
        {
            effect = Instantiate(prefab, position, Quaternion.identity);
        }

        return effect;
    }

    /// <summary>
    /// None and any unmapped type return null, and PlayHitEffect then spawns nothing.
    /// </summary>
    public ParticleSystem GetHitEffect(HitEffectType hType)
    {
        if (hType == HitEffectType.None)
        {
            return null;
        }

        if (hType == HitEffectType.Stone)
        {
            return hitEffectPrefabs.stone;
        }
        if (hType == HitEffectType.Wood)
        {
            return hitEffectPrefabs.wood;
        }
        if (hType == HitEffectType.Bone)
        {
            return hitEffectPrefabs.bone;
        }

        return null;
    }

    //-

    public ParticleSystem PlayBlockEffect(Vector3 position, BlockEffectType bType)
    {
        // Spawns the block particle; returns null when no prefab is mapped for the type.
        ParticleSystem prefab = GetBlockEffect(bType);
        ParticleSystem effect = null;

        if (prefab)
        {
            effect = Instantiate(prefab, position, Quaternion.identity);
        }

        return effect;
    }

    /// <summary>
    /// Only Metal has a prefab; every other type returns null.
    /// </summary>
    public ParticleSystem GetBlockEffect(BlockEffectType bType)
    {
        if (bType == BlockEffectType.Metal)
        {
            return blockEffectPrefabs.metal;
        }
        return null;
    }
}
