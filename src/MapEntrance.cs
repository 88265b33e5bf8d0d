/*
 * Adds each map entrance to the entity manager's entrance list when Start runs; Awake first caches
 * the object's own collider, and the trigger callback does nothing.
 */
using UnityEngine;

public class MapEntrance : MonoBehaviour {

    public Collider entranceCollider;

    public bool allowEnemyReinforcement = true;

    public MapEntrance()
    {

    }

    // Use this for initialization
    void Awake()
    {
        entranceCollider = this.gameObject.GetComponent<Collider>();
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }

    private void Init()
    {
        // The Contains check stops a repeated Init from adding a duplicate.
        if (EntityManager.instance != null && !EntityManager.instance.mapEntrances.Contains(this))
        {
            EntityManager.instance.mapEntrances.Add(this);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        
    }
}
