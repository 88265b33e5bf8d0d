using UnityEngine;
using System.Collections.Generic;

public class SelectionIndicator : MonoBehaviour {

	private Building prevSelectedBuilding;
	public TilingTile selectedBuildingIndicatorTiles; //Tiling object data
	private List<GameObject> spawnedSelectedBuildingIndicatorTiles;
	
	private Building prevHoverBuilding;
	public GameObject hoverBuildingIndicatorTilePrefab;
	public TilingTile hoverBuildingIndicatorTiles; //Tiling object data
	private List<GameObject> spawnedHoverBuildingIndicatorTiles = new List<GameObject>();

	public Transform objectHolder; //Object holder

	public Transform hoverTileIndicator;

	// Use this for initialization
	private void Start () { 

	}

	//Use this for awake void
	private void Awake(){

	}
	
	// Update is called once per frame
	private void Update () {
		HoverTileIndicatorLogic(); //indicate hovered tile
		HoverBuildingIndicatorLogic(); //indicate hovered building
	}

	//======================================================================================================================================================
	//	HOVER TILE
	//======================================================================================================================================================
	//highlight hovered tile indicator
	private void HoverTileIndicatorLogic(){
		if(hoverTileIndicator == null){
			return;
		}
		
		// The tile highlight shows only in tactical mode when nothing else is hovered, being
		// built, box-selected or cast, and not in battle tester mode.
		if(ControlManager.instance.hoverTile != null && ControlManager.instance.controlMode == ControlMode.TacticalMode 
		   && ControlManager.instance.currentConstructBuilding == null && ControlManager.instance.hoverBuilding == null
		   && !ControlManager.instance.isBoxSelecting && ControlManager.instance.castAbility == null && ControlManager.instance.hoverNeutralCamp == null
		   && !GameManager.instance.battleTesterMode){
			hoverTileIndicator.gameObject.SetActive(true);
			hoverTileIndicator.position = ControlManager.instance.hoverTile.position;
		}else{
			hoverTileIndicator.gameObject.SetActive(false);
		}
	}

	//======================================================================================================================================================
	//	HOVER BUILDING
	//======================================================================================================================================================
	//highlight hovered building indicator
	private void HoverBuildingIndicatorLogic(){
		//Spawn selected building indicators
		if(prevHoverBuilding != ControlManager.instance.hoverBuilding){
			SpawnSelectedBuildingIndicators(ControlManager.instance.hoverBuilding);
			prevHoverBuilding = ControlManager.instance.hoverBuilding;
		}

		//Clear hover tiles if building is null
		if(ControlManager.instance.hoverBuilding == null){
			ClearSpawnedHoverBuildingTiles();
		}
	}

	//======================================================================================================================================================
	//	SPAWN HOVER BUILDING INDICATORS
	//======================================================================================================================================================
	//Spawn selected building indicators
	private void SpawnSelectedBuildingIndicators(Building building){
		//Clear previous spawned
		ClearSpawnedHoverBuildingTiles();

		//Bail
		if(building == null || hoverBuildingIndicatorTilePrefab == null){
			return;
		}

		//Spawn indicator tiles at each of these tiles
		foreach(WorldMapTile tile in building.occupyingTiles){
			//Get tile directions
			List<TileDirection> tileDirections = new List<TileDirection>();
			// Collects the directions whose neighbour is missing or outside the building, i.e. its
			// outer edges; a one-tile building collects every direction.
			foreach (TileDirection dir in System.Enum.GetValues(typeof(TileDirection))){
				WorldMapTile checkTile = tile.GetTileInDirection(dir);
				
				if(checkTile == null || !building.occupyingTiles.Contains(checkTile)){
					tileDirections.Add(dir);
				}
			}
			
			//Get tile prefab
			GameObject tilePrefab = hoverBuildingIndicatorTiles.GetTileFromValue(TilingTile.GetTileValue(tileDirections));
			
			//Spawn and place tile
			if(tilePrefab != null){
				// Spawned tiles are parented under objectHolder.
				GameObject spawnedTile = Instantiate(tilePrefab, objectHolder) as GameObject;
				spawnedTile.transform.position = tile.position;
				spawnedHoverBuildingIndicatorTiles.Add(spawnedTile);
			}
		}
	}

	//Clear spawned hover building tiles
	private void ClearSpawnedHoverBuildingTiles(){
		foreach(GameObject spawn in spawnedHoverBuildingIndicatorTiles){
			// Skips entries whose objects were already destroyed.
			if(spawn != null){
				Destroy(spawn);
			}
		}
		
		spawnedHoverBuildingIndicatorTiles.Clear();
	}
}
