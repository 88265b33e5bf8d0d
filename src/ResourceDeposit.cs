/*
 * World-map resource deposit bound to a single tile. CloneAndPlace instantiates a copy, links it
 * to the tile through Place, picks a visual variant unless the deposit was loaded, and registers
 * it with EntityManager. Place and DestroyDeposit keep the tile's resourceDeposit link pointing at
 * the current deposit. Subclasses override Place, DepleteDeposit and Start to add growth or
 * felling behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceDeposit : MonoBehaviour {
    
    public ResourceDepositType depositType;
    public int resourceAmount;

    // GROWTH
    public float growthProgress;
    public int growthLevel;

    // BUILDING
    public bool canBeBuiltOn;
    public bool destroyOnBuild;
    public bool canBeCleared;

    // MODEL
    public GameObject model;
    public ResourceDepositModel modelScript;

    public List<GameObject> visualVariations = new List<GameObject>();
    /// <summary>
    /// Index into visualVariations, where -1 means not yet chosen; loaded deposits keep the value
    /// they were saved with.
    /// </summary>
    public int visualVariationIndex = -1;

    // TREES
    private TreeModel treeModel;

    // MINIMAP
    public Color minimapColor;

    // TILE
    public WorldMapTile tile;

    public bool isLoaded = false;


    /// <summary>
    /// The Contains check prevents a second entry for clones that CloneAndPlace has already
    /// registered.
    /// </summary>
    public virtual void Start() {
        if (!EntityManager.instance.allResourceDeposits.Contains(this)) {
            EntityManager.instance.allResourceDeposits.Add(this);
        }
    }
    
    /// <summary>
    /// Returns null for a null tile. The tile position decides where the clone goes, and the
    /// minimap refresh can be skipped when many deposits are placed at once.
    /// </summary>
    public virtual ResourceDeposit CloneAndPlace(WorldMapTile tile, bool updateMinimap = true, bool loaded = false) {
        if (tile == null) {
            return null;
        }

        ResourceDeposit spawnedDeposit = Instantiate(this, tile.position, Quaternion.identity) as ResourceDeposit;
        spawnedDeposit.Place(tile);
        spawnedDeposit.isLoaded = loaded;

        if (!loaded) {
            spawnedDeposit.InitializeVisualVariation();
        }

        if (WorldMapManager.instance.tileObjectHolder != null) {
            spawnedDeposit.transform.parent = WorldMapManager.instance.tileObjectHolder;
        }

        EntityManager.instance.allResourceDeposits.Add(spawnedDeposit);

        if (updateMinimap) {
            Minimap.instance.UpdateResourceMap();
        }

        return spawnedDeposit;
    }

    /// <summary>
    /// Any other deposit already linked to the tile is destroyed first, so a tile holds at most one
    /// deposit.
    /// </summary>
    public virtual void Place(WorldMapTile tile) {
        if (tile == null) {
            return;
        }

        // Destroy deposit that is on tile already
        if (tile.resourceDeposit != null && tile.resourceDeposit != this) {
            Destroy(tile.resourceDeposit.gameObject);
        }

        this.tile = tile;
        tile.resourceDeposit = this;
        transform.position = tile.position;
    }

    /// <summary>
    /// Does nothing with one or no variants. Otherwise it keeps the chosen variant and destroys the
    /// rest.
    /// </summary>
    public virtual GameObject InitializeVisualVariation() {
        if (visualVariations.Count <= 1) {
            return null;
        }

        if (!isLoaded && visualVariationIndex < 0) {
            visualVariationIndex = UnityEngine.Random.Range(0, visualVariations.Count);
        }

        // Falls back to 0 if a saved index exceeds the current list.
        if (visualVariationIndex > visualVariations.Count - 1) {
            visualVariationIndex = 0;
        }

        GameObject spawnedVariation = visualVariations[visualVariationIndex];
        foreach (GameObject variation in visualVariations) {
            if (variation != spawnedVariation) {
                Destroy(variation);
            }
        }

        // Without a model, the variant itself becomes the model. Otherwise it is parented under
        // the model and aligned with it, and only then is a tree's TreeModel looked up.
        if (model == null) {
            model = spawnedVariation;
        }
        else {
            spawnedVariation.transform.parent = model.transform;
            spawnedVariation.transform.position = model.transform.position;
            spawnedVariation.transform.rotation = model.transform.rotation;

            // Trees
            if (depositType == ResourceDepositType.Trees) {
                treeModel = spawnedVariation.GetComponent<TreeModel>();
            }
        }

        if (spawnedVariation) {
            spawnedVariation.gameObject.SetActive(true);
        }

        return spawnedVariation;
    }

    public void UpdateTreeModel() {
        if (treeModel) {
            treeModel.UpdateModel();
        }       
    }

    public void ShowModel(bool show = true) {
        if (model == null) {
            return;
        }
        model.gameObject.SetActive(show);
    }

    public virtual void BuiltOn() {
        if (destroyOnBuild) {
            DestroyDeposit();
        }
    }

    public virtual void DepleteDeposit() {
    }

    /// <summary>
    /// The tile link is cleared only if it still points here, so a deposit that has already
    /// replaced this one stays linked.
    /// </summary>
    public virtual void DestroyDeposit() {
        if (tile != null && tile.resourceDeposit == this) {
            tile.resourceDeposit = null;
        }
        Destroy(gameObject);
    }

    public virtual void OnDestroy() {
    }

    /// <summary>
    /// Unmatched types return just the prefix key.
    /// </summary>
    public static string GetResourceName(ResourceDepositType resourceType) {
        string baseID = "RESOURCE_DEPOSIT_";
        if (resourceType == ResourceDepositType.Trees) {
            baseID += "TREE";
        }
        else if (resourceType == ResourceDepositType.Stone) {
            baseID += "STONE";
        }
        else if (resourceType == ResourceDepositType.Iron) {
            baseID += "IRON";
        }
        else if (resourceType == ResourceDepositType.Sappling) {
            baseID += "SAPPLING";
        }
        return baseID;
    }

}
