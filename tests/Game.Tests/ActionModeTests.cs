/*
 * Action-mode tests, each driving a fresh GameScene with scripted input commands ("click",
 * "press", "down"/"up", "mouse", "frames", "screen") and then reading game singletons such as
 * ControlManager, EntityManager, TownManager and CameraControl to check the result.
 * EnterActionMode is the shared setup: it starts a new game, can equip three lord skills, selects
 * the lord through his status panel and presses Tab. EnemyInFront then clears every other squad,
 * spawns an inert bandit squad and uses PlaceInFront to put its leader where the lord strikes.
 * Tests call PlaceInFront again to restore that spacing before each later strike. HUD checks
 * search the text that "screen" appends to game.output.
 */
using DarkTonic.MasterAudio;
using System.Linq;
using UnityEngine;
using Xunit;

public class ActionModeTests
{
    /// <summary>
    /// Looks an item up by its id in the global item table; used only by the optional skill setup
    /// below.
    /// </summary>
    static LordItem Item(string id) { return Global.instance.items.GetLordItem(id); }

    // A new game with the lord selected through his status panel, then the toggle key.
    static Character EnterActionMode(GameScene game, bool equipSkills = false)
    {
        game.Run("click MainMenuScreenBase.ClickNewGame");
        // The skills are equipped while still on the new-game menu, before ClickStartGame. Slot 0
        // ends up as the lord's ability (Alpha1), slot 1 as specialAttack1 (Alpha2) and slot 2 as
        // specialAttack2 (Alpha3), as the skill tests read them.
        if (equipSkills)
        {
            LordInventory inventory = PlayerManager.instance.lordInventory;
            inventory.EquipItem(Item("HOLY_SWORD"), 0);
            inventory.EquipItem(Item("SMASH_WAVE"), 1);
            inventory.EquipItem(Item("FIRE_SWORD"), 2);
        }
        // The 60 frames let the new game settle before the status panel is clicked. The panel
        // click is what gives Tab a controllable target (see the toggle-key test further down),
        // and the 2 frames after Tab let the mode switch take effect.
        game.Run("click MainMenuScreenNewGame.ClickStartGame", "frames 60",
                 "click GUILordStatusPanel.OnClick", "press Tab", "frames 2");
        // The returned lord squad leader is the character the toggle test expects to become
        // EntityManager.player.
        return TownManager.instance.lordSquad.leader;
    }

    [Fact]
    public void ToggleKeySwitchesBetweenTacticalAndActionMode()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
            // In tactical mode nobody is under direct control; the lord's AI obeys orders.
            Character lord = TownManager.instance.lordSquad.leader;
            // The baseline for the switch below: no player character yet, and the lord still runs
            // on his AI.
            Assert.Null(EntityManager.instance.player);
            Assert.True(lord.charAI.enabled);

            game.Run("click GUILordStatusPanel.OnClick", "press Tab", "frames 2");
            Assert.Equal(ControlMode.ActionMode, ControlManager.instance.controlMode);
            Assert.Equal(lord, EntityManager.instance.player);
            Assert.True(GameGUI.instance.actionUI.gameObject.activeSelf);
            Assert.False(lord.charAI.enabled);
            // The action camera takes over and orbits the lord.
            CameraControl cam = CameraControl.instance;
            Assert.True(cam.orbitCamAction.enabled);
            Assert.False(cam.orbitCamTactical.enabled);
            // 15 units is well inside the tactical camera's starting distance of 100, so this
            // shows the action camera has pulled in close to the lord.
            Assert.True(Vector3.Distance(Camera.main.transform.position, lord.transform.position) < 15f);
            game.Run("screen");
            // Screen lines read "[field] text" with localisation keys left raw. The block hint
            // must name LeftAlt, the key the block tests hold.
            Assert.Contains("[healthText] 500 / 500", game.output.ToString());
            Assert.Contains("(LeftAlt)</color></b> INPUT_FUNCTION_NAME_BLOCK", game.output.ToString());

