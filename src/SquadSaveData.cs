/*
 * A serializable snapshot of a squad and its troops. GetData copies a live Squad into the
 * snapshot. LoadSquad spawns a new Squad from the prefab named by squadID, restores its stats,
 * respawns every saved troop in order, and registers the squad with EntityManager. LoadCommandData
 * is a second pass: call it only after LoadSquad has run for every squad, so that references by ID
 * can be resolved.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SquadSaveData {

	public string squadID;
	public string uniqueID;
    public int reinforcementAmount;
    public float reinforcementProgress;
    public int selectionGroup;
    public Team team;
    public float veterancyExperience;
    public SquadVeterancyRank veterancyRank;
    public int killCount;
    public float rangedVolleyTimer;
    public string invaderAttackGoal;
    public float invaderAttackDelay;


    public VectorData position;
    public QuaternionData rotation;
    public bool lordSquad;
    public SquadCommandData commandData;

    public List<CharacterSaveData> troops = new List<CharacterSaveData>();

    public static SquadSaveData GetData(Squad squad) {
        // A null squad yields a null snapshot, and null troops are skipped, so the troops list
        // holds only live characters.
        if (squad == null) return null;

        SquadSaveData newSquadData = new SquadSaveData();
        newSquadData.team = squad.team;
        newSquadData.squadID = squad.squadID;
        newSquadData.uniqueID = squad.uniqueID;
        foreach(Character character in squad.troops) {
            if (character == null) continue;
            newSquadData.troops.Add(CharacterSaveData.GetData(character));
            
        }
        newSquadData.reinforcementAmount = squad.reinforcementData.amount;
        newSquadData.reinforcementProgress = squad.reinforcementData.progress;
        newSquadData.veterancyExperience = squad.stats.veterancyExperience;
        newSquadData.veterancyRank = squad.stats.veterancyRank;
        newSquadData.killCount = squad.stats.kills;
        newSquadData.selectionGroup = squad.stats.selectionGroup;

        newSquadData.rangedVolleyTimer = squad.rangedVolleyTimer;
        // The attack goal is stored as the building's ID and is left unset when the squad has no
        // goal.
        if (squad.invaderAttackGoal != null) newSquadData.invaderAttackGoal = squad.invaderAttackGoal.ID;
        newSquadData.invaderAttackDelay = squad.invaderAttackDelay;


        newSquadData.position = VectorData.GetData(squad.transform.position);
        newSquadData.rotation = QuaternionData.GetData(squad.transform.rotation);
        // Lord status is stored as a flag, and LoadSquad re-registers it with TownManager.
        if (TownManager.instance.lordSquad == squad) {
            newSquadData.lordSquad = true;
        }
        newSquadData.commandData = SquadCommandData.GetData(squad.command);
        return newSquadData;
    }

    public Squad LoadSquad() {
        // A snapshot with no troops, or whose squadID no longer matches a prefab, loads as null
        // and spawns nothing.
        if(troops.Count <= 0) {
            return null;
        }

        Squad squadPrefab = Global.instance.characters.GetSquad(squadID);
        if(squadPrefab == null) {
            return null;
        }

        // The prefab is instantiated at the saved position and rotation; isLoaded is set so the
        // squad can tell it came from a save.
        Squad squad = MonoBehaviour.Instantiate<Squad>(squadPrefab, VectorData.GetVector(position), QuaternionData.GetQuaternion(rotation));
        squad.isLoaded = true;
        squad.uniqueID = uniqueID;
        squad.team = team;
        squad.reinforcementData.amount = reinforcementAmount;
        squad.reinforcementData.progress = reinforcementProgress;
        squad.stats.veterancyExperience = veterancyExperience;
        squad.stats.veterancyRank = veterancyRank;
        squad.stats.kills = killCount;
        squad.rangedVolleyTimer = rangedVolleyTimer;

        squad.stats.selectionGroup = selectionGroup;
        if(invaderAttackGoal != string.Empty) {
            // The goal building is looked up by ID, so buildings should be loaded before squads
            // for the lookup to find it.
            squad.invaderAttackGoal = EntityManager.instance.GetBuildingByID(invaderAttackGoal);
        }
        squad.invaderAttackDelay = invaderAttackDelay;


        bool firstTroop = true;
        foreach(CharacterSaveData data in troops) {
            // Spawn the leader
            bool leader = false;
            // Only the first saved troop can be the leader, and only when the prefab has a
            // captainFab.
            if(squad.captainFab != null) {
                if(firstTroop) leader = true;
            }
            
            Character summonTypePrefab = null;
            if(data.isSummon) {
                // Summoned troops respawn from the character prefab stored in typeID; other troops
                // use the squad's default spawn.
                summonTypePrefab = Global.instance.characters.GetCharacter(data.typeID);
            }
            Character character = squad.SpawnTroop(false, leader, false, summonTypePrefab);
            if(character) character.isLoaded = true;
            // Saved per-character data is applied after spawning, overwriting what SpawnTroop set
            // up.
            if(character) CharacterSaveData.ApplyData(character, data);
            firstTroop = false;
        }

        if(lordSquad) {
            TownManager.instance.lordSquad = squad;
        }
        squad.UpdateLeader();
        // The Contains check keeps the squad from being added to allSquads twice.
        if (EntityManager.instance != null && !EntityManager.instance.allSquads.Contains(squad))
        {
            EntityManager.instance.allSquads.Add(squad);
        }
        return squad;
    }


    public void LoadCommandData()
    {
        // Post-load, once everything is spawned in, use this to
        // link entities in the command data (Like a squad that's being charged at)
        // To an actual instance of the squad, not an ID
        // But that instance can't be found until all squads are finished loading
        if (commandData == null) return;
        // The squad is found by uniqueID, which LoadSquad restored, so it must have run for this
        // snapshot first.
        Squad squad = EntityManager.instance.GetSquadByID(uniqueID);
        if (squad == null) return;
        squad.command.LoadData(commandData);
    }
}
