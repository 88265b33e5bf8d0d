/*
 * Colours one tile highlight for its building, using the placed, invalid or valid colour from the
 * control manager. It does nothing until the building, tile and renderer are all assigned.
 */
using UnityEngine;

public class BuildingGridHighlight : MonoBehaviour
{
    public Building building;
    public WorldMapTile tile;
    public Renderer highlightRend;

    public void UpdateHighlight()
    {
        if (building == null || tile == null || highlightRend == null)
            return;

        // The placement check runs only for unplaced buildings. The tile is invalid when it fails
        // CanPlaceOnTile or the building fails its construction requirements.
        if (building.status.placed)
            highlightRend.material.color = ControlManager.instance.buildPlaced;
        else if (!building.buildingScript.CanPlaceOnTile(tile) || !building.meetsConstructionRequirements)
            highlightRend.material.color = ControlManager.instance.buildInvalid;
        else
            highlightRend.material.color = ControlManager.instance.buildValid;

        var pos = highlightRend.transform.position;

        if (building.status.placed)
            highlightRend.transform.position = new Vector3(pos.x, pos.y - 0.1f, pos.z);
    }
}
