/*
 * Reads cheat keys each frame while cheats are enabled. C adds resources for the hovered GUI item
 * and Delete kills the hovered squad. With devTools set, further keys pause, hide the UI or the
 * player's squad, send bosses at the player, reset cooldowns, clear the invasion force and spawn
 * trees on the hovered tile.
 */
using UnityEngine;

public class CheatManager : MonoBehaviour {

	public bool devTools;

	//Update
	private void Update () {
		if(!GameManager.instance.enableCheats){
			return;
		}

		ResourceLogic();

		//Kill squad hover object
		if(Input.GetKeyDown(KeyCode.Delete) && ControlManager.instance.hoverSquad != null){
			ControlManager.instance.hoverSquad.KillSquad();
		}

		//Do dev tools
		if(devTools){
			//Pause
			if(Input.GetKeyDown(KeyCode.P)){
				TimeManager.instance.devPause = !TimeManager.instance.devPause;
			}

			//hide ui
			if(Input.GetKeyDown(KeyCode.L)){
				GameGUI.instance.canvas.enabled = !GameGUI.instance.canvas.enabled;
			}

			//hide my squad
			if(Input.GetKeyDown(KeyCode.K) && EntityManager.instance.player != null && EntityManager.instance.player.squad != null){
				foreach(Character c in EntityManager.instance.player.squad.troops){
					// Each troop's active state is flipped on its own, so a second press shows
					// them again.
					c.gameObject.SetActive(!c.gameObject.activeInHierarchy);
				}
			}
			
			//target boss at hero
			if(Input.GetKeyDown(KeyCode.B) && EntityManager.instance.player != null){
				foreach(Character c in EntityManager.instance.allCharacters){
					if(c.traits.isBoss){
						// Every boss in the scene gets the player as its AI target.
						c.charAI.target = EntityManager.instance.player;
					}
				}
			}
			
			//Reset hero skill cooldowns
			if(Input.GetKeyDown(KeyCode.V) && EntityManager.instance.player != null){
				Character c = EntityManager.instance.player;
				
				//Reset cooldown
				if(c.playerControl){
					c.playerControl.specialAttack1.cooldown = 0f;
					c.playerControl.specialAttack2.cooldown = 0f;
				}
				
				//Reset ability cooldown
				if(c.equipment.ability != null){
					c.equipment.ability.cooldown = 0f;
				}
			}

			//Destroy invasion enemies
			if(Input.GetKeyDown(KeyCode.M)){
				// Flags the attack as in progress while emptying the invasion force list.
				InvasionManager.instance.attackInProgress = true;
				InvasionManager.instance.invasionForce.Clear();
			}
			
			//Spawn trees
			if(Input.GetKeyDown(KeyCode.T) && ControlManager.instance.hoverTile != null){
				WorldMapTile tile = ControlManager.instance.hoverTile;
				bool doSpawn = true;
				// Trees go only onto empty tiles unless Left Shift is held, which places them over
				// existing content.
				if(!Input.GetKey(KeyCode.LeftShift) && !tile.IsEmpty()){
					doSpawn = false;
				}
				
				if(doSpawn){
					ResourceDeposit treePrefab = Global.instance.items.resourceDepositPrefabs.GetPrefab(ResourceDepositType.Trees);
					if(treePrefab){
						tile.resourceDeposit = treePrefab.CloneAndPlace(tile, true, false);
					}
				}
			}
		}
	}

	//Resource logic
	private void ResourceLogic(){
		//Add resources
		if(Input.GetKeyDown(KeyCode.C)){	
			GUIResourceInfo guiRes = null;
			if(GameGUI.instance.hoverObject != null){
				guiRes = GameGUI.instance.hoverObject.GetComponent<GUIResourceInfo>();
			}
			
			// The gold label is matched by object name and gives 1000 gold; any other hovered item
			// with GUIResourceInfo gives 50 of its own resource type.
			if(GameGUI.instance.hoverObject != null && GameGUI.instance.hoverObject.name == "GoldInfo"){
				TownManager.instance.resources.AddResource(ResourceType.Gold, 1000);
			}else if(guiRes != null){
				TownManager.instance.resources.AddResource(guiRes.resourceType, 50);
			}
		}
	}

}
