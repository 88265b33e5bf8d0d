/*
 * While playing, launches a firework at a random point within spawnRadius of a center after random
 * real-time intervals, and drops it onto the active terrain's surface when there is one. Play
 * resets the timers so the first launch comes on the next frame. Stop halts spawning and destroys
 * any launched fireworks still alive. GetRandomExplosion picks a non-null explosion prefab from
 * the current instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Victory celebration: launches fireworks around the keep until stopped.
/// </summary>
public class FireworkSpawner : MonoBehaviour
{
    public static FireworkSpawner instance;

    public Firework fireworkPrefab;
    public List<GameObject> explosionPrefabs = new List<GameObject>();
    public Vector2 spawnDelay = new Vector2(0.2f, 0.8f);
    public float spawnRadius = 30f;
    public float duration = 0f; // 0 = until Stop
    public Transform spawnCenter;

    bool playing;
    float spawnTimer;
    float playTime;
    List<Firework> spawned = new List<Firework>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>
    /// Real time, since game time may be paused behind the debrief.
    /// </summary>
    void Update()
    {
        if (!playing) return;

        playTime += Time.deltaTime;
        // When duration runs out, spawning just stops. Unlike Stop, this leaves fireworks already
        // in flight.
        if (duration > 0 && playTime >= duration)
        {
            playing = false;
            return;
        }

        spawnTimer -= Time.deltaTime;
        if (spawnTimer > 0) return;
        // The next delay is drawn before the prefab check, so a missing prefab is still checked
        // only once per interval.
        spawnTimer = Random.Range(spawnDelay.x, spawnDelay.y);
        if (fireworkPrefab == null) return;

        Vector3 center = GetCenter();
        // The offset is uniform within the disc and is laid on the XZ plane around the center.
        Vector2 r = Random.insideUnitCircle * spawnRadius;
        Vector3 pos = new Vector3(center.x + r.x, center.y, center.z + r.y);
        Terrain terrain = Terrain.activeTerrain;
        // SampleHeight is relative to the terrain's origin, so the terrain's world y is added.
        if (terrain) pos.y = terrain.SampleHeight(pos) + terrain.GetPosition().y;

        spawned.RemoveAll(f => f == null);
        spawned.Add(Instantiate(fireworkPrefab, pos, Quaternion.identity));
    }

    Vector3 GetCenter()
    {
        // Center fallback order is the explicit spawnCenter, then the keep, then the camera
        // target, and finally this object.
        if (spawnCenter) return spawnCenter.position;
        if (TownManager.instance && TownManager.instance.keep) return TownManager.instance.keep.centerPosition;
        return CameraTacticalTarget.instance ? CameraTacticalTarget.instance.transform.position : transform.position;
    }

    public void Play()
    {
        playing = true;
        spawnTimer = 0;
        playTime = 0;
    }

    public void Stop()
    {
        playing = false;
        foreach (Firework f in spawned)
        {
            if (f) Destroy(f.gameObject);
        }
        spawned.Clear();
    }

    public static GameObject GetRandomExplosion()
    {
        if (instance == null) return null;
        List<GameObject> options = instance.explosionPrefabs.Where(e => e != null).ToList();
        return options.Count > 0 ? options[Random.Range(0, options.Count)] : null;
    }
}
