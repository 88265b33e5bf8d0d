/*
 * Villager job type with no behavior beyond the base VillagerJob.
 */
using UnityEngine;

public class VillagerJobBuilder : VillagerJob {
  
}
