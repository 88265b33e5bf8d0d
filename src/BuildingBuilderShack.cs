/*
 * A building type with no behaviour beyond the base building update.
 */
using UnityEngine;

public class BuildingBuilderShack : Building
{
    public override void Update()
    {
        base.Update();
    }
}
