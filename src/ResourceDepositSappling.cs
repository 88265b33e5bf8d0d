/*
 * Sapling deposit that grows through levels 0, 1 and 2, showing the matching entry of
 * growthModels. At 5 percent per TimeManager second, each level takes 20 seconds. The third
 * advance replaces the sapling with a tree from the global prefabs on the same tile, about 60
 * seconds after level 0 for a new sapling.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceDepositSappling : ResourceDeposit {

    // GROWTH
    private const float growthSpeed = 5.0f;  // growth percent per second

    // MODEL
    public List<GameObject> growthModels = new List<GameObject>();

    // * METHODS *

    public override void Start() {

        base.Start();
    }

    private void Update() {
        GrowthLogic();
    }

    public override void Place(WorldMapTile tile) {
        base.Place(tile);

        // New saplings start at level 0, while loaded ones keep their saved level.
        if (!isLoaded) {
            growthLevel = 0;
        }

        SetGrowthModel(growthLevel);
    }

    // * GROWTH LOGIC *
    private void GrowthLogic() {
        growthProgress += growthSpeed * TimeManager.deltaTime;
        // Progress resets to 0 after each advance, so any overshoot past 100 is dropped.
        if (growthProgress >= 100) {
            AdvanceGrowth();
        }
    }

    private void AdvanceGrowth() {
        growthLevel++;
        // A level above 2 means the last growth model has been passed.
        if (growthLevel > 2) {
            TurnIntoTree();
        }
        else {
            SetGrowthModel(growthLevel);
        }
        growthProgress = 0;
    }

    // * MODEL *
    private void SetGrowthModel(int level) {
        HideModels();
        // Levels with no matching entry leave every model hidden.
        if (growthModels.Count > level && growthModels[level] != null) {
            growthModels[level].SetActive(true);
        }
    }

    private void HideModels() {
        foreach (GameObject model in growthModels) {
            if (model) {
                model.gameObject.SetActive(false);
            }
        }
    }

    private void TurnIntoTree() {

        ResourceDeposit spawnedTree = null;
        if (Global.instance.items.resourceDepositPrefabs.trees != null) {
            spawnedTree = Global.instance.items.resourceDepositPrefabs.trees.CloneAndPlace(tile);
        }

        if (spawnedTree) {
            spawnedTree.transform.position = transform.position;
            spawnedTree.transform.rotation = transform.rotation;
        }

        // The new tree's Place has already destroyed this sapling and taken over the tile link, so
        // DestroyDeposit leaves the tile pointing at the tree.
        DestroyDeposit();
    }

}
