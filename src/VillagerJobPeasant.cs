/*
 * Declares a villager job that adds nothing to the VillagerJob base class.
 */
using UnityEngine;

public class VillagerJobPeasant : VillagerJob {
    

}
