/*
 * Stores the gate's open state in status.craftingReady: true shows the open door model, false the
 * closed one. OpenGate always opens. CloseGate refuses, with a warning, while a living attacker is
 * within 50 units of the gate centre. The range indicator is visible only while this gate is the
 * selected building. Placement is allowed on an empty territory tile, or on a tile that holds a
 * wall which is not already a gate.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingGate : Building
{
    public GameObject gateDoorModelOpen;
    public GameObject gateDoorModelClosed;
    //Misc
    public GameObject enemyRangeIndicator;
    const float enemyControlRange = 50f;

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        GateDoorLogic();

        if (enemyRangeIndicator)
        {
            if (ControlManager.instance.selectedBuilding == this)
                enemyRangeIndicator.SetActive(true);
            else
                enemyRangeIndicator.SetActive(false);
        }
    }

    void GateDoorLogic()
    {
        if (gateDoorModelOpen)
        {
            gateDoorModelOpen.SetActive(status.craftingReady);
        }

        if (gateDoorModelClosed)
        {
            gateDoorModelClosed.SetActive(!status.craftingReady);
        }
    }

    bool EnemiesNearby()
    {
        List<Character> enemies = EntityManager.instance.GetCharactersOnTeam(Team.Attacker);

        // Null and dead attackers are skipped, and the first living one within enemyControlRange
        // is enough.
        if (enemies.Find(obj => obj != null && obj.status.isAlive && obj.DistanceFromPosition(centerPosition, false) <= enemyControlRange) != null)
        {
            return true;
        }

        return false;
    }

    public void OpenGate()
    {
        status.craftingReady = true;

        SoundManager.Play2DSound("GateOpen");
    }

    public void CloseGate()
    {
        if (EnemiesNearby())
        {
            GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_GATE_CLOSE"), true, 4f, true);
            return;
        }

        status.craftingReady = false;

        SoundManager.Play2DSound("GateClose");
    }

    public override bool CanPlaceOnTile(WorldMapTile tile)
    {
        if (tile == null)
            return false;

        if (tile.isBorderTile)
            return false;

        // Territory is required unless ignoreTerritory is set.
        if (!ignoreTerritory && !tile.territory)
            return false;

        // An occupied tile is valid only when its building is a wall other than a gate, so a gate
        // can go onto a wall tile but not onto another gate.
        if (!tile.IsEmpty())
        {
            if (tile.building != null && tile.building.isWall && tile.building.typeReference != BuildingType.Gate)
            {
                return true;
            }

            return false;
        }

        return true;
    }
}
