/*
 * Copies InvasionManager's wave state into serializable fields, and LoadData writes it back.
 * Squads are kept as strings: the unspawned force as a list of prefab IDs, the boss as its
 * squadID, and the live invaders as unique IDs so they can be flagged again.
 */
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class InvasionSaveData
{
    public int currentWave;
    public DifficultyLevel difficulty;
    public bool endlessMode;
    public bool attackInProgress;
    public string currentBossID;
    public List<string> invasionForceIDs = new List<string>();
    // SquadSaveData does not keep isInvader, so live invaders are listed here.
    public List<string> invaderUniqueIDs = new List<string>();

    public static InvasionSaveData GetData()
    {
        InvasionManager man = InvasionManager.instance;
        InvasionSaveData data = new InvasionSaveData();

        data.currentWave = man.currentWave;
        data.difficulty = man.difficulty;
        data.endlessMode = man.endlessMode;
        data.attackInProgress = man.attackInProgress;
        // A missing boss saves as null, and LoadData reads null or empty back as no boss.
        data.currentBossID = man.currentBoss != null ? man.currentBoss.squadID : null;
        data.invasionForceIDs = Squad.GenerateIDListFromSquad(man.invasionForce);
        data.invaderUniqueIDs = EntityManager.instance.allSquads.Where(s => s != null && s.isInvader).Select(s => s.uniqueID).ToList();

        return data;
    }

    /// <summary>
    /// Runs after squads are loaded, so the invaders can be found by their unique IDs.
    /// </summary>
    public void LoadData()
    {
        InvasionManager man = InvasionManager.instance;

        man.currentWave = currentWave;
        man.difficulty = difficulty;
        man.endlessMode = endlessMode;
        // A wave saved mid-attack resumes as running; InvasionManager picks a fresh entrance on
        // its next tick.
        man.attackInProgress = attackInProgress;
        // An ID not found in the squad prefabs leaves the boss null.
        man.currentBoss = string.IsNullOrEmpty(currentBossID) ? null : Global.instance.characters.GetSquad(currentBossID);
        man.invasionForce = Squad.GenerateSquadListFromID(invasionForceIDs);

        // A null list is treated as empty, and IDs that match no loaded squad are skipped.
        foreach (string id in invaderUniqueIDs ?? new List<string>())
        {
            Squad squad = EntityManager.instance.GetSquadByID(id);
            if (squad != null) squad.isInvader = true;
        }
    }
}
