using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BuildingWall : Building
{
	public TilingTile wallTiles;
	public GameObject wallModel;

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Rebuilds the wall model from its neighbours. The old model is destroyed before the checks,
	/// so a missing reference leaves no wall model at all.
	/// </summary>
	public override void UpdateWall()
	{
		//Delete old wall model
		if (wallModel)
		{
			Destroy(wallModel);
		}
		if (wallTiles == null || currentTile == null || buildingModel == null)
		{
			return;
		}

		//Find wall tiles
		List<TileDirection> wallDirections = new List<TileDirection>();
		foreach (TileDirection dir in System.Enum.GetValues(typeof(TileDirection)))
		{
			WorldMapTile tile = currentTile.GetTileInDirection(dir);
			//Skip invalid tiles and tiles with roads
			if (tile == null || tile.hasRoad == true)
			{
				continue;
			}

			//Found wall building
			if (tile.building && tile.building.isWall)
			{
				wallDirections.Add(dir);
			}
			//Found a cliff/rock?
			else if (tile.hasCliff || tile.isWater)
			{
				wallDirections.Add(dir);
			}
		}

		GameObject wallPrefab = wallTiles.GetTileFromDirections(wallDirections);
		if (wallPrefab)
		{
			wallModel = (GameObject)Instantiate(wallPrefab, buildingModel.transform);
			wallModel.transform.position = transform.position;
			wallModel.transform.rotation = transform.rotation;
			wallModel.SetActive(true);
		}

		if (wallModel)
		{
			attackColliders.AddRange(wallModel.GetComponentsInChildren<Collider>().ToList());
		}
		// Drops entries whose objects are gone. Destroy takes effect at the end of the frame, so
		// the previous model's colliders are only removed on a later call.
		attackColliders.RemoveAll(obj => obj == null);

		//Update nav mesh obstacles
		UpdateNavObstacles();
		EnableNavObstacles(true);
	}

	public override bool CanPlaceOnTile(WorldMapTile tile)
	{
		//Are we replacing wood wall with proper wall?
		bool result = base.CanPlaceOnTile(tile);
		// A stone wall may replace a wood wall even when the base check refuses the tile.
		if (typeReference == BuildingType.Wall)
		{
			//Check to see if tile has wood wall building
			if (tile.building != null && tile.building.typeReference == BuildingType.WallWood)
			{
				result = true;
			}
		}
		return result;
	}
}
