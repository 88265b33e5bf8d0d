/*
 * Holds the town's save data: GetData copies the town's resources and turns its reward items and
 * garrison squads into ID lists. LoadData writes them back through the matching list-from-ID
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TownLaborManager : MonoBehaviour {
    
}

[System.Serializable]
public class TownStats {
    public int goldIncome;
    public int goldUpkeepBuilding;
    public int goldUpkeepMilitary;
    public int goldTax;
    public int goldBaseIncome;
}

[System.Serializable]
public class TownSaveData {
    public ResourceData resources;
    public int maxActiveSquads;

    public List<string> rewardList = new List<string>();
    public List<string> keepGarrison = new List<string>();

    public static TownSaveData GetData() {
        TownSaveData data = new TownSaveData();

        TownManager man = TownManager.instance;
        data.resources = man.resources;

        //Get the ids first
        data.rewardList = (LordItem.GenerateItemIDList(man.rewardList));
        data.keepGarrison = (Squad.GenerateIDListFromSquad(man.keepGarrison));

        // With no entity manager the saved limit stays at the default 0, which a later load raises
        // to 15.
        if(EntityManager.instance) {
            data.maxActiveSquads = EntityManager.instance.maxActiveSquads;
        }

        return data;
    }

    public void LoadData() {
        TownManager man = TownManager.instance;
        man.resources = resources;

        //Load up the lists
        man.rewardList = LordItem.GenerateItemListFromID(rewardList);
        man.keepGarrison = Squad.GenerateSquadListFromID(keepGarrison);

        if (EntityManager.instance) {
            EntityManager.instance.maxActiveSquads = maxActiveSquads;

            //Old game saves will need to be updated to the new squad limit
            if (EntityManager.instance.maxActiveSquads < 10) {
                EntityManager.instance.maxActiveSquads = 15;
            }
        }
    }
}
