using UnityEngine;

public class BuildingRoad : Building
{
	/// <summary>
	/// A null tile does nothing, including no effect and no sound.
	/// </summary>
	public override void PlaceBuilding(WorldMapTile tile, bool effects = false)
	{
		if (tile == null)
		{
			return;
		}

		//Set this tile to have a road
		tile.hasRoad = true;
		tile.UpdateRoad();
		tile.ClearResourceDeposit(true);

		//Update the roads around it
		foreach (WorldMapTile otherTile in WorldMapManager.instance.GetTilesAround(tile, 1, false))
		{
			// Neighbours update after hasRoad is set on this tile, so their road shapes can join
			// to the new road.
			otherTile.UpdateRoad();
		}
		RefreshGridHighlight();

		//Effects
		if (effects)
		{
			if (Global.instance.effects.placeBuildingEffect)
			{
				Instantiate(Global.instance.effects.placeBuildingEffect, tile.position, Quaternion.identity);
			}

			//Audio
			SoundManager.Play2DSound("PlaceBuilding");
		}
	}
}
