/*
 * Plays the invasion side of a game through scripted GUI input. It covers starting waves, spawning
 * and marching invaders, fights at the keep, wave and stage ends, boss waves, neutral camps and
 * the mysterious cave, rewards, the victory and defeat debriefs, endless mode, and continuing a
 * save made during an attack. Each test builds a fresh GameScene and starts a game from the main
 * menu. The helpers shorten the slow parts: Kill lands a lethal hit through GetHit, Warp moves a
 * squad's troops, MarchedInvaders starts a wave and brings its invaders beside the militia, and
 * ClearWave kills arrivals until the attack ends. Checks read InvasionManager and other singletons
 * and "screen" dumps in game.output.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InvasionTests
{
    static InvasionManager Invasion { get { return InvasionManager.instance; } }

    static void StartNewGame(GameScene game)
    {
        // New Game opens the new-game screen and Start Game begins the game. Sixty frames let it
        // settle, and the assert message carries the full output to help when the start fails.
        game.Run("click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
        Assert.True(GameManager.instance.gameInProgress, game.output.ToString());
    }

    static void StartWave(GameScene game)
    {
        // The start button only asks; the confirmation actually starts the attack, as the first
        // test shows.
        game.Run("click GUIMapOptionsPanel.ClickStartWave", "click GUIConfirmationBox.ClickConfirm");
        Assert.True(Invasion.attackInProgress);
    }

    static List<Character> Invaders()
    {
        // Flattens the troops of all invader squads. Null squads and null characters are dropped,
        // and Unity treats destroyed objects as null, so only live invaders are returned.
        return EntityManager.instance.allSquads.Where(s => s != null && s.isInvader).SelectMany(s => s.troops).Where(c => c != null).ToList();
    }

    // A killing blow through the game's damage path, for the tests whose point is not the fight.
    static void Kill(Character c, Character by = null)
    {
        // The 100000 damage is far above any health in these tests. Both the hit position and its
        // origin are the victim's own position, and by may be null.
        c.charAct.GetHit(new HitData { character = by, hitPosition = c.transform.position, hitOrigin = c.transform.position, hitDamage = new HitDamage { damage = 100000 } });
    }

    // Kills each invader as it arrives until the wave is over.
    static void ClearWave(GameScene game)
    {
        // The militia's first troop is credited with every kill. Militia uses First, so a game
        // without a MILITIA squad fails here.
        Character militia = Militia.troops[0];
        // At most 40 rounds of 30 frames. Each round kills only the invaders spawned so far,
        // because the wave keeps spawning between rounds.
        for (int i = 0; i < 40 && Invasion.attackInProgress; i++)
        {
            foreach (Character c in Invaders()) Kill(c, militia);
            game.Run("frames 30");
        }
        Assert.False(Invasion.attackInProgress);
    }

    // Moves a squad's troops, as a long march would.
    static void Warp(Squad squad, Vector3 position)
    {
        // Every troop goes to the same point, so the squad arrives together.
        foreach (Character c in squad.troops) c.charAI.WarpToPosition(position);
    }

    /// <summary>
    /// Looked up fresh on each use, so it reflects the current squad list.
    /// </summary>
    static Squad Militia { get { return EntityManager.instance.allSquads.First(s => s.squadID == "MILITIA"); } }

    [Fact]
    public void StartedWaveSpawnsInvadersAtAnEntranceThatMarchOnTheTown()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            // Clicking the start button alone shows a confirmation and starts nothing.
            game.Run("click GUIMapOptionsPanel.ClickStartWave", "screen");
            Assert.Contains("[messageText] CONFIRM_START_WAVE", game.output.ToString());
            Assert.False(Invasion.attackInProgress);
            game.Run("click GUIConfirmationBox.ClickConfirm", "screen");
            Assert.Contains("[text] WAVE 1", game.output.ToString());
            Assert.True(Invasion.attackInProgress);
            // Once the wave runs, the start button is hidden.
            Assert.False(GUIMapOptionsPanel.instance.starWaveButton.activeSelf);
            // The minimap marks the keep and the invaders' entrance.
            Assert.Contains(Minimap.instance.markers, m => m.targetObject == TownManager.instance.keep.gameObject);
            // Exactly one marker for the invaders' entrance.
            Assert.Equal(1, Minimap.instance.invasionShipMarkerHolder.childCount);

            // One squad a second: the wave's three bandit squads.
            game.Run("frames 240");
            List<Squad> invaders = EntityManager.instance.allSquads.Where(s => s.isInvader).ToList();
            // After 240 frames all three squads are out and nothing remains in the invasion force.
            Assert.Equal(3, invaders.Count);
            Assert.Empty(Invasion.invasionForce);
            Vector3 keep = TownManager.instance.keep.centerPosition;
            // The farthest first troop's distance to the keep is the baseline for the march check
            // below.
            float start = invaders.Max(s => Vector3.Distance(s.troops[0].transform.position, keep));
            Assert.All(invaders, s => Assert.Equal(Team.Attacker, s.team));
            // Each squad spawned within spawnRadius plus a margin of 2 of some map entrance.
            Assert.All(invaders, s => Assert.Contains(EntityManager.instance.mapEntrances,
                e => Vector3.Distance(e.transform.position, s.troops[0].transform.position) < Invasion.spawnRadius + 2));

            // After their rest they march on the keep, the only building.
            game.Run("frames 420");
            Assert.All(invaders, s => Assert.Equal(TownManager.instance.keep, s.invaderAttackGoal));
            // Even the farthest squad must now be at least 5 units nearer the keep.
            Assert.True(invaders.Max(s => Vector3.Distance(s.troops[0].transform.position, keep)) < start - 5);
            Assert.Equal(MusicTrackType.Attack, MusicSoundManager.instance.currentTrack.trackType);
        }
    }

    // The wave's squads, once spawned, brought beside the militia by the keep as their long march would.
    static List<Character> MarchedInvaders(GameScene game)
    {
        StartWave(game);
        game.Run("frames 200");
        // The meeting point is 15 units along x from the militia's leader.
        Vector3 town = Militia.leader.transform.position + new Vector3(15, 0, 0);
        // ToList takes a snapshot before the warps, so the squad list is not enumerated while
        // troops move.
        foreach (Squad s in EntityManager.instance.allSquads.Where(s => s.isInvader).ToList()) Warp(s, town);
        return Invaders();
    }

    [Fact]
    public void InvadersAtTheTownFightItsSquadsAndBuildings()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            BuildingKeep keep = TownManager.instance.keep;
            List<Character> invaders = MarchedInvaders(game);
            List<Character> militia = Militia.troops.ToList();
            // Runs up to 30 rounds of 30 frames while the keep, the whole militia or the whole
            // invader group is still unhurt. In Unity, c is false for a destroyed character, so
            // the dead do not count as unhurt.
            for (int i = 0; i < 30 && (keep.stats.health == keep.stats.maxHealth || militia.All(c => c && c.stats.health == c.stats.maxHealth)
                || invaders.All(c => c && c.stats.health == c.stats.maxHealth)); i++) game.Run("frames 30");

            // Their swords hurt the militia, the militia's theirs, and their blows on the keep flash its panel.
            Assert.Contains(militia, c => !c || c.stats.health < c.stats.maxHealth);
            Assert.Contains(invaders, c => !c || c.stats.health < c.stats.maxHealth);
            Assert.True(keep.stats.health < keep.stats.maxHealth);
            // Every living invader is attacking the keep.
            Assert.All(Invaders(), c => Assert.Equal(keep, c.charAI.targetBuilding));
            Assert.True(GUIKeepStatusPanel.instance.flashAnim.gameObject.activeSelf);
        }
    }

    [Fact]
    public void WaveEndsWhenItsInvadersAreDeadAndItsRewardsAppear()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            // With 1000 damage the militia ends the wave within the loop's budget.
            foreach (Character c in Militia.troops) c.stats.damage.damage = 1000;
            MarchedInvaders(game);
            for (int i = 0; i < 40 && Invasion.attackInProgress; i++) game.Run("frames 30");
            Assert.False(Invasion.attackInProgress);
            // The wave counter moves on to 2 once the wave is over.
            Assert.Equal(2, Invasion.currentWave);
            Assert.True(GameManager.instance.gameStats.kills >= 18);
            Assert.NotEmpty(TownManager.instance.rewardList);
            Assert.True(GUIMapOptionsPanel.instance.rewardFlash.gameObject.activeSelf);
            Assert.True(Invasion.waveEndMessage.gameObject.activeSelf);
            Assert.False(Invasion.stageEndMessage.gameObject.activeSelf);
            Assert.True(GUIMapOptionsPanel.instance.starWaveButton.activeSelf);
            // The next wave is already generated. Wave 2 is not a boss wave, so by the rule tested
            // below its force is 2 + 2 = 4.
            Assert.Equal(4, Invasion.invasionForce.Count);
            // Saved at the start of the game and at the end of the wave.
            Assert.Equal(2, game.output.ToString().Split('\n').Count(l => l.Trim() == "Game Saved"));
        }
    }

    [Fact]
    public void BossWaveEndsTheStageAndTheNextStageShowsItsBoss()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            Invasion.currentWave = 3;
            // Wave 3 is a boss wave, so its force ends with the boss squad, which is also
            // currentBoss.
            Invasion.GenerateInvasionForce();
            Squad boss = Invasion.invasionForce.Last();
            Assert.Equal(SquadTier.Boss, boss.tier);
            Assert.Equal(Invasion.currentBoss, boss);
            // Keeps only the boss, so the fight is against him alone.
            Invasion.invasionForce = new List<Squad> { boss };
            List<Character> militia = Militia.troops.ToList();
            foreach (Character c in militia) c.stats.damage.damage = 500;
            MarchedInvaders(game);
            Assert.Equal(MusicTrackType.Boss, MusicSoundManager.instance.currentTrack.trackType);
            for (int i = 0; i < 40 && Invasion.attackInProgress; i++) game.Run("frames 30");
            Assert.False(Invasion.attackInProgress);
            // The warlord's sword hurt the militia before he fell.
            Assert.Contains(militia, c => !c || c.stats.health < c.stats.maxHealth);
            game.Run("screen");
            Assert.Contains("[text] BOSS_DEFEATED_MESSAGE", game.output.ToString());
            // The stage ends, the wave moves on to 4, and a boss is already set for the next
            // stage.
            Assert.Equal(4, Invasion.currentWave);
            Assert.True(Invasion.stageEndMessage.gameObject.activeSelf);
            Assert.False(Invasion.waveEndMessage.gameObject.activeSelf);
            Assert.NotNull(Invasion.currentBoss);
            // Ending the stage is not a victory.
            Assert.False(GameManager.instance.victoryInProgress);

            // Five seconds later the stage message names the next stage's boss.
            Invasion.stageMessage.Hide();
            game.Run("frames 310");
            // Records the output length before the dump, so the search below sees only text from
            // this "screen" call.
            int shown = game.output.ToString().Length;
            game.Run("screen");
            Assert.False(Invasion.stageEndMessage.gameObject.activeSelf);
            Assert.True(Invasion.stageMessage.gameObject.activeSelf);
            Assert.Contains("[bossText] SQUAD_NAME_WARLORD", game.output.ToString().Substring(shown));
        }
    }

    [Fact]
    public void RazedCampPaysItsReward()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            // The first neutral camp that is not the mysterious cave.
            NeutralCamp camp = EntityManager.instance.allNeutralCamps.First(c => !c.mysteriousCave);
            Assert.True(camp.banner.gameObject.activeSelf);
            int reward = camp.stats.rewardAmount;
            ResourceType type = camp.stats.rewardType;
            // The town's stock of the reward's resource before the raze.
            float before = TownManager.instance.resources.GetResourceAmount(type);

            // Its defenders come out at the player's squad once it is near.
            game.Run("frames 60");
            // With the militia far away, the camp sends no one out.
            Assert.Empty(camp.defenders);
            Warp(Militia, camp.transform.position + new Vector3(15, 0, 0));
            game.Run("frames 60");
            Assert.Equal(camp.stats.defenderCount, camp.defenders.Count);
            // The defenders number defenderCount and fight on the attacking team.
            Assert.All(camp.defenders, d => Assert.Equal(Team.Attacker, d.team));

            // The tile is kept because the camp object will be destroyed, and its rubble is
            // checked there.
            WorldMapTile tile = camp.occupyingTiles[0];
            foreach (Character d in camp.defenders.ToList()) Kill(d, Militia.troops[0]);
            game.Run("frames 2", "screen");
            // Unity's == reports a destroyed object as null, which shows the camp itself is gone.
            Assert.True(camp == null);
            Assert.True(tile.rubbleModel != null);
            Assert.DoesNotContain(camp, EntityManager.instance.allNeutralCamps);
            // The stock rises by exactly the reward amount.
            Assert.Equal(before + reward, TownManager.instance.resources.GetResourceAmount(type));
            Assert.Contains("[messageText] NEUTRAL_CAMP_DESTROY_MESSAGE", game.output.ToString());
            Assert.Contains("[amountText] +" + reward, game.output.ToString());
        }
    }

    [Fact]
    public void MysteriousCaveWakesWhenTheOtherCampsAreGoneAndPaysOnRaze()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            // Single throws unless the map has exactly one mysterious cave.
            NeutralCamp cave = EntityManager.instance.allNeutralCamps.Single(c => c.mysteriousCave);
            Assert.True(cave.inactive);
            Assert.False(cave.banner.gameObject.activeSelf);

            // Asleep, it sends nobody out.
            Warp(Militia, cave.transform.position + new Vector3(15, 0, 0));
            game.Run("frames 60");
            Assert.Empty(cave.defenders);

            List<NeutralCamp> others = EntityManager.instance.allNeutralCamps.Where(c => c != cave).ToList();
            // Razes every other camp but one. The cave stays asleep until the last of them is
            // gone.
            others.Take(others.Count - 1).ToList().ForEach(c => c.Raze());
            game.Run("frames 2");
            Assert.True(cave.inactive);
            others.Last().Raze();
            game.Run("frames 2", "screen");
            Assert.False(cave.inactive);
            Assert.True(cave.banner.gameObject.activeSelf);
            Assert.Contains("[messageText] NEUTRAL_CAMP_MYSTERIOUSCAVE_ACTIVATE", game.output.ToString());

            game.Run("frames 60");
            // The awake cave sends out eight defenders once the militia is nearby.
            Assert.Equal(8, cave.defenders.Count);
            float gold = TownManager.instance.resources.gold;
            foreach (Character d in cave.defenders.ToList()) Kill(d, Militia.troops[0]);
            game.Run("frames 2", "screen");
            Assert.True(cave == null);
            // Razing the cave pays 5000 gold, compared after rounding to whole numbers.
            Assert.Equal(gold + 5000, TownManager.instance.resources.gold, 0);
            Assert.Contains("[messageText] NEUTRAL_CAMP_MYSTERIOUSCAVE_REWARD", game.output.ToString());
            // The reward includes a SMELLY_KNIGHT squad on the player's side.
            Assert.Contains(EntityManager.instance.allSquads, s => s.squadID == "SMELLY_KNIGHT" && s.team == Team.Defender);
            // He is a hero: the hero status panel shows him.
            Assert.Equal(1, GUIHeroStatusPanel.instance.elementHolder.childCount);
            Assert.True(PlayerManager.instance.playerStats.mysteriousCaveDestroyed);
            Assert.Contains("DESTROY_MYSTERIOUSCAVE", SteamManager.unlockedAchievements);
        }
    }

    [Fact]
    public void RewardsPanelHandsRewardsToTheLord()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            StartWave(game);
            // The helper asserts the wave has ended, which produces the reward list.
            ClearWave(game);
            // Ensures at least one reward in case the wave gave none.
            TownManager.instance.rewardList.Add(Global.instance.items.GetLordItem("RING"));
            // A copy, because the live list shrinks as rewards are taken.
            List<LordItem> rewards = TownManager.instance.rewardList.ToList();
            int available = PlayerManager.instance.availableLordItems.Count;

            game.Run("click GUIMapOptionsPanel.ClickRewards");
            Assert.True(GUIInGameRewardsPanel.isActive);
            Assert.False(GUIMapOptionsPanel.instance.rewardFlash.gameObject.activeSelf);
            // The panel shows one element per reward.
            Assert.Equal(rewards.Count, GUIInGameRewardsPanel.instance.rewardPanel.elements.Count);

            GUILordItemElement first = GUIInGameRewardsPanel.instance.rewardPanel.elements[0];
            LordItem taken = first.item;
            // Hovering the element by its GameObject name and pressing the left button moves that
            // reward into the lord's items and the panel's inventory.
            game.Run("hover " + first.gameObject.name, "press Mouse0");
            Assert.Equal(rewards.Count - 1, TownManager.instance.rewardList.Count);
            Assert.Contains(taken, PlayerManager.instance.availableLordItems);
            Assert.Equal(available + 1, PlayerManager.instance.availableLordItems.Count);
            Assert.Equal(available + 1, GUIInGameRewardsPanel.instance.itemInventoryPanel.elements.Count);

            // With the lord's items at their limit, a reward stays a reward.
            PlayerManager.instance.maxLordItems = available + 1;
            GUILordItemElement next = GUIInGameRewardsPanel.instance.rewardPanel.elements[0];
            game.Run("hover " + next.gameObject.name);
            // Confirms the hover landed, so an unchanged count below comes from the limit and not
            // from a missed click.
            Assert.Equal(next.gameObject, GameGUI.instance.hoverObject);
            game.Run("press Mouse0");
            Assert.Equal(rewards.Count - 1, TownManager.instance.rewardList.Count);
            Assert.Equal(available + 1, PlayerManager.instance.availableLordItems.Count);

            // A bare "hover" clears the hover before the panel is closed.
            game.Run("hover", "click GUIInGameRewardsPanel.ClosePanel");
            Assert.False(GUIInGameRewardsPanel.isActive);
        }
    }

    // Wave 15, the boss wave that ends stage 5, is the last unless the game is endless.
    static void ClearFinalWave(GameScene game)
    {
        // Generates the final wave's force, then keeps only its boss so the fight stays short.
        Invasion.currentWave = Invasion.finalWave;
        Invasion.GenerateInvasionForce();
        Invasion.invasionForce = new List<Squad> { Invasion.currentBoss };
        StartWave(game);
        ClearWave(game);
    }

    [Fact]
    public void VictoryShowsTheDebriefAndKeepPlayingGoesOnInEndlessMode()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            ClearFinalWave(game);
            // Clearing the final wave outside endless mode brings victory, its music and
            // fireworks, but the debrief has not opened yet.
            Assert.True(GameManager.instance.victoryInProgress);
            Assert.Equal(MusicTrackType.Victory, MusicSoundManager.instance.currentTrack.trackType);
            Assert.NotEmpty(Object.FindObjectsOfType<Firework>());
            Assert.False(GUIDebriefScreen.isActive);

            // The debrief follows the victory music; the final wave's rewards may all be of rarities
            // this game has no items of, so one is added.
            TownManager.instance.rewardList.Add(Global.instance.items.GetLordItem("RING"));
            // The 840 frames cover the victory music before the debrief opens.
            game.Run("frames 840", "screen");
            string screen = game.output.ToString();
            Assert.True(GUIDebriefScreen.isActive);
            Assert.Contains("[titleText] DEBRIEF_VICTORY_NAME", screen);
            Assert.Contains("[killsText] " + GameManager.instance.gameStats.kills, screen);
            Assert.Contains("[difficulty] DIFFICULTY_MEDIUM_NAME", screen);
            Assert.True(GUIDebriefScreen.instance.screenVictory.victoryButtons.activeSelf);
            Assert.False(GUIDebriefScreen.instance.screenVictory.defeatButtons.activeSelf);
            // The game is stopped while the debrief is up.
            Assert.True(GameManager.instance.gameStopped);

            // A reward taken on the debrief goes to the lord's items.
            GUIDebriefScreenRewardPanel rewardPanel = GUIDebriefScreen.instance.screenVictory.rewardPanel;
            int rewards = TownManager.instance.rewardList.Count;
            Assert.Equal(rewards, rewardPanel.elements.Count);
            LordItem taken = rewardPanel.elements[0].item;
            game.Run("hover " + rewardPanel.elements[0].gameObject.name, "press Mouse0", "hover");
            Assert.Contains(taken, PlayerManager.instance.availableLordItems);
            Assert.Equal(rewards - 1, TownManager.instance.rewardList.Count);

            // Keep Playing asks for confirmation first. The frames afterwards let endless mode
            // begin.
            game.Run("click GUIDebriefScreenVictory.ClickKeepPlaying", "click GUIConfirmationBox.ClickConfirm", "frames 2");
            Assert.True(Invasion.endlessMode);
            Assert.False(GUIDebriefScreen.isActive);
            Assert.Empty(Object.FindObjectsOfType<Firework>());
            Assert.True(GameManager.instance.gameInProgress);
            // Play resumes at the wave after the final one, with its force ready and the stage
            // message up.
            Assert.Equal(Invasion.finalWave + 1, Invasion.currentWave);
            Assert.NotEmpty(Invasion.invasionForce);
            Assert.True(Invasion.stageMessage.gameObject.activeSelf);
            Assert.True(SaveLoad.SavedGameInProgress());

            // StartWave asserts that a wave can start again.
            StartWave(game);
        }
    }

    [Fact]
    public void InEndlessModeTheFinalWaveOnlyEndsAStage()
    {
        using (var game = new GameScene())
        {
            // The endless toggle is set on the new-game screen before starting. StartNewGame is
            // not used because it would start without the toggle.
            game.Run("click MainMenuScreenBase.ClickNewGame", "click GUIEndlessModeToggle.ClickToggle");
            game.Run("click MainMenuScreenNewGame.ClickStartGame", "frames 60");
            ClearFinalWave(game);
            Assert.False(GameManager.instance.victoryInProgress);
            Assert.Empty(Object.FindObjectsOfType<Firework>());
            Assert.True(Invasion.stageEndMessage.gameObject.activeSelf);
            // In endless mode the final wave only ends a stage, and the counter goes past
            // finalWave.
            Assert.Equal(Invasion.finalWave + 1, Invasion.currentWave);
        }
    }

    [Fact]
    public void DestroyedKeepShowsTheDefeatDebriefAndDeletesTheSave()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            // A save exists from the game start, so the check at the end shows the defeat removed
            // it.
            Assert.True(SaveLoad.SavedGameInProgress());
            BuildingKeep keep = TownManager.instance.keep;
            WorldMapTile tile = keep.occupyingTiles[0];
            // With 200 damage per blow the invaders can bring the keep down within the budget.
            foreach (Character c in MarchedInvaders(game)) c.stats.damage.damage = 200;
            // keep turns false in Unity once the keep is destroyed, which ends the loop early.
            for (int i = 0; i < 40 && keep; i++) game.Run("frames 30");
            game.Run("frames 2", "screen");
            Assert.True(keep == null);
            Assert.True(tile.rubbleModel != null);
            Assert.True(GameManager.instance.gameEnded);
            Assert.True(GUIDebriefScreen.isActive);
            Assert.True(GUIDebriefScreen.instance.isDefeat);
            Assert.Equal(MusicTrackType.Defeat, MusicSoundManager.instance.currentTrack.trackType);
            Assert.Contains("[titleText] DEBRIEF_DEFEAT_NAME", game.output.ToString());
            // The keep is the only building, so the count of buildings lost is 1.
            Assert.Contains("[buildingsLostText] 1", game.output.ToString());
            Assert.True(GUIDebriefScreen.instance.screenVictory.defeatButtons.activeSelf);
            Assert.False(SaveLoad.SavedGameInProgress());

            game.Run("click GUIDebriefScreenVictory.ClickFinish");
            // The confirmation may or may not appear after Finish, so it is confirmed only when
            // open.
            if (GUIConfirmationBox.isOpen) game.Run("click GUIConfirmationBox.ClickConfirm");
            game.Run("frames 10");
            Assert.False(GameManager.instance.gameInProgress);
            Assert.False(GUIDebriefScreen.isActive);
            Assert.True(GameGUI.instance.mainMenuActive);
        }
    }

    [Fact]
    public void ForceGrowsWithTheWaveAndEveryThirdWaveEndsWithTheBoss()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            for (int wave = 1; wave <= 7; wave++)
            {
                Invasion.currentWave = wave;
                Invasion.GenerateInvasionForce();
                bool bossWave = wave % 3 == 0;
                // Worked: wave 1 has 3 squads, wave 3 has 2 + 3 + 1 = 6 with the boss, and wave 4
                // has 6. The boss is always the last squad, and only boss waves hold one.
                Assert.Equal(2 + wave + (bossWave ? 1 : 0), Invasion.invasionForce.Count);
                Assert.Equal(bossWave, Invasion.invasionForce.Last().tier == SquadTier.Boss);
                Assert.Equal(bossWave ? 1 : 0, Invasion.invasionForce.Count(s => s.tier == SquadTier.Boss));
            }
        }
    }

    [Fact]
    public void WaveStartsOnlyOnceAndOnlyWhileTheGameRuns()
    {
        using (var game = new GameScene())
        {
            // Not from the menu.
            Invasion.StartAttackWave();
            // Before a game runs, a direct start does nothing.
            Assert.False(Invasion.attackInProgress);

            StartNewGame(game);
            // The box cancelled starts nothing.
            game.Run("click GUIMapOptionsPanel.ClickStartWave", "click GUIConfirmationBox.ClickCancel");
            Assert.False(Invasion.attackInProgress);

            StartWave(game);
            game.Run("frames 70");
            // The squads still waiting to spawn after 70 frames.
            int left = Invasion.invasionForce.Count;
            game.Run("click GUIMapOptionsPanel.ClickStartWave");
            // During an attack the start button opens no confirmation.
            Assert.False(GUIConfirmationBox.isOpen);
            Invasion.StartAttackWave();
            // A direct start mid-attack leaves both the force and the wave number unchanged.
            Assert.Equal(left, Invasion.invasionForce.Count);
            Assert.Equal(1, Invasion.currentWave);
        }
    }

    [Fact]
    public void WaveSavedMidAttackGoesOnAfterContinue()
    {
        string dataPath;
        int invaders, left;
        using (var game = new GameScene())
        {
            // The folder is kept so the second scene loads the same save.
            dataPath = game.dataPath;
            StartNewGame(game);
            StartWave(game);
            game.Run("frames 70");
            invaders = EntityManager.instance.allSquads.Count(s => s.isInvader);
            left = Invasion.invasionForce.Count;
            Assert.True(invaders > 0 && left > 0);
            // Ends the game through the menu and its confirmation, then exits.
            game.Run("press Escape", "click MainMenuScreenBase.ClickEndGame", "click GUIConfirmationBox.ClickConfirm", "frames 10");
            game.Run("click MainMenuScreenBase.ClickExitGame");
        }
        // A new scene on the same data folder, so Continue finds the save made mid-attack.
        using (var game = new GameScene(dataPath))
        {
            game.Run("click MainMenuScreenBase.ClickContinueGame", "frames 30");
            Assert.True(Invasion.attackInProgress);
            Assert.Equal(1, Invasion.currentWave);
            // The spawned invaders come back on the attacking side, and the unspawned remainder is
            // unchanged.
            Assert.Equal(invaders, EntityManager.instance.allSquads.Count(s => s.isInvader && s.team == Team.Attacker));
            Assert.Equal(left, Invasion.invasionForce.Count);
            // Exactly one cave is present, and it is still asleep after loading.
            Assert.Single(EntityManager.instance.allNeutralCamps, c => c.mysteriousCave && c.inactive);
            ClearWave(game);
            // The loaded wave can be cleared and advances as usual.
            Assert.Equal(2, Invasion.currentWave);
        }
    }
}
