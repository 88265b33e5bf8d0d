/*
 * Each frame eases a 0-to-1 blend toward whether InvasionManager reports an attack in progress,
 * and lerps the sun's color and intensity by that blend. When the attack state flips, birds are
 * removed as an attack starts and refilled over random inland tiles once it ends. InstantSet and
 * Reset jump straight to a state with no fade, and they also set wasAttack so the next Update does
 * not treat the jump as a change. A second copy destroys its whole object, leaving the first as
 * the instance across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

// Birds over the land and the peace/attack light mood.
public class EnvironmentManager : MonoBehaviour
{
    public static EnvironmentManager instance;

    public List<GameObject> birdPrefabs = new List<GameObject>();
    public int maxBirds = 10;
    public Vector2 birdHeight = new Vector2(20, 40);
    /// <summary>
    /// Birds spawned here and parented to this object. Entries turn null when a bird is destroyed
    /// elsewhere, so the fill purges them before counting.
    /// </summary>
    List<GameObject> birds = new List<GameObject>();

    public Light sun;
    public Color peaceColor = Color.white;
    public Color attackColor = new Color(1f, 0.6f, 0.5f);
    public float peaceIntensity = 1f;
    public float attackIntensity = 0.7f;
    public float transitionSpeed = 0.5f;

    // 0 = peace, 1 = attack.
    float attackBlend;
    bool wasAttack;

    void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        bool attack = InvasionManager.instance != null && InvasionManager.instance.attackInProgress;
        // MoveTowards moves at most transitionSpeed per second of game time; at 0.5, a full switch
        // from peace to attack takes 2 seconds.
        attackBlend = Mathf.MoveTowards(attackBlend, attack ? 1f : 0f, transitionSpeed * TimeManager.deltaTime);
        ApplyLight();
        if (attack != wasAttack)
        {
            wasAttack = attack;
            if (attack)
            {
                ClearBirds();
            }
            else
            {
                SpawnBirdsFillInland();
            }
        }
    }

    public void SpawnBirdsFillInland()
    {
        birds.RemoveAll(obj => obj == null);
        if (birdPrefabs.Count <= 0 || WorldMapManager.instance == null)
        {
            return;
        }
        List<WorldMapTile> inland = WorldMapManager.instance.allTiles.FindAll(t => t != null && !t.isWater && !t.hasCliff && !t.isBorderTile);
        if (inland.Count <= 0)
        {
            return;
        }
        // Tops up to maxBirds rather than adding maxBirds: with 4 live birds and a cap of 10, six
        // are spawned. A null prefab pick ends the fill early.
        while (birds.Count < maxBirds)
        {
            GameObject prefab = birdPrefabs[Random.Range(0, birdPrefabs.Count)];
            if (prefab == null)
            {
                break;
            }
            WorldMapTile tile = inland[Random.Range(0, inland.Count)];
            Vector3 pos = tile.position + Vector3.up * Random.Range(birdHeight.x, birdHeight.y);
            birds.Add(Instantiate(prefab, pos, Quaternion.Euler(0, Random.Range(0f, 360f), 0), transform));
        }
    }

    public void InstantSet(bool attack)
    {
        attackBlend = attack ? 1f : 0f;
        wasAttack = attack;
        ApplyLight();
        if (attack)
        {
            ClearBirds();
        }
    }

    /// <summary>
    /// Leaves the land with no birds. They return only when Update sees an attack end or when
    /// SpawnBirdsFillInland is called.
    /// </summary>
    public void Reset()
    {
        ClearBirds();
        InstantSet(false);
    }

    void ClearBirds()
    {
        foreach (GameObject bird in birds)
        {
            if (bird != null)
            {
                Destroy(bird);
            }
        }
        birds.Clear();
    }

    void ApplyLight()
    {
        if (sun == null)
        {
            return;
        }
        sun.color = Color.Lerp(peaceColor, attackColor, attackBlend);
        sun.intensity = Mathf.Lerp(peaceIntensity, attackIntensity, attackBlend);
    }
}
