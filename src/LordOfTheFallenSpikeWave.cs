/*
 * Spawns a line of spikes one at a time. Every 0.12 seconds it takes the first remaining spawn
 * position and places a spike there at ground height with random yaw. It hands the spike the
 * character's team and hit source, then drops that position. The timer starts at zero, so the
 * first spike comes on the first frame, and the wave destroys itself once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class LordOfTheFallenSpikeWave : MonoBehaviour
{
    public Character character;
    public LordOfTheFallenSpike spikePrefab;
    public List<Transform> spawnPositions = new List<Transform>();
    /// <summary>
    /// Stored in Start and only tested for nonzero; the spike's custom origin reads the character's
    /// position at spawn time.
    /// </summary>
    Vector3 hitOrigin = Vector3.zero;

    float spawnTimer;
    const float spawnDelay = 0.12f;

    void Start()
    {
        if (character)
            hitOrigin = character.myTransform.position;
    }

    // Update is called once per frame
    void Update()
    {
        SpawnLogic();

        // Tested after SpawnLogic, so the last spike is placed before the wave removes itself.
        if (spawnPositions.Count <= 0)
            Destroy(gameObject);
    }

    void SpawnLogic()
    {
        if (spawnTimer > 0)
        {
            spawnTimer -= TimeManager.deltaTime;
        }
        else
        {
            SpawnSpike();
            spawnTimer = spawnDelay;
        }
    }

    void SpawnSpike()
    {
        if (spikePrefab == null || spawnPositions.Count <= 0)
            return;

        if (spawnPositions[0] != null)
        {
            Vector3 spawnPos = spawnPositions[0].position;
            // The spike is placed at y 0 whatever the height of its spawn marker.
            LordOfTheFallenSpike newSpike = Instantiate(spikePrefab, new Vector3(spawnPos.x, 0, spawnPos.z), Quaternion.identity) as LordOfTheFallenSpike;
            newSpike.transform.Rotate(new Vector3(0, 1, 0), Random.Range(0f, 360f));
            if (character != null && newSpike.explosion != null)
            {
                newSpike.explosion.hitData.character = character;
                newSpike.explosion.team = character.team;
                if (hitOrigin != Vector3.zero)
                {
                    newSpike.explosion.useCustomHitOrigin = true;
                    newSpike.explosion.customHitOrigin = character.myTransform.position;
                }
            }
        }

        // A null entry is still removed, so it only costs one tick of the timer.
        spawnPositions.RemoveAt(0);
    }
}