            game.Run("press Tab", "frames 2");
            Assert.Equal(ControlMode.TacticalMode, ControlManager.instance.controlMode);
            Assert.Null(EntityManager.instance.player);
            Assert.False(GameGUI.instance.actionUI.gameObject.activeSelf);
            Assert.True(lord.charAI.enabled);
            Assert.True(cam.orbitCamTactical.enabled);
            Assert.False(cam.orbitCamAction.enabled);
            // Back at the distance a new game starts with.
            Assert.Equal(100f, cam.orbitCamTactical.distance);
        }
    }

    [Fact]
    public void MovingThePointerTurnsTheActionCameraButNotTheTacticalOne()
    {
        using (var game = new GameScene())
        {
            Transform cam = Camera.main.transform;
            game.Run("mouse 960 540", "click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame",
                     "frames 60", "mouse 1060 540", "frames 30");
            // The first 100-pixel move happens in tactical mode and must leave the yaw at 0, to
            // one decimal place.
            Assert.Equal(0f, cam.eulerAngles.y, 1);
            // 100 pixels right: 10 units of "Mouse X" at aim speed 1, then half as much each frame.
            game.Run("click GUILordStatusPanel.OnClick", "press Tab", "frames 2", "mouse 1160 540", "frames 30");
            // The first term is 10, and each later frame adds half the previous one: 10 + 5 + 2.5
            // + …, which after 30 frames is 20 to one decimal place. Only the second move counts,
            // because it is the only one made in action mode.
            Assert.Equal(20f, cam.eulerAngles.y, 1);
        }
    }

    [Fact]
    public void MovementKeysMoveTheLord()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            Vector3 start = lord.transform.position;
            // W is held for 60 frames and then released; only the distance covered is checked, not
            // the direction.
            game.Run("down W", "frames 60", "up W", "frames 1");
            Assert.True(Vector3.Distance(start, lord.transform.position) > 1f);
        }
    }

    // A bandit squad beside the lord, its leader right in front of him; the militia is sent home so
    // that only the lord's blows land.
    static Character EnemyInFront(GameScene game, Character lord)
    {
        // The loop walks a copy of allSquads, so disbanding squads does not change the collection
        // being enumerated. The lord squad is the only one kept.
        foreach (Squad squad in EntityManager.instance.allSquads.ToArray())
            if (squad != TownManager.instance.lordSquad) squad.DisbandSquad();
        // The squad is spawned 30 units off on both horizontal axes; only its leader is brought up
        // to the lord afterwards.
        Squad bandits = Object.Instantiate(Global.instance.characters.GetSquad("BANDIT"), lord.transform.position + new Vector3(30, 0, 30), Quaternion.identity);
        // Putting the bandits on Team.Attacker makes them the lord's opponents, which the damage
        // asserts in these tests rely on.
        bandits.team = Team.Attacker;
        // Two frames pass before the squad's troops and leader are read.
        game.Run("frames 2");
        // The bandits do not strike back, so the lord's blows are all that is counted.
        foreach (Character bandit in bandits.troops) bandit.charAI.enabled = false;
        Character enemy = bandits.leader;
        PlaceInFront(lord, enemy);
        return enemy;
    }

    static void PlaceInFront(Character lord, Character enemy)
    {
        // 1.5 units along the camera's facing direction, which is where the action-mode tests aim
        // their strikes and interactions.
        enemy.transform.position = lord.transform.position + CameraControl.GetCameraFacingDirection() * 1.5f;
    }

    [Fact]
    public void AnAttackNearAnEnemyHurtsIt()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            Character enemy = EnemyInFront(game, lord);
            float health = enemy.stats.health;
            // The sword's trail shows while its collider is live.
            GameObject trail = lord.GetComponent<CharacterScriptLord>().weapTrail.trailObject;
            // 16 frames into the swing the trail, and so the collider, is live. By frame 50 it is
            // gone and the hit has landed.
            game.Run("press Mouse0", "frames 16");
            Assert.True(trail.activeSelf);
            game.Run("frames 34");
            Assert.False(trail.activeSelf);
            Assert.True(enemy.stats.health < health);
        }
    }

    [Fact]
    public void BlockReducesAHit()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            Character enemy = EnemyInFront(game, lord);
            // A synthetic 50-damage hit from the enemy, fed straight to GetHit so that no enemy
            // animation or AI is involved.
            HitData hit = new HitData { character = enemy, hitDamage = new HitDamage { damage = 50 } };

            float health = lord.stats.health;
            lord.charAct.GetHit(hit);
            float unblocked = health - lord.stats.health;

            // Holding LeftAlt for two frames is enough to set isBlocking.
            game.Run("down LeftAlt", "frames 2");
            Assert.True(lord.playerControl.isBlocking);
            health = lord.stats.health;
            lord.charAct.GetHit(hit);
            float blocked = health - lord.stats.health;
            // Unblocked, the full 50 comes off. Blocked, only 10 does (50 → 10, a fifth of the
            // damage).
            Assert.Equal(50f, unblocked);
            Assert.Equal(10f, blocked);
        }
    }

    [Fact]
    public void AbilityAndBothSpecialsFireAndShowTheirCooldowns()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game, true);
            Character enemy = EnemyInFront(game, lord);
            AbilityScript ability = lord.equipment.ability;
            Assert.NotNull(ability);

            // The ability waits for the left button to aim it, then strikes.
            game.Run("press Alpha1", "frames 1");
            Assert.Equal(ability, ControlManager.instance.castAbility);
            float health = enemy.stats.health;
            game.Run("press Mouse0", "frames 90");
            // After the strike the pending cast is cleared and the ability has gone on cooldown.
            Assert.Null(ControlManager.instance.castAbility);
            Assert.True(ability.onCooldown);
            Assert.True(enemy.stats.health < health);

            // The smash sends a wave ahead; the fire sword strikes harder.
            health = enemy.stats.health;
            PlaceInFront(lord, enemy);
            game.Run("press Alpha2", "frames 40");
            Assert.True(lord.playerControl.specialAttack1.onCooldown);
            // 40 frames after Alpha2 the wave object exists. The 50 frames that follow give it
            // time to reach the enemy.
            Assert.NotNull(Object.FindObjectOfType<LordSmashWave>());
            game.Run("frames 50");
            Assert.True(enemy.stats.health < health);
            health = enemy.stats.health;
            PlaceInFront(lord, enemy);
            game.Run("press Alpha3", "frames 90");
            Assert.True(lord.playerControl.specialAttack2.onCooldown);
            Assert.True(enemy.stats.health < health);

            game.Run("screen");
            string screen = game.output.ToString();
            // cooldown holds the time left (the refusal test shows it falling), and the HUD rounds
            // it up. For example, 7.2 seconds left would show as "[cooldownText] 8".
            foreach (float cooldown in new[] { ability.cooldown, lord.playerControl.specialAttack1.cooldown, lord.playerControl.specialAttack2.cooldown })
            {
                Assert.Contains("[cooldownText] " + Mathf.CeilToInt(cooldown), screen);
            }
        }
    }

    [Fact]
    public void TheLordInteractsWithTheWellTheCrosshairIsOn()
    {
        using (var game = new GameScene())
        {
            // A well built in the town, and the lord three steps before it, facing it.
            game.Run("click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
            // This reuses the construction helper, which leaves a well ghost following the
            // pointer.
            Building well = ConstructionTests.Place(game, BuildingType.Well, ConstructionTests.OpenTile());
            // The right button drops that ghost before the lord is selected and the mode is
            // switched.
            game.Run("press Mouse1", "click GUILordStatusPanel.OnClick", "press Tab", "frames 2");
            Character lord = TownManager.instance.lordSquad.leader;
            // Three units back along the camera's facing direction, so that direction points from
            // the lord at the well.
            lord.transform.position = well.transform.position - CameraControl.GetCameraFacingDirection() * 3f;
            InteractObject obj = well.GetComponent<InteractObject>();

            // Once the camera has caught up with him, the crosshair is on the well.
            game.Run("frames 60", "screen");
            Assert.Equal(obj, ControlManager.instance.hoverInteractObject);
            Assert.Contains("[nameText] BUILDING_NAME_WELL", game.output.ToString());
            Assert.Contains("[interactText] INTERACT_DRINK", game.output.ToString());

            // A timed interaction runs its time, then ends.
            game.Run("press E", "frames 30");
            Assert.Equal(obj, lord.charAct.currentInteraction);
            // About half the progress has passed after 30 frames. The 40 frames after that, 70 in
            // all, are enough for the interaction to finish.
            Assert.InRange(lord.charAct.interactionProgress, 0.4f, 0.6f);
            game.Run("frames 40");
            Assert.Null(lord.charAct.currentInteraction);

            // Out of reach, nothing is offered.
            lord.transform.position -= CameraControl.GetCameraFacingDirection() * 10f;
            game.Run("frames 2");
            Assert.Null(ControlManager.instance.hoverInteractObject);
        }
    }

    [Fact]
    public void TheForestIsHeardAroundTheLord()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            // Picks the tile with the most tree-deposit tiles within radius 6. OrderByDescending
            // is stable, so among tied tiles the one earliest in allTiles wins.
            lord.transform.position = WorldMapManager.instance.allTiles.OrderByDescending(t => WorldMapManager.instance.GetTilesAroundSimple(t, 6)
                .Count(n => n.resourceDeposit && n.resourceDeposit.depositType == ResourceDepositType.Trees)).First().position;
            game.Run("frames 200");
            // MasterAudio.played is the record of sounds started, and it is searched for the
            // forest ambience group.
            Assert.Contains(MasterAudio.played, s => s.group == "AmbienceForest");
        }
    }

    [Fact]
    public void TheDeadLordReturnsAndCanBeTakenAgain()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            Character enemy = EnemyInFront(game, lord);
            // Set to 5 so that a new leader is alive within the 320 frames run below.
            TownManager.instance.lordRespawnDelay = 5;
            // 1000 damage is far above the 500 health the HUD shows for a new lord.
            lord.charAct.GetHit(new HitData { character = enemy, hitDamage = new HitDamage { damage = 1000 } });
            game.Run("frames 2", "screen");
            Assert.False(lord.status.isAlive);
            // Action mode stays until the player leaves it, with a hint on how to.
            Assert.Equal(ControlMode.ActionMode, ControlManager.instance.controlMode);
            Assert.Contains("EXIT_ACTION_MODE", game.output.ToString());

            game.Run("press Tab", "frames 2");
            Assert.Equal(ControlMode.TacticalMode, ControlManager.instance.controlMode);
            game.Run("frames 320");
            Character next = TownManager.instance.lordSquad.leader;
            Assert.True(next.status.isAlive);
            // The living leader is a different Character from the dead one, so the dead lord's
            // object is not revived.
            Assert.NotEqual(lord, next);

            // Taking control again uses the same panel-then-Tab route as EnterActionMode.
            game.Run("click GUILordStatusPanel.OnClick", "press Tab", "frames 2");
            Assert.Equal(next, EntityManager.instance.player);
        }
    }

    /// <summary>
    /// Checks the state name on animator layer 0 only.
    /// </summary>
    static bool InState(Character c, string state) { return c.animator.GetCurrentAnimatorStateInfo(0).IsName(state); }

    [Fact]
    public void APressEarlyInASwingIsDroppedOneLaterChainsTheCombo()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            Character enemy = EnemyInFront(game, lord);
            float health = enemy.stats.health;

            // Within the first quarter second of a swing a press is neither taken nor queued.
            game.Run("press Mouse0", "frames 4", "press Mouse0", "frames 60");
            Assert.False(InState(lord, "Attack1b"));
            Assert.False(lord.status.isAttacking);
            // One blow takes 20, compared with no decimal places.
            Assert.Equal(health - 20, enemy.stats.health, 0);

            // Later in the swing it is queued and chains into the second swing, which hits again.
            PlaceInFront(lord, enemy);
            // The second press comes 16 frames in, late enough to be queued. Ten frames later the
            // animator is already in Attack1b.
            game.Run("press Mouse0", "frames 16", "press Mouse0", "frames 10");
            Assert.True(InState(lord, "Attack1b"));
            game.Run("frames 40");
            // 20 from the first section plus two more 20-point blows here gives 60 in total.
            Assert.Equal(health - 60, enemy.stats.health, 0);
        }
    }

    [Fact]
    public void BlockingHoldsTheLordAndHisSword()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            Vector3 start = lord.transform.position;
            // Block is held for one frame before W and the attack are given, and for 30 frames
            // neither moves the lord nor starts a swing.
            game.Run("down LeftAlt", "frames 1", "down W", "press Mouse0", "frames 30");
            Assert.False(lord.status.isAttacking);
            // Exact Vector3 equality: while blocking, the position must not change at all.
            Assert.Equal(start, lord.transform.position);
            // With the block released and W still held for 10 frames, the lord moves again.
            game.Run("up LeftAlt", "frames 10", "up W");
            Assert.NotEqual(start, lord.transform.position);
        }
    }

    [Fact]
    public void DashCostsStaminaAndWaitsForItsCooldown()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            float stamina = lord.stats.stamina;
            // The dash costs stamina at once.
            game.Run("press X", "frames 1");
            Assert.True(lord.playerControl.isDashing);
            Assert.True(lord.stats.stamina < stamina);
            // The second press comes 31 frames after the first and is refused. The third comes 52
            // frames after the first and is accepted, so the cooldown ends between those two
            // points.
            game.Run("frames 30", "press X", "frames 1");
            Assert.False(lord.playerControl.isDashing);
            game.Run("frames 20", "press X", "frames 1");
            Assert.True(lord.playerControl.isDashing);
        }
    }

    [Fact]
    public void AttackGroundHurtsAnEnemyInFront()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game);
            Character enemy = EnemyInFront(game, lord);
            float health = enemy.stats.health;
            // G triggers the ground attack, which must damage the enemy standing 1.5 units ahead.
            game.Run("press G", "frames 60");
            Assert.True(enemy.stats.health < health);
        }
    }

    [Fact]
    public void AbilityAndSpecialsAreRefusedWhileOnCooldown()
    {
        using (var game = new GameScene())
        {
            Character lord = EnterActionMode(game, true);
            SpecialAttack smash = lord.playerControl.specialAttack1;
            // The smash is used, and 70 frames later its remaining cooldown is read.
            game.Run("press Alpha2", "frames 70");
            float left = smash.cooldown;
            // A second press while cooling down starts no SkillSmash animation, and the cooldown
            // keeps falling.
            game.Run("press Alpha2", "frames 2");
            Assert.False(InState(lord, "SkillSmash"));
            Assert.True(smash.cooldown < left);
            // Only the special that was used shows its HUD cooldown panel; element 2 (the fire
            // sword) stays clear.
            Assert.True(Object.FindObjectsOfType<GUIPlayerHudSpecialAttackElement>().First(e => e.specialAttackNumber == 1).cooldownPanel.activeSelf);
            Assert.False(Object.FindObjectsOfType<GUIPlayerHudSpecialAttackElement>().First(e => e.specialAttackNumber == 2).cooldownPanel.activeSelf);

            // The right button drops a pending cast, and it does not swing either.
            AbilityScript ability = lord.equipment.ability;
            // Mouse1 cancels the armed ability. There is no cooldown and no normal swing, because
            // the right button is not an attack.
            game.Run("press Alpha1", "frames 1", "press Mouse1", "frames 2");
            Assert.Null(ControlManager.instance.castAbility);
            Assert.False(ability.onCooldown);
            Assert.False(lord.status.isAttacking);

            // Once the ability is on cooldown, a new Alpha1 press does not arm it.
            game.Run("press Alpha1", "frames 1", "press Mouse0", "frames 80");
            Assert.True(ability.onCooldown);
            game.Run("press Alpha1", "frames 1");
            Assert.Null(ControlManager.instance.castAbility);
        }
    }

    [Fact]
    public void TheToggleKeyNeedsOneOwnSquadWhoseLeaderCanBeControlled()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
            // Tab with nothing selected leaves the game in tactical mode.
            game.Run("press Tab", "frames 2");
            Assert.Equal(ControlMode.TacticalMode, ControlManager.instance.controlMode);

            // The start squad's militia have no player control.
            Squad militia = EntityManager.instance.allSquads.First(s => s.squadID == "MILITIA");
            ControlManager.instance.SelectSingleSquad(militia);
            game.Run("press Tab", "frames 2");
            Assert.Equal(ControlMode.TacticalMode, ControlManager.instance.controlMode);
            // No control target is recorded for the militia, so nothing is waiting for a later
            // Tab.
            Assert.Null(ControlManager.instance.targetControlCharacter);
        }
    }

    [Fact]
    public void OutOfActionModeTheLordFightsWithHisOwnAttacks()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
            Character lord = TownManager.instance.lordSquad.leader;
            Character enemy = EnemyInFront(game, lord);
            // Damage is measured on the enemy squad's pooled health. Only the lord's AI fights,
            // because the bandits' AI is switched off.
            float health = enemy.squad.stats.health;
            game.Run("frames 300");
            Assert.True(enemy.squad.stats.health < health);
        }
    }
}
