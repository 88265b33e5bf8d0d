using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the invasion waves: builds each wave's force, spawns it at a map entrance when the player
/// starts the wave, ends the wave once every invader is gone, and moves stages, bosses and victory.
/// </summary>
public class InvasionManager : MonoBehaviour
{
    public static InvasionManager instance;

    public bool attackInProgress = false;
    public List<Squad> invasionForce = new List<Squad>(); // prefabs still to spawn
    public int currentWave = 1;
    public DifficultyLevel difficulty = DifficultyLevel.Medium;
    public bool endlessMode = false;
    public Squad currentBoss; // boss prefab of the current stage
    public float invasionUpdateTimer;

    //- GUI (under the persistent GameGUI)
    public GUIDifficultyIndicator difficultyIndicator;
    public GUIStageMessage stageMessage;
    public GUIStageEndMessage stageEndMessage;
    public GUIWaveTriggerMessage waveStartMessage;
    public GUIWaveTriggerMessage waveEndMessage;

    //- Data and tunables
    public List<Squad> invaderSquadPrefabs = new List<Squad>();
    public List<Squad> bossPrefabs = new List<Squad>();
    public int finalWave = 15;
    public float invasionUpdateDelay = 1f;
    public int squadsPerTick = 1;
    public float invaderRestTime = 5f;
    public float spawnRadius = 5f;

    bool entranceSet;
    Vector3 entrancePosition;
    MinimapMarker entranceMarker;
    List<Squad> pendingBosses = new List<Squad>(); // spawned bosses whose entrance sound is due

