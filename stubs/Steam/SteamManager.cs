// Stand-in for the game's Steamworks achievement manager: achievements are only recorded in memory, nothing is sent anywhere; written for this project.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static SteamManager instance;
    public static readonly HashSet<string> unlockedAchievements = new HashSet<string>();

    // Achievement rules live in game code this project cannot see; the checks are counted, and the squad last checked kept.
    public static int gameValueInits;
    public static int victoryChecks;
    public static int squadKillsChecks;
    public static object lastSquadChecked;

    public static bool Initialized { get; private set; } = true;

    void Awake()
    {
        if (instance == null) instance = this;
        Initialized = true;
    }

    void OnDestroy() { if (instance == this) instance = null; }

    public static void InitGameValues()
    {
        gameValueInits++;
        lastSquadChecked = null;
    }

    public static void CheckVictoryAchievements() { victoryChecks++; }

    // The parameter is the game's Squad; typed object because this assembly cannot reference the game.
    public static void CheckSquadKillsAchievements(object squad)
    {
        squadKillsChecks++;
        lastSquadChecked = squad;
    }

    public static void UnlockAchievement(string achievementID)
    {
        if (string.IsNullOrEmpty(achievementID)) return;
        unlockedAchievements.Add(achievementID);
    }

    public static void ShutDown() { Initialized = false; }
}
