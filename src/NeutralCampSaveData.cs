/*
 * Holds a serializable snapshot of a neutral camp: its ID, stats, placement, deploy flag and
 * living defenders. GetData captures the snapshot from a live camp. LoadCamp rebuilds a camp from
 * the prefab looked up by ID, then respawns and restores each saved defender before initializing
 * the camp.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NeutralCampStats
{
    public int defenderCount = 0;
    public ResourceType rewardType;
    public int rewardAmount = 0;
    // Percent from 0-1 that represent how much health the camp defenders have.
    public float defenderHealthPercent = 1;
} 

[System.Serializable]
public class NeutralCampSaveData
{
    public string ID;
    public NeutralCampStats stats;
    public bool deploy;
    public VectorData pos;
    public QuaternionData rot;
    public List<CharacterSaveData> defenderData = new List<CharacterSaveData>();

    // Get the data of a camp
    public static NeutralCampSaveData GetData(NeutralCamp camp)
    {
        if (camp == null)
        {
            return null;
        }
        NeutralCampSaveData data = new NeutralCampSaveData();
        data.ID = camp.ID;
        // Assigns the same stats object rather than a copy, so the snapshot reflects later changes
        // to the camp until it is serialized.
        data.stats = camp.stats;
        data.pos = VectorData.GetData(camp.myTransform.position);
        data.rot = QuaternionData.GetData(camp.myTransform.rotation);
        data.deploy = camp.deploy;
        foreach (Character defender in camp.defenders)
        {
            // Dead or destroyed defenders are skipped, so only living ones are restored on load.
            if (defender == null || defender.status.isAlive == false)
            {
                continue;
            }
            data.defenderData.Add(CharacterSaveData.GetData(defender));
        }
        return data;
    }

    public NeutralCamp LoadCamp()
    {
        // A camp saved with no defenders is not rebuilt, and the caller gets null, as it does for
        // an unknown ID.
        if (stats.defenderCount <= 0)
        {
            return null;
        }
        NeutralCamp prefab = Global.instance.buildings.GetNeutralCamp(ID);
        if (prefab == null)
        {
            return null;
        }
        NeutralCamp camp = GameObject.Instantiate(prefab, VectorData.GetVector(pos), QuaternionData.GetQuaternion(rot));
        camp.isLoaded = true;
        camp.stats = stats;
        foreach (CharacterSaveData saveData in defenderData)
        {
            if (saveData == null)
            {
                continue;
            }
            Character newDefender = camp.SpawnDefender();
            newDefender.isLoaded = true;
            newDefender.charAI.WarpToPosition(VectorData.GetVector(saveData.position));
            CharacterSaveData.ApplyData(newDefender, saveData);
        }
        // Init and the target update run only after every saved defender has been spawned,
        // positioned and given its saved data.
        camp.Init();
        camp.UpdateAvailalbeTargets();
        return camp;
    }
}