    //-

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Nothing else assigns it.
        if (stageMessage) GUIStageMessage.instance = stageMessage;
    }

    void Update()
    {
        GameManager gm = GameManager.instance;
        if (!gm.gameInProgress || gm.isLoading || gm.battleTesterMode || gm.gameEnded || gm.victoryInProgress)
        {
            return;
        }

        invasionUpdateTimer -= TimeManager.deltaTime;
        if (invasionUpdateTimer > 0) return;

        InvasionTick();
        invasionUpdateTimer = invasionUpdateDelay;
    }

    public void Reset()
    {
        attackInProgress = false;
        currentWave = 1;
        invasionForce.Clear();
        currentBoss = null;
        invasionUpdateTimer = 0;

        pendingBosses.Clear();
        entranceSet = false;
        DestroyEntranceMarker();

        if (stageMessage) stageMessage.Hide();
        if (stageEndMessage) stageEndMessage.Hide();
        if (waveStartMessage) waveStartMessage.Hide();
        if (waveEndMessage) waveEndMessage.Hide();
    }

    //- Force

    /// <summary>
    /// Difficulty is left out: Character and Squad already scale health by it.
    /// </summary>
    public void GenerateInvasionForce()
    {
        invasionForce.Clear();
        int w = currentWave;

        int count = Mathf.Clamp(2 + w, 1, 20);
        for (int i = 0; i < count; i++)
        {
            SquadTier tier = SquadTier.Basic;
            if (Random.Range(0f, 100f) < Mathf.Clamp((w - 3) * 5, 0, 40)) tier = SquadTier.Elite;
            else if (Random.Range(0f, 100f) < Mathf.Clamp(w * 8, 0, 60)) tier = SquadTier.Advanced;

            Squad prefab = GetRandomInvaderPrefab(tier, SquadTier.Basic);
            if (prefab) invasionForce.Add(prefab);
        }

        for (int i = 0; i < Mathf.Min(w / 4, 3); i++)
        {
            Squad prefab = GetRandomInvaderPrefab(SquadTier.Siege, SquadTier.Siege);
            if (prefab) invasionForce.Add(prefab);
        }

        // Every third wave ends its stage with the boss, spawned last.
        if (w % 3 == 0)
        {
            if (currentBoss == null) PickRandomBoss();
            if (currentBoss) invasionForce.Add(currentBoss);
        }
    }

    /// <summary>
    /// Falls back to lower tiers, down to minTier, when a tier has no prefab.
    /// </summary>
    Squad GetRandomInvaderPrefab(SquadTier tier, SquadTier minTier)
    {
        for (int t = (int)tier; t >= (int)minTier; t--)
        {
            List<Squad> options = invaderSquadPrefabs.Where(s => s != null && s.tier == (SquadTier)t).ToList();
            if (options.Count > 0) return options[Random.Range(0, options.Count)];
        }
        return null;
    }

    public void PickRandomBoss()
    {
        List<Squad> options = bossPrefabs.Where(s => s != null).ToList();
        if (options.Count > 1) options.Remove(currentBoss);
        currentBoss = options.Count > 0 ? options[Random.Range(0, options.Count)] : null;
    }

    //- Waves

    /// <summary>
    /// The only way a wave starts (confirm box of the map options panel).
    /// </summary>
    public void StartAttackWave()
    {
        GameManager gm = GameManager.instance;
        if (attackInProgress || gm.battleTesterMode || !gm.gameInProgress || gm.gameEnded || gm.victoryInProgress)
        {
            return;
        }

        if (invasionForce.Count == 0) GenerateInvasionForce();
        attackInProgress = true;
        PickEntrance();

        if (waveStartMessage) waveStartMessage.ShowMessage();
        invasionUpdateTimer = 0;
    }

    void PickEntrance()
    {
        List<MapEntrance> entrances = EntityManager.instance.mapEntrances.Where(e => e != null && e.allowEnemyReinforcement).ToList();
        Transform follow = null;
        if (entrances.Count > 0)
        {
            follow = entrances[Random.Range(0, entrances.Count)].transform;
            entrancePosition = follow.position;
        }
        else
        {
            entrancePosition = GetFarthestEdgePoint();
        }
        entranceSet = true;

        DestroyEntranceMarker();
        Minimap minimap = Minimap.instance;
        if (minimap && minimap.invasionShipMarkerPrefab && minimap.invasionShipMarkerHolder)
        {
            entranceMarker = Instantiate(minimap.invasionShipMarkerPrefab);
            entranceMarker.transform.SetParent(minimap.invasionShipMarkerHolder, false);
            entranceMarker.followTrans = follow;
            entranceMarker.worldPos = entrancePosition;
            entranceMarker.dontDestroyOnNoTarget = true;
            entranceMarker.UpdatePosition();
        }
    }

    /// <summary>
    /// The map edge point straight out from the keep on its farthest side.
    /// </summary>
    Vector3 GetFarthestEdgePoint()
    {
        MapBounds b = WorldMapManager.instance.mapBounds;
        Vector3 keep = TownManager.instance.keep ? TownManager.instance.keep.centerPosition : Vector3.zero;
        Vector3[] points =
        {
            new Vector3(b.minX, keep.y, keep.z), new Vector3(b.maxX, keep.y, keep.z),
            new Vector3(keep.x, keep.y, b.minZ), new Vector3(keep.x, keep.y, b.maxZ)
        };
        return points.OrderByDescending(p => Vector3.Distance(p, keep)).First();
    }

    void DestroyEntranceMarker()
    {
        if (entranceMarker) Destroy(entranceMarker.gameObject);
        entranceMarker = null;
    }

    void InvasionTick()
    {
        if (!attackInProgress) return;
        // A game loaded mid-attack has no entrance yet.
        if (!entranceSet) PickEntrance();

        // The leader spawns in the squad's Start, so the boss sound waits for a later tick.
        pendingBosses.RemoveAll(s => s == null);
        foreach (Squad boss in pendingBosses.Where(s => s.leader != null).ToList())
        {
            boss.leader.PlayBossEntranceSound();
            pendingBosses.Remove(boss);
        }

        int spawned = 0;
        while (spawned < squadsPerTick && invasionForce.Count > 0)
        {
            Squad prefab = invasionForce[0];
            invasionForce.RemoveAt(0);
            if (prefab == null) continue;
            SpawnInvader(prefab);
            spawned++;
        }

        // New squads register in their Start, so the end check waits for a tick without spawns.
        if (spawned == 0 && invasionForce.Count == 0 && !EntityManager.instance.allSquads.Any(s => s != null && s.isInvader))
        {
            EndAttackWave();
        }
    }

    void SpawnInvader(Squad prefab)
    {
        Vector2 r = Random.insideUnitCircle * spawnRadius;
        Vector3 pos = CharacterAI.GetNavPos(entrancePosition + new Vector3(r.x, 0, r.y));
        Vector3 look = (TownManager.instance.keep ? TownManager.instance.keep.centerPosition : pos) - pos;
        look.y = 0;
        Quaternion rot = look.sqrMagnitude > 0.01f ? Quaternion.LookRotation(look) : Quaternion.identity;

        Squad squad = Instantiate(prefab, pos, rot);
        squad.team = Team.Attacker;
        squad.isInvader = true;
        squad.invaderAttackDelay = invaderRestTime;
        if (squad.tier == SquadTier.Boss) pendingBosses.Add(squad);
    }

    void EndAttackWave()
    {
        attackInProgress = false;
        int done = currentWave;
        entranceSet = false;
        DestroyEntranceMarker();

        TownManager.instance.rewardList.AddRange(LordItem.GenerateRewardItems(done));
        if (GUIMapOptionsPanel.instance) GUIMapOptionsPanel.instance.PlayRewardFlashAnim(false);

        currentWave++;

        if (done % 3 == 0)
        {
            if (!endlessMode && done >= finalWave)
            {
                // DoVictory clears the force and opens the debrief later.
                if (FireworkSpawner.instance) FireworkSpawner.instance.Play();
                GameManager.instance.DoVictory();
                return;
            }
            // The stage end message shows the next stage with this new boss.
            PickRandomBoss();
            if (stageEndMessage) stageEndMessage.ShowMessage();
        }
        else if (waveEndMessage)
        {
            waveEndMessage.ShowMessage();
        }

        GenerateInvasionForce();
        SaveLoad.SaveCurrentGame();
    }

    public void ShowStageMessage(bool playSound)
    {
        if (GameManager.instance.battleTesterMode || stageMessage == null) return;
        stageMessage.ShowMessage(playSound);
    }

    /// <summary>
    /// Debrief "keep playing" after the final wave.
    /// </summary>
    public void VictoryToEndlessMode()
    {
        endlessMode = true;
        GUIDebriefScreen.instance.Hide();
        if (FireworkSpawner.instance) FireworkSpawner.instance.Stop();

        // _DoVictory emptied the force.
        PickRandomBoss();
        GenerateInvasionForce();

        ShowStageMessage(true);
        SaveLoad.SaveCurrentGame();
    }

    //- Names

    /// <summary>
    /// Unlocalized keys are for TooltipElement, which localizes them itself.
    /// </summary>
    public static string GetDifficultyName(DifficultyLevel d, bool localize = true)
    {
        return DifficultyText(d, "_NAME", localize);
    }

    public static string GetDifficultyDescription(DifficultyLevel d, bool localize = true)
    {
        return DifficultyText(d, "_DESC", localize);
    }

    static string DifficultyText(DifficultyLevel d, string suffix, bool localize)
    {
        string key = "DIFFICULTY_" + d.ToString().ToUpperInvariant() + suffix;
        return localize ? LanguageManager.GetLocalization(key) : key;
    }

    /// <summary>
    /// A random standing building for an invader to march on; the keep when there is none.
    /// </summary>
    public static Building GetRandomAttackBuilding()
    {
        List<Building> options = EntityManager.instance.allBuildings
            .Where(b => b != null && b.status.placed && !b.status.isDestroyed && !b.isTrap && !b.isWall && b.centerTile != null).ToList();
        if (options.Count > 0) return options[Random.Range(0, options.Count)];
        return TownManager.instance.keep ? TownManager.instance.keep : null;
    }
}
