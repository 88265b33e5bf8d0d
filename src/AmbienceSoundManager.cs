/*
 * Drives the looping ambience layers (wind, forest, fertile land, water, beach and battle) and two
 * kinds of one-shot sounds (animals and housing) from what is around the camera. Update first
 * refreshes the cached tile counts every two seconds, then each loop method turns those counts,
 * the camera position or nearby combat into a target volume. Each loop starts its sound when the
 * target rises above zero, fades toward the target every frame, and stops it only once it has
 * faded out. All layers are scaled by the effects volume setting and silenced when no game is in
 * progress.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Linq;

public class AmbienceSoundManager : MonoBehaviour {

    /// <summary>
    /// Rebuilt every updateAmbienceTilesDelay seconds; after each rebuild it holds the smaller
    /// water-range set, because UpdateWaterAmbienceTiles reassigns it after the tree and fertile
    /// counts are taken.
    /// </summary>
    public List<WorldMapTile> ambienceTiles = new List<WorldMapTile>();
    /// <summary>
    /// Radius in tiles, passed to GetTilesAroundSimple, for counting trees and fertile tiles.
    /// </summary>
    const int ambienceTileRange = 6;
    public float updateAmbienceTilesTimer;
    const float updateAmbienceTilesDelay = 2.0f;

    /// <summary>
    /// Handle for the playing wind loop; null means no wind is playing, and the other loop handles
    /// below follow the same rule.
    /// </summary>
    PlaySoundResult windResult;
    public float targetWindVolume;

    PlaySoundResult forestResult;
    /// <summary>
    /// Number of tree deposits in range, zeroed and recounted on every tile rebuild.
    /// </summary>
    int treeCount;

    PlaySoundResult fertileResult;
    int fertileCount;

    PlaySoundResult waterResult;
    int waterCount;
    /// <summary>
    /// Water is counted over a smaller radius than trees and fertile land, from the same centre
    /// tile.
    /// </summary>
    const int waterTileRange = 2;

    PlaySoundResult beachResult;
    /// <summary>
    /// Last result of DistanceFromEdge, in world units.
    /// </summary>
    public float edgeDistance;
    /// <summary>
    /// Beach volume falls linearly from full at the map edge to zero at this distance.
    /// </summary>
    const float beachDist = 75.0f;

    /// <summary>
    /// Every loop stops or stays silent while this is zero or below.
    /// </summary>
    private float ambienceVolume {
        get {
            return SoundManager.instance.volumeData.effects;
        }
    }

    public List<string> animalSounds = new List<string>();
    /// <summary>
    /// Each read returns a fresh random delay of 1 to 20 seconds.
    /// </summary>
    float animalSoundDelay {
        get {
            return Random.Range(1.0f, 20.0f);
        }
    }
    public float animalSoundTimer;

    public List<string> housingSounds = new List<string>();
    /// <summary>
    /// Each read returns a fresh random delay of 1 to 30 seconds.
    /// </summary>
    float housingSoundDelay {
        get {
            return Random.Range(1.0f, 30.0f);
        }
    }
    float housingSoundTimer;

    PlaySoundResult battleAmbienceResult;
    /// <summary>
    /// Recomputed only every battleAmbienceUpdateDelay seconds, while the fade toward it runs every
    /// frame.
    /// </summary>
    public float targetBattleAmbienceVolume;
    public float battleAmbienceUpdateTimer;
    const float battleAmbienceUpdateDelay = 0.5f;
    /// <summary>
    /// Fewer than minCombatCharacters nearby fighters gives silence; the volume reaches full at
    /// minCombatCharacters - 1 + maxCombatCharacters, which is 22 fighters.
    /// </summary>
    const int minCombatCharacters = 3;
    const int maxCombatCharacters = 20;


    void Start () {
        Init();
	}

    private void Update() {
        // The tile refresh runs first so the forest, fertile and water methods read counts from
        // the same frame.
        AmbienceTilesLogic();
        WindLogic();
        ForestLogic();
        WaterLogic();
        FertileLogic();
        BeachLogic();
        AnimalSoundLogic();
        HousingSoundLogic();
        BattleAmbienceLogic();
    }

    void Init() {
        // The first animal sound waits a random delay; housingSoundTimer starts at zero, so the
        // housing check runs on the first frame.
        animalSoundTimer = animalSoundDelay;
    }


    void WindLogic() {
        if(!GameManager.instance.gameInProgress || ambienceVolume <= 0) {
            StopWind();
            targetWindVolume = 0;
            return;
        }

        UpdateTargetWindVolume();
        
        if(targetWindVolume <= 0) {
            // The loop is stopped only once its audible volume has faded below 0.001, so dropping
            // the target gives a fade-out instead of a cut.
            if(windResult != null && windResult.ActingVariation.VarAudio.volume <= 0.001f) {
                StopWind();
            }
        }
        else {
            if(windResult == null) {
                windResult = MasterAudio.PlaySound("AmbienceWind");
            }
        }

        if(windResult != null) {
            // Called every frame, so the 0.5 second fade keeps retargeting; the group master
            // volume is multiplied in because FadeToVolume sets the variation's raw volume.
            windResult.ActingVariation.FadeToVolume(targetWindVolume * windResult.ActingVariation.ParentGroup.groupMasterVolume, 0.5f);
        }
    }

    void UpdateTargetWindVolume() {
        if(GameGUI.instance.mainMenuActive || ambienceVolume <= 0) {
            targetWindVolume = 0;
            return;
        }
        float defaultVolume = 0.1f;
        float cameraVolume = 1.0f;

        // With cameraVolume fixed at 1 the result is 0.1 times the effects volume, for example
        // 0.08 at an effects setting of 0.8; the 0.5 clamp is never reached.
        targetWindVolume = Mathf.Clamp(defaultVolume * cameraVolume, 0, 0.5f) * ambienceVolume;
    }

    void StopWind() {
        if(windResult != null) {
            windResult.ActingVariation.Stop();
            windResult = null;
        }
    }


    void ForestLogic() {
        if(!GameManager.instance.gameInProgress || ambienceVolume <= 0) {
            StopForest();
            return;
        }


        float targetVolume = 0;
        if(!GameGUI.instance.mainMenuActive && treeCount > 4) {
            // Trees past the first four add 0.025 each: 10 trees give 0.15, and 44 or more give
            // the full 1.0.
            targetVolume = Mathf.Clamp((treeCount - 4) * 0.025f, 0, 1.0f);
        }

        targetVolume *= ambienceVolume;


        if(targetVolume <= 0) {
            if(forestResult != null && forestResult.ActingVariation.VarAudio.volume <= 0.001f) {
                StopForest();
            }
        }
        else {
            if(forestResult == null) {
                forestResult = MasterAudio.PlaySound("AmbienceForest");
            }
        }

        if(forestResult != null) {
            forestResult.ActingVariation.FadeToVolume(targetVolume * forestResult.ActingVariation.ParentGroup.groupMasterVolume, 0.5f);
        }
    }

    void StopForest() {
        if(forestResult != null) {
            forestResult.ActingVariation.Stop();
            forestResult = null;
        }
    }


    void FertileLogic() {
        if(!GameManager.instance.gameInProgress || ambienceVolume <= 0) {
            StopFertile();
            return;
        }


        float targetVolume = 0;
        if(!GameGUI.instance.mainMenuActive && fertileCount > 4) {
            // Fertile tiles past the first four add 0.03 each: 10 tiles give 0.18, and 38 or more
            // clamp to 1.0.
            targetVolume = Mathf.Clamp((fertileCount - 4) * 0.03f, 0, 1.0f);
        }

        targetVolume *= ambienceVolume;


        if(targetVolume <= 0) {
            if(fertileResult != null && fertileResult.ActingVariation.VarAudio.volume <= 0.001f) {
                StopFertile();
            }
        }
        else {
            if(fertileResult == null) {
                fertileResult = MasterAudio.PlaySound("AmbienceFertile");
            }
        }

        if(fertileResult != null) {
            fertileResult.ActingVariation.FadeToVolume(targetVolume * fertileResult.ActingVariation.ParentGroup.groupMasterVolume, 0.5f);
        }
    }

    void StopFertile() {
        if(fertileResult != null) {
            fertileResult.ActingVariation.Stop();
            fertileResult = null;
        }
    }


    void WaterLogic() {

        if(!GameManager.instance.gameInProgress || ambienceVolume <= 0) {
            StopWater();
            return;
        }


        float targetVolume = 0;
        if(!GameGUI.instance.mainMenuActive && waterCount > 0) {
            // Each water tile adds 0.05, so 8 water tiles give 0.4 and 20 or more give full
            // volume.
            targetVolume = Mathf.Clamp((waterCount) * 0.05f, 0, 1.0f);
        }

        targetVolume *= ambienceVolume;

        if(targetVolume <= 0) {
            if(waterResult != null && waterResult.ActingVariation.VarAudio.volume <= 0.001f) {
                StopWater();
            }
        }
        else {
            if(waterResult == null) {
                waterResult = MasterAudio.PlaySound("AmbienceWater");
            }
        }

        if(waterResult != null) {
            waterResult.ActingVariation.FadeToVolume(targetVolume * waterResult.ActingVariation.ParentGroup.groupMasterVolume, 0.5f);
        }
    }


    void StopWater() {
        if(waterResult != null) {
            waterResult.ActingVariation.Stop();
            waterResult = null;
        }
    }


    void BeachLogic() {
        if(!GameManager.instance.gameInProgress || ambienceVolume <= 0) {
            StopBeach();
            return;
        }

        edgeDistance = DistanceFromEdge();
        float targetVolume = 0;

        if(!GameGUI.instance.mainMenuActive && edgeDistance <= beachDist) {
            float cameraVolume = 1.0f;
            float camY = CameraControl.instance.myTransform.position.y;
            // Above a height of 30 the beach quietens by 0.003 per unit: at height 50 cameraVolume
            // is 0.94, and past about 363 it goes negative and the clamp below gives zero.
            if(camY > 30.0f) {
                cameraVolume = 1.0f - ((camY - 30) * 0.003f);
            }

            // Example: 30 units from the edge at height 50 gives (1 - 30/75) * 0.94 = 0.564 before
            // the effects volume is applied.
            targetVolume = Mathf.Clamp((1.0f - (edgeDistance / beachDist)) * cameraVolume, 0f, 1f);
        }

        targetVolume *= ambienceVolume;

        if(targetVolume <= 0) {
            if(beachResult != null && beachResult.ActingVariation.VarAudio.volume <= 0.001f) {
                StopBeach();
            }
        }
        else {
            if(beachResult == null) {
                beachResult = MasterAudio.PlaySound("AmbienceBeach");
            }
        }

        if(beachResult != null) {
            beachResult.ActingVariation.FadeToVolume(targetVolume * beachResult.ActingVariation.ParentGroup.groupMasterVolume, 0.5f);
        }
    }

    void StopBeach() {
        if(beachResult != null) {
            beachResult.ActingVariation.Stop();
            beachResult = null;
        }
    }

    /// <summary>
    /// Returns the distance from the camera to the nearest map edge on the X and Z axes, and zero
    /// when the camera is outside the bounds.
    /// </summary>
    float DistanceFromEdge() {

        Vector3 camPos = CameraControl.instance.myTransform.position;
        MapBounds mapBounds = WorldMapManager.instance.mapBounds;

        List<float> distances = new List<float>();

        distances.Add(mapBounds.maxX - camPos.x); // East
        // Written as -minX minus -camX, which equals camX - minX: the distance east of the west
        // edge.
        distances.Add(-mapBounds.minX - -camPos.x); // West
        distances.Add(mapBounds.maxZ - camPos.z); // North
        distances.Add(-mapBounds.minZ - -camPos.z); // South

        // Sorted ascending, so index 0 is the smallest distance. For example, with the camera at x
        // 90 and maxX 100 and every other edge further away, the result is 10.
        distances = distances.OrderBy(obj => obj).ToList();
        float largest = distances[0];
        if(largest < 0) largest = 0;
        return largest;
    }


    void AnimalSoundLogic() {
        if(GameGUI.instance.mainMenuActive || !GameManager.instance.gameInProgress || ambienceVolume <= 0) {
            return;
        }

        // The early returns leave the timer untouched, so the countdown pauses during attacks,
        // menus or high camera heights, and it resumes where it stopped.
        if (InvasionManager.instance.attackInProgress) return;

        // Disable animal sounds when far away
        if (CameraControl.instance.myTransform.position.y >= 60) {
            return;
        }

        if(animalSoundTimer > 0) {
            animalSoundTimer -= Time.deltaTime;
        }
        else {
            PlayAnimalSound();
            // The timer is re-rolled even when animalSounds is empty and nothing played.
            animalSoundTimer = animalSoundDelay;

        }
    }

    void PlayAnimalSound() {
        if(animalSounds.Count <= 0) return;

        MasterAudio.PlaySoundAndForget(animalSounds[Random.Range(0, animalSounds.Count)]);
    }


    void HousingSoundLogic() {
        // Unlike the other methods this one does not check gameInProgress, the menu or the effects
        // volume, and it counts down with TimeManager.deltaTime.
        if(InvasionManager.instance.attackInProgress) return;

        if (housingSoundTimer > 0) {
            housingSoundTimer -= TimeManager.deltaTime;
        } else {

            if(housingSounds.Count > 0) {
                // Buildings come from a 15-tile radius around the tile under the camera, a larger
                // radius than the ambience tiles use.
                List<Building> ambientBuildings = GetAmbientBuildings();
                // Null entries and any building whose type is not Housing are removed, so only
                // houses can emit these sounds.
                ambientBuildings.RemoveAll(obj => obj == null || obj.typeReference != BuildingType.Housing);

                Building building = null;
                if (ambientBuildings.Count > 0) {
                    building = ambientBuildings[Random.Range(0, ambientBuildings.Count)];
                }
                if (building != null) {

                    MasterAudio.PlaySound3DAtVector3AndForget(housingSounds[Random.Range(0, housingSounds.Count)], building.centerPosition);
                }
            }
            // The delay is re-rolled whether or not a sound played, so an area with no houses is
            // checked again only after 1 to 30 seconds.
            housingSoundTimer = housingSoundDelay;
            
        }
        
    }

    List<Building> GetAmbientBuildings() {
        List<Building> buildings = new List<Building>();
        foreach (WorldMapTile tile in WorldMapManager.instance.GetTilesAroundSimple(WorldMapManager.instance.GetTileAtPosition(CameraControl.instance.myTransform.position), 15)) {
            if(tile.building != null) buildings.Add(tile.building);
        }
        // Distinct keeps each building once, even when it is found on several tiles, so larger
        // buildings are not picked more often.
        return buildings.Distinct().ToList();
    }

    void AmbienceTilesLogic() {
        if (updateAmbienceTilesTimer > 0) {
            updateAmbienceTilesTimer -= Time.deltaTime;
        }
        else {
            UpdateAmbienceTiles();
            updateAmbienceTilesTimer = updateAmbienceTilesDelay;
        }
    }

    void UpdateAmbienceTiles() {

        // Cache all ambience tiles so the script doesn't need to iterate over them every frame
        ambienceTiles.Clear();

        treeCount = 0;
        fertileCount = 0;
        waterCount = 0;

        // The counts are already zeroed before this check, so returning early makes the forest,
        // fertile and water targets drop to zero and fade out.
        if(!GameManager.instance.gameInProgress 
            || GameGUI.instance.mainMenuActive 
            || CameraControl.instance.myTransform.position.y >= 60 
            || ambienceVolume <= 0) {
            return;
        }

        // The tile logic uses the focused tile when in first person, because that's where we're actually in control
        // However, the ambience logic uses the current camera target, which doesn't exist when focusing directly
        Vector3 targetPosition = Vector3.zero;
        if (ControlManager.instance.controlMode == ControlMode.ActionMode) {
            // First person
            if(CameraActionTarget.instance) {
                targetPosition = CameraActionTarget.instance.transform.position;
            }
        } else {
            // Tactical
            if(CameraTacticalTarget.instance) {
                targetPosition = CameraTacticalTarget.instance.transform.position;
            }
        }

        // A zero position stands for "no camera target found", so no counts are taken that cycle.
        if(targetPosition == Vector3.zero) {
            return;
        }

        WorldMapTile tile = WorldMapManager.instance.mapNav.NodeAtWorldPosition<WorldMapTile>(targetPosition);
        if(tile == null) return;

        ambienceTiles = WorldMapManager.instance.GetTilesAroundSimple(tile, ambienceTileRange);

        foreach(WorldMapTile ambientTile in ambienceTiles) {
            if(ambientTile == null) continue;

            if(ambientTile.resourceDeposit != null) {
                if(ambientTile.resourceDeposit.depositType == ResourceDepositType.Trees) {
                    treeCount++;
                }
            }
            if(ambientTile.fertile) {
                fertileCount++;
            }
        }

        // Water is counted from the same centre tile, but over waterTileRange.
        UpdateWaterAmbienceTiles(tile);
    }


    void UpdateWaterAmbienceTiles(WorldMapTile fromTile) {
        waterCount = 0;

        ambienceTiles = WorldMapManager.instance.GetTilesAroundSimple(fromTile, waterTileRange);

        foreach(WorldMapTile tile in ambienceTiles) {
            // Unity's object truth test skips null and destroyed tiles.
            if(!tile) continue;

            if(tile.isWater) {
                waterCount++;
            }
        }
    }


    void BattleAmbienceLogic() {
        if(!GameManager.instance.gameInProgress || ambienceVolume <= 0) {
            StopBattleAmbience();
            return;
        }


        // The fade below still runs every frame toward the latest target, so volume changes are
        // smooth between these 0.5 second updates.
        if(battleAmbienceUpdateTimer > 0) {
            battleAmbienceUpdateTimer -= Time.deltaTime;
        }
        else {
            // Update the target volume
            UpdateTargetBattleAmbienceVolume();
            battleAmbienceUpdateTimer = battleAmbienceUpdateDelay;
        }

        if(targetBattleAmbienceVolume <= 0) {
            if(battleAmbienceResult != null && battleAmbienceResult.ActingVariation.VarAudio.volume <= 0.001f) {
                StopBattleAmbience();
            }
        }
        else {
            if(battleAmbienceResult == null) {
                battleAmbienceResult = MasterAudio.PlaySound("AmbienceBattle");
            }
        }
        if(battleAmbienceResult != null) {
            // Set the resultant volume to the target volume    
            battleAmbienceResult.ActingVariation.FadeToVolume(targetBattleAmbienceVolume * battleAmbienceResult.ActingVariation.ParentGroup.groupMasterVolume, 0.25f);
        }
    }

    void StopBattleAmbience() {
        if(battleAmbienceResult == null) return;
        battleAmbienceResult.ActingVariation.Stop();
        battleAmbienceResult = null;
    }



    List<Character> GetCombatCharacters() {
        // A list of all characters currently in combat near the camera
        
        List<Character> combatCharacters = new List<Character>();

        // This pass picks squads with the battleAmbience trait that are in combat and within 150
        // flat (horizontal) units of the camera.
        foreach(Squad squad in EntityManager.instance.allSquads) {

            if (squad == null) continue;
            if (!squad.traits.battleAmbience) continue;
            if (!squad.status.isInCombat) continue;
            if (VectorTools.FlatDistance(squad.myTransform.position, CameraControl.instance.myTransform.position) > 150) continue;

            combatCharacters.AddRange(squad.troops);
        }
        // Distinct keeps each character once, even when it is listed more than once.
        combatCharacters = combatCharacters.Distinct().ToList();

        // Remove characters who are dead or too far away from the camera
        List<Character> inRangeCharacters = new List<Character>();
        foreach(Character character in combatCharacters) {
            if(character == null) continue;
            if(!character.status.isAlive) continue;

            if (!character.status.isInCombat) continue;
            // Troops must also be alive, in combat, and within 50 units of the camera in full 3D
            // distance, which is tighter than the squad filter.
            if (Vector3.Distance(CameraControl.instance.myTransform.position, character.myTransform.position) > 50) continue;

            inRangeCharacters.Add(character);
        }
        return inRangeCharacters;
    }

    // Sets the target battle ambience volume
    void UpdateTargetBattleAmbienceVolume() {
        if(GameGUI.instance.mainMenuActive || ambienceVolume <= 0) {
            targetBattleAmbienceVolume = 0;
            return;
        }

        int combatCharacterCount = GetCombatCharacters().Count;

        if(combatCharacterCount < minCombatCharacters) {
            // Not enough combat characters to turn the sound on at all
            targetBattleAmbienceVolume = 0;
            return;
        }

        // Examples: 3 fighters give (3-3+1)/20 = 0.05, 10 give 0.4, and 22 give 1.0. Mathf.Lerp
        // clamps its factor, so larger counts stay at 1.0 before the effects volume is applied.
        targetBattleAmbienceVolume = Mathf.Clamp(Mathf.Lerp(0f, 1f, (combatCharacterCount - minCombatCharacters + 1) / (float)maxCombatCharacters) * ambienceVolume, 0f, 1f);
    }


}
