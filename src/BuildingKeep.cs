/*
 * The keep registers itself with the town manager on start if none is recorded yet, so the first
 * keep to start is the one kept. A hit on the keep flashes the keep status panel when that panel
 * exists.
 */
using UnityEngine;

public class BuildingKeep : Building
{
    public SkinnedMeshRenderer flagModel;

    public override void Start()
    {
        base.Start();

        if (TownManager.instance.keep == null)
            TownManager.instance.keep = this;
    }

    public override void Update()
    {
        base.Update();
    }

    public override void PlaceBuilding(WorldMapTile tile, bool effects = false)
    {
        base.PlaceBuilding(tile, effects);
    }

    public override void OnBuildingHit(Character attacker)
    {
        if (GUIKeepStatusPanel.instance != null)
            GUIKeepStatusPanel.instance.DamageFlash();
    }
}
