/*
 * Describes one research entry: name, description, icon, cost and time. Applying it adds its ID
 * once to ResearchManager's completed list, skipping entries whose ID is empty.
 */
using System;
using UnityEngine;

public class ResearchData : MonoBehaviour {

    // ResearchData is also used as blueprint/template for actual research

    public string ID;
    public string researchName;
    public string description;
    public Sprite icon;

    public ResourceData cost;
    public float researchTime;


    public virtual void ApplyResearch() {

        if (ID != string.Empty && !ResearchManager.instance.completedResearch.Contains(ID)) {
            ResearchManager.instance.completedResearch.Add(ID);
        }
        Debug.Log("APPLY RESEARCH");
    }

}
