/*
 * Builds the manual's squad list once at start. It spawns one element per entry in squads under
 * elementHolder and fills each one through UpdateElement.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManualSquadListPanel : MonoBehaviour
{
    public Transform elementHolder;
    public GUIManualSquadElement elementPrefab;
    public List<GUIManualSquadElement> allElements = new List<GUIManualSquadElement>();

    public List<Squad> squads = new List<Squad>();

    void Start()
    {
        RefreshElements();
    }

    void RefreshElements()
    {
        // Tracked elements are destroyed before the prefab and holder are checked, so a missing
        // prefab still leaves allElements empty.
        ClearElements();

        if (elementPrefab == null || elementHolder == null)
        {
            return;
        }

        foreach(Squad squad in squads)
        {
            // A null entry in squads still gets a tile, which UpdateElement then leaves unfilled.
            GUIManualSquadElement element = (GUIManualSquadElement)Instantiate(elementPrefab, elementHolder);
            element.squad = squad;
            element.UpdateElement();
        }
    }

    void ClearElements()
    {
        foreach (GUIManualSquadElement element in allElements)
        {
            if(element != null)
            {
                Destroy(element.gameObject);
            }
        }

        allElements.Clear();
    }
}
