/*
 * Model prefab data that housing copies onto its building after spawning: the entrance, harvest
 * positions, highlight renderer and attack colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingModel : MonoBehaviour
{
    //Models
    public Transform buildingEntrance;
    public List<Transform> harvestPositions = new List<Transform>();
    public MeshRenderer highlightRend;
    public List<Collider> attackColliders = new List<Collider>();
}
