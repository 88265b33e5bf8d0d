using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// Squads obey the player: selection, orders, abilities, reinforcement and the fights they lead to.
public class SquadTests
{
    static Squad Militia { get { return EntityManager.instance.allSquads.First(s => s != null && s.squadID == "MILITIA"); } }
    static Squad Lord { get { return TownManager.instance.lordSquad; } }
    static ControlManager Control { get { return ControlManager.instance; } }

    static GameScene NewGame()
    {
        var game = new GameScene();
        // The same map each time, whatever ran before.
        Random.InitState(1);
        game.Run("click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
        Assert.True(GameManager.instance.gameInProgress, game.output.ToString());
        // The minimap's map area is still a placeholder in the middle of the screen here (the
        // minimap is another job's), where a held left button moves the camera: it is left out.
        Minimap.instance.enabled = false;
        return game;
    }

    // The pointer over a point of the world, as the main camera shows it.
    static string Mouse(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return "mouse " + p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
    }

    // The pointer over a troop of the squad where no other squad's troop is in front of it.
    static string Troop(Squad squad)
    {
        foreach (Character troop in squad.troops)
            foreach (Vector3 offset in new[] { Vector3.zero, new Vector3(0, 0.8f, 0.4f), new Vector3(0.4f, 0.8f, 0.4f), new Vector3(-0.4f, 0.8f, 0.4f) })
            {
                Vector3 screen = Camera.main.WorldToScreenPoint(troop.transform.position + offset);
                RaycastHit first = Physics.RaycastAll(Camera.main.ScreenPointToRay(screen), 1000f).Where(h => h.collider.GetComponentInParent<Character>() != null).OrderBy(h => h.distance).FirstOrDefault();
                if (first.collider != null && first.collider.GetComponentInParent<Character>().squad == squad)
                    return "mouse " + screen.x.ToString(CultureInfo.InvariantCulture) + " " + screen.y.ToString(CultureInfo.InvariantCulture);
            }
        throw new Xunit.Sdk.XunitException("no troop of " + squad.squadID + " in sight");
    }

    static Squad SpawnEnemy(Vector3 position)
    {
        Squad bandits = Object.Instantiate(Global.instance.characters.GetSquad("BANDIT"), position, Quaternion.identity);
        bandits.team = Team.Attacker;
        PlayerInput.Frames(2);
        return bandits;
    }

    [Fact]
    public void SquadsAreSelectedByClickAndByBox()
    {
        using (var game = NewGame())
        {
            game.Run(Troop(Militia), "press Mouse0", "screen");
            Assert.Equal(new[] { Militia }, Control.selectedSquads);
            Assert.Contains("[squadName] SQUAD_NAME_MILITIA", game.output.ToString());

            // A box around the keep takes both squads; a click on empty ground lets them go.
            game.Run(Mouse(new Vector3(-10, 0, -10)), "down Mouse0", "frames 1", Mouse(new Vector3(20, 0, 20)), "frames 1", "up Mouse0", "frames 1");
            Assert.Equal(2, Control.selectedSquads.Count);
            Assert.Contains(Lord, Control.selectedSquads);
            Assert.True(Militia.status.isSelected);
            game.Run(Mouse(new Vector3(40, 0, 40)), "press Mouse0");
            Assert.Empty(Control.selectedSquads);

            // The lord's status panel selects the lord.
            game.Run("click GUILordStatusPanel.OnClick");
            Assert.Equal(new[] { Lord }, Control.selectedSquads);
        }
    }

    [Fact]
    public void SelectionRulesShiftEnemiesAndGroups()
    {
        using (var game = NewGame())
        {
            Squad bandits = SpawnEnemy(new Vector3(-15, 0, 25));
            // Shift adds a squad, and a second shift-click takes it out again.
            game.Run(Troop(Militia), "press Mouse0", "down LeftShift", Troop(Lord), "press Mouse0", "up LeftShift");
            Assert.Equal(new[] { Militia, Lord }, Control.selectedSquads);
            game.Run("down LeftShift", Troop(Militia), "press Mouse0", "up LeftShift");
            Assert.Equal(new[] { Lord }, Control.selectedSquads);

            // An enemy is selected alone to be looked at, shift or not, and a box leaves it out.
            game.Run("down LeftShift", Troop(bandits), "press Mouse0", "up LeftShift");
            Assert.Equal(new[] { bandits }, Control.selectedSquads);
            game.Run(Mouse(new Vector3(-40, 0, -10)), "down Mouse0", "frames 1", Mouse(new Vector3(20, 0, 40)), "frames 1");
            Assert.True(bandits.banner.IsInBoxSelect());
            game.Run("up Mouse0", "frames 1");
            Assert.Equal(new[] { Militia, Lord }.OrderBy(s => s.GetHashCode()), Control.selectedSquads.OrderBy(s => s.GetHashCode()));

            // Ctrl+2 makes the selection group 2; pressing 2 later brings it back.
            game.Run("down LeftControl", "press Alpha2", "up LeftControl");
            Assert.Equal(2, Militia.stats.selectionGroup);
            Assert.Equal(0, bandits.stats.selectionGroup);
            game.Run(Mouse(new Vector3(40, 0, 40)), "press Mouse0", "press Alpha2");
            Assert.Equal(2, Control.selectedSquads.Count);
            // In the HUD, a click on a squad's element keeps it alone; shift-click drops it.
            Squad second = Control.selectedSquads[1];
            game.Run("hover GUISquadMultiSelectElement 1", "press Mouse0");
            Assert.Equal(new[] { second }, Control.selectedSquads);
            game.Run("hover", "press Alpha2", "down LeftShift", "hover GUISquadMultiSelectElement 0", "press Mouse0", "up LeftShift", "hover");
            Assert.Equal(new[] { second }, Control.selectedSquads);
            // A new group 2 takes the number from the squads left out of it.
            game.Run(Troop(Lord), "press Mouse0", "down LeftControl", "press Alpha2", "up LeftControl");
            Assert.Equal(0, Militia.stats.selectionGroup);
            Assert.Equal(2, Lord.stats.selectionGroup);
        }
    }

    [Fact]
    public void RightClickOnGroundSendsSquadsThereInARow()
    {
        using (var game = NewGame())
        {
            game.Run(Mouse(new Vector3(-10, 0, -10)), "down Mouse0", "frames 1", Mouse(new Vector3(20, 0, 20)), "frames 1", "up Mouse0", "frames 1");
            Vector3 target = new Vector3(20, 0, 5);
            game.Run(Mouse(target), "press Mouse1");
            Assert.True(Control.commandMarker.gameObject.activeSelf && Vector3.Distance(Control.commandMarker.transform.position, target) < 1f);
            Vector3 lordGoal = Lord.command.movePosition, militiaGoal = Militia.command.movePosition;
            // Side by side across the way, formationSpacing apart, around the clicked point.
            Assert.Equal(Control.formationSpacing, Vector3.Distance(lordGoal, militiaGoal), 1);
            Assert.True(Vector3.Distance((lordGoal + militiaGoal) / 2, target) < 1f);

            game.Run("frames 400");
            Assert.True(Vector3.Distance(Lord.leader.transform.position, lordGoal) < 1f, Lord.leader.transform.position + " " + lordGoal);
            Assert.True(Vector3.Distance(Militia.leader.transform.position, militiaGoal) < 1f, Militia.leader.transform.position + " " + militiaGoal);
            Assert.Equal(Vector3.zero, Militia.command.movePosition);
        }
    }

    [Fact]
    public void AttackedEnemyFightsBackAndLosesTroops()
    {
        using (var game = NewGame())
        {
            // Out of the lord's reach beside the keep, so the kills are the militia's own.
            Squad bandits = SpawnEnemy(new Vector3(5, 0, 45));
            game.Run(Troop(Militia), "press Mouse0", Troop(bandits), "press Mouse1");
            Assert.Equal(bandits, Militia.command.attackTarget);

            for (int i = 0; i < 20 && bandits.troops.Count == 6; i++) game.Run("frames 120");
            Assert.True(bandits.troops.Count < 6, "bandits " + bandits.troops.Count);
            Assert.True(Militia.stats.health < Militia.stats.maxHealth);
            Assert.True(Militia.stats.kills > 0);
            Assert.True(Militia.stats.veterancyExperience > 0);
            Assert.True(GameManager.instance.gameStats.kills > 0);
        }
    }

    [Fact]
    public void AttackMoveStopsToFightEnemiesOnTheWay()
    {
        using (var game = NewGame())
        {
            Squad bandits = SpawnEnemy(new Vector3(15, 0, 35));
            Vector3 beyond = new Vector3(15, 0, 50);
            game.Run(Troop(Militia), "press Mouse0", "down LeftControl", Mouse(beyond), "press Mouse1", "up LeftControl");
            Assert.True(Militia.command.attackMove);

            // Still ordered on, the squad fights the enemies it meets instead of walking past.
            game.Run("frames 400");
            Assert.NotEqual(Vector3.zero, Militia.command.movePosition);
            Assert.NotNull(Militia.leader.charAI.target);
            Assert.True(Militia.leader.transform.position.z < 45f);
            Assert.True(bandits.stats.health < bandits.stats.maxHealth);
        }
    }

    [Fact]
    public void StopHaltsAndFollowGoesAfterAFriend()
    {
        using (var game = NewGame())
        {
            game.Run(Troop(Lord), "press Mouse0", Mouse(new Vector3(40, 0, 5)), "press Mouse1", "frames 30");
            Assert.NotEqual(Vector3.zero, Lord.command.movePosition);
            game.Run("click GUISquadCommandPanel.ClickStop");
            Assert.Equal(Vector3.zero, Lord.command.movePosition);

            game.Run(Troop(Militia), "press Mouse0", Troop(Lord), "press Mouse1");
            Assert.Equal(Lord, Militia.command.followTarget);

            // Disband asks first; once confirmed the squad is gone.
            game.Run("click GUISquadCommandPanel.ClickDisband", "click GUIConfirmationBox.ClickConfirm", "frames 2");
            Assert.DoesNotContain(EntityManager.instance.allSquads, s => s != null && s.squadID == "MILITIA");
        }
    }

    [Fact]
    public void AbilityIsAimedAndCastWhereThePlayerClicks()
    {
        using (var game = NewGame())
        {
            game.Run(Troop(Militia), "press Mouse0", "frames 1", "click GUISquadAbilityButton.OnClick");
            AbilityScript ability = Militia.leader.equipment.ability;
            Assert.Equal(ability, Control.castAbility);
            // The right button gives up aiming.
            game.Run("press Mouse1");
            Assert.Null(Control.castAbility);
            Assert.Null(Militia.command.castAbility);

            Vector3 target = new Vector3(5, 0, 30);
            game.Run("click GUISquadAbilityButton.OnClick", Mouse(target), "frames 1");
            Assert.True(Vector3.Distance(Control.targetCastPosition, target) < 0.5f);
            game.Run("press Mouse0");
            Assert.Null(Control.castAbility);
            Assert.Equal(ability, Militia.command.castAbility);

            // The squad walks into range, then casts.
            game.Run("frames 400");
            Assert.Null(Militia.command.castAbility);
            Assert.True(ability.cooldown > 0);
            Assert.True(Vector3.Distance(Militia.leader.transform.position, target) <= ability.castRange + 0.5f);
        }
    }

    [Fact]
    public void ReinforcementCostsItsPriceAndBringsTheSquadBack()
    {
        using (var game = NewGame())
        {
            Militia.troops[3].charAct.Die();
            game.Run("frames 60");
            Assert.Equal(5, Militia.troopCount);
            TownManager.instance.resources.gold = 100;
            game.Run(Troop(Militia), "press Mouse0", "hover GUISquadReinforceButton", "press Mouse0");
            Assert.Equal(1, Militia.reinforcementData.amount);
            Assert.Equal(90f, TownManager.instance.resources.gold, 0);
            // A second troop is more than the squad lacks.
            game.Run("press Mouse0");
            Assert.Equal(1, Militia.reinforcementData.amount);
            // The right button cancels and refunds; queue again.
            game.Run("press Mouse1");
            Assert.Equal(0, Militia.reinforcementData.amount);
            Assert.Equal(100f, TownManager.instance.resources.gold, 0);
            game.Run("press Mouse0", "hover", "frames 320");
            Assert.Equal(6, Militia.troopCount);
            Assert.Equal(0, Militia.reinforcementData.amount);
            Assert.Equal(90f, TownManager.instance.resources.gold, 0);
        }
    }

    [Fact]
    public void HitRulesBlockGroundedVeterancyAndResistance()
    {
        using (var game = NewGame())
        {
            Squad bandits = SpawnEnemy(new Vector3(-30, 0, 30));
            Character attacker = bandits.leader, target = Militia.troops.First(t => !t.traits.isCaptain);
            System.Func<HitData> hit = () => new HitData { character = attacker, hitDamage = new HitDamage { damage = 10 } };
            Assert.Equal(10f, target.stats.GetHitResult(hit()).damage.damage, 3);

            // A sure block takes the damage down to a fifth; an unblockable hit gets through.
            target.stats.blockChance = 100;
            HitResult blocked = target.stats.GetHitResult(hit());
            Assert.Equal(HitOutcome.Block, blocked.outcome);
            Assert.Equal(2f, blocked.damage.damage, 3);
            HitData unblockable = hit();
            unblockable.unblockable = true;
            Assert.Equal(HitOutcome.Hit, target.stats.GetHitResult(unblockable).outcome);

            // A grounded target cannot block, and a ground attack deals it four times the damage.
            target.status.isGrounded = true;
            HitData ground = hit();
            ground.hitDamage.groundAttack = true;
            HitResult grounded = target.stats.GetHitResult(ground);
            Assert.Equal(HitOutcome.Hit, grounded.outcome);
            Assert.Equal(40f, grounded.damage.damage, 3);
            Assert.Equal(10f, ground.hitDamage.damage);
            target.status.isGrounded = false;
            target.stats.blockChance = 0;

            // A veteran attacker hits 20 % harder, an elite defender takes 30 % less; invaders have no veterancy.
            bandits.stats.veterancyRank = SquadVeterancyRank.Veteran;
            Militia.stats.veterancyRank = SquadVeterancyRank.Elite;
            Assert.Equal(10f * 1.2f * 0.7f, target.stats.GetHitResult(hit()).damage.damage, 3);
            bandits.isInvader = true;
            Assert.Equal(10f * 0.7f, target.stats.GetHitResult(hit()).damage.damage, 3);
            Militia.stats.veterancyRank = SquadVeterancyRank.Recruit;

            // Arrow resistance keeps a quarter of an arrow's damage; a squad reduction never heals.
            target.stats.attributes.Add(CharacterAttribute.ArrowResistance);
            HitData arrow = hit();
            arrow.isArrow = true;
            Assert.Equal(2.5f, target.stats.GetHitResult(arrow).damage.damage, 3);
            Assert.Equal(10f, target.stats.GetHitResult(hit()).damage.damage, 3);
            Militia.stats.damageReductionModifier = 2f;
            Assert.Equal(0f, target.stats.GetHitResult(hit()).damage.damage, 3);
        }
    }
}
