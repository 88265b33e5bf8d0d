/*
 * Drives the main menu's new-game flow through a GameScene, which runs scripted input commands
 * ("click", "hover", "down", "up", "press", "frames", "screen") and collects printed output in
 * game.output. Each test then checks state on singleton managers such as InvasionManager,
 * EntityManager, TownManager and PlayerManager. Most tests first set up the game on the new-game
 * screen: difficulty, endless mode, squad limit or lord loadout. They then start the game through
 * StartNewGame and check map generation, saving, Continue, ending the game, surrendering or how
 * invader health scales with difficulty. Each test owns its own GameScene in a using block. The
 * Continue test hands the first scene's dataPath to a second GameScene, so the second one loads
 * what the first one saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NewGameTests
{
    /// <summary>
    /// Fetches a lord item by id from the global item table, so tests can put items into the
    /// player's stash before the new-game screen builds its list.
    /// </summary>
    static LordItem Item(string id) { return Global.instance.items.GetLordItem(id); }

    static void StartNewGame(GameScene game)
    {
        // Callers must already have opened the new-game screen with ClickNewGame. The 60 frames
        // let the game finish starting, and the collected output serves as the assertion message,
        // so a failed start shows what was printed.
        game.Run("click MainMenuScreenNewGame.ClickStartGame", "frames 60");
        Assert.True(GameManager.instance.gameInProgress, game.output.ToString());
    }

    [Fact]
    public void DifficultyIsChosenAndNamedOnHover()
    {
        using (var game = new GameScene())
        {
            // The trailing 3 picks one GUIDifficultyLevelButton among those of its type, and the
            // test expects that button to be Brutal. "screen" prints each text field as
            // "[fieldName] value", and here the value is the localization key rather than
            // translated text.
            game.Run("click MainMenuScreenBase.ClickNewGame", "hover GUIDifficultyLevelButton 3", "click GUIDifficultyLevelButton.OnClick 3", "screen");
            Assert.Equal(DifficultyLevel.Brutal, InvasionManager.instance.difficulty);
            Assert.Contains("[titleText] DIFFICULTY_BRUTAL_NAME", game.output.ToString());
            Assert.Contains("[descText] DIFFICULTY_BRUTAL_DESC", game.output.ToString());
        }
    }

    [Fact]
    public void EndlessModeToggles()
    {
        using (var game = new GameScene())
        {
            // The toggle is clicked twice so the test proves it flips back each time, not just
            // that it sets the flag.
            game.Run("click MainMenuScreenBase.ClickNewGame", "click GUIEndlessModeToggle.ClickToggle");
            Assert.True(InvasionManager.instance.endlessMode);
            game.Run("click GUIEndlessModeToggle.ClickToggle");
            Assert.False(InvasionManager.instance.endlessMode);
        }
    }

    [Fact]
    public void MaxSquadsFollowsTheSlider()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickNewGame");
            // Setting slider.value does not pass through a click, so the handler is invoked by
            // name next, and it must read the slider's current value into maxActiveSquads and
            // countText.
            Object.FindObjectOfType<GUIMaxSquadsPanel>().slider.value = 12;
            game.Run("click GUIMaxSquadsPanel.OnValueChanged", "screen");
            Assert.Equal(12, EntityManager.instance.maxActiveSquads);
            Assert.Contains("[countText] 12", game.output.ToString());
        }
    }

    [Fact]
    public void LoadoutEquipsSwapsUnequipsAndDiscards()
    {
        using (var game = new GameScene())
        {
            PlayerManager player = PlayerManager.instance;
            player.AddAvailableLordItem(Item("RING"), false);
            player.AddAvailableLordItem(Item("AMULET"), false);
            player.AddAvailableLordItem(Item("CHARM"), false);
            // The items are added before the screen opens, and the two frames let the loadout
            // panel create a GUILordItemElement for each one.
            game.Run("click MainMenuScreenBase.ClickNewGame", "frames 2");
            LordInventory inventory = player.lordInventory;

            // Drag the first available item onto the first accessory slot; an accessory does not
            // go into the ability slot.
            game.Run("hover GUILordItemElement 0", "down Mouse0", "frames 1", "hover AbilitySlot", "up Mouse0", "frames 2");
            Assert.Null(inventory.abilitySlot);
            // The single frame between pressing and moving lets the drag begin before the pointer
            // reaches the slot. A successful equip must take the item out of availableLordItems.
            game.Run("hover GUILordItemElement 0", "down Mouse0", "frames 1", "hover AccessorySlot0", "up Mouse0", "frames 2");
            LordItem first = inventory.accessorySlots[0];
            Assert.NotNull(first);
            Assert.DoesNotContain(first, player.availableLordItems);

            // Swap it into the second slot, then drag it out of the panel to unequip it.
            game.Run("hover AccessorySlot0", "down Mouse0", "frames 1", "hover AccessorySlot1", "up Mouse0", "frames 2");
            Assert.Equal(first, inventory.accessorySlots[1]);
            Assert.Null(inventory.accessorySlots[0]);
            // A bare "hover" leaves the pointer over no element, so releasing there drops the item
            // outside the panel, which unequips it and returns it to the stash.
            game.Run("hover AccessorySlot1", "down Mouse0", "frames 1", "hover", "up Mouse0", "frames 2");
            Assert.Null(inventory.accessorySlots[1]);
            Assert.Contains(first, player.availableLordItems);

            // Drop an available item on the discard panel.
            int count = player.availableLordItems.Count;
            // Dropping on the discard panel must remove exactly one entry from the stash.
            game.Run("hover GUILordItemElement 0", "down Mouse0", "frames 1", "hover discardPanel", "up Mouse0", "frames 2");
            Assert.Equal(count - 1, player.availableLordItems.Count);
        }
    }

    [Fact]
    public void NewGameGeneratesTheMapWithTheKeepAndSquadsAndSaves()
    {
        using (var game = new GameScene())
        {
            // Difficulty button 2 is expected to be Hard, as asserted further down.
            game.Run("click MainMenuScreenBase.ClickNewGame", "click GUIDifficultyLevelButton.OnClick 2");
            StartNewGame(game);
            game.Run("screen");

            BuildingKeep keep = TownManager.instance.keep;
            Assert.NotNull(keep);
            Assert.Contains(keep, EntityManager.instance.allBuildings);
            // Each footprint tile must point back at the keep as its building.
            Assert.All(keep.occupyingTiles, t => Assert.True(t.building == keep));
            // The territory is every tile within the keep's range of its footprint, and no other.
            int range = keep.stats.territoryRange;
            // The rule checks q and r separately against range. With range 2, a tile 2 away in q
            // and 1 away in r from some footprint tile counts as territory, but one 3 away in q
            // does not.
            foreach (WorldMapTile t in WorldMapManager.instance.allTiles)
                Assert.Equal(keep.occupyingTiles.Any(o => Mathf.Abs(o.q - t.q) <= range && Mathf.Abs(o.r - t.r) <= range), t.territory);

            Squad lord = TownManager.instance.lordSquad;
            // First throws if there is no militia squad, so a missing militia also fails the test.
            Squad militia = EntityManager.instance.allSquads.First(s => s.squadID == "MILITIA");
            foreach (Squad squad in new[] { lord, militia })
            {
                Assert.True(squad.troops.Count > 0);
                // Only each squad's first trooper is checked, and it must stand within 15 units of
                // the keep entrance.
                Assert.True(Vector3.Distance(squad.troops[0].transform.position, keep.entrancePosition) < 15f);
            }
            Assert.Equal(DifficultyLevel.Hard, InvasionManager.instance.difficulty);
            Assert.Contains("[stageText] START_STAGE_MESSAGE", game.output.ToString());
            // A save must already exist right after the start, with no explicit save step in the
            // test.
            Assert.True(SaveLoad.SavedGameInProgress());
        }
    }

    /// <summary>
    /// Builds "q,r" plus flags w, c, f and t, then the deposit type and building type, for each
    /// tile, and joins them with ";". For example, a fertile territory tile at 3,-1 with nothing on
    /// it gives "3,-1ft". The flag tests on resourceDeposit and building rely on
    /// UnityEngine.Object's implicit bool conversion. Equal signatures need the same tiles in the
    /// same allTiles order.
    /// </summary>
    static string MapSignature()
    {
        return string.Join(";", WorldMapManager.instance.allTiles.Select(t => t.q + "," + t.r + (t.isWater ? "w" : "") + (t.hasCliff ? "c" : "")
            + (t.fertile ? "f" : "") + (t.territory ? "t" : "") + (t.resourceDeposit ? t.resourceDeposit.depositType.ToString() : "")
            + (t.building ? t.building.typeReference.ToString() : "")));
    }

    [Fact]
    public void ContinueRestoresTheSavedGame()
    {
        // These values are captured in the first scene and compared in the second, after a save
        // and reload.
        string dataPath, map;
        int wood, wave;
        using (var game = new GameScene())
        {
            dataPath = game.dataPath;
            game.Run("click MainMenuScreenBase.ClickNewGame");
            // The slider's lowest squad limit outlasts Continue.
            Object.FindObjectOfType<GUIMaxSquadsPanel>().slider.value = 0;
            game.Run("click GUIMaxSquadsPanel.OnValueChanged");
            StartNewGame(game);
            // The chained assignment changes the game state and records the expected value in one
            // step.
            TownManager.instance.resources.wood = wood = 77;
            InvasionManager.instance.currentWave = wave = 4;
            map = MapSignature();
            // Escape opens the in-game menu, and ending the game needs the confirmation box.
            // Exiting then closes this scene, so the second scene starts fresh from the same data
            // path.
            game.Run("press Escape", "click MainMenuScreenBase.ClickEndGame", "click GUIConfirmationBox.ClickConfirm", "frames 10");
            Assert.False(GameManager.instance.gameInProgress);
            Assert.True(GameGUI.instance.mainMenuActive);
            game.Run("click MainMenuScreenBase.ClickExitGame");
        }
        using (var game = new GameScene(dataPath))
        {
            game.Run("click MainMenuScreenBase.ClickContinueGame", "frames 60");
            Assert.True(GameManager.instance.gameInProgress, game.output.ToString());
            Assert.Equal(map, MapSignature());
            Assert.NotNull(TownManager.instance.keep);
            Assert.Equal(wood, TownManager.instance.resources.wood);
            Assert.Equal(wave, InvasionManager.instance.currentWave);
            // The squad limit set from the slider before the game started must still read 10 after
            // Continue.
            Assert.Equal(10, EntityManager.instance.maxActiveSquads);
            Assert.Contains(EntityManager.instance.allSquads, s => s.squadID == "MILITIA" && s.troops.Count > 0);
            Assert.NotNull(TownManager.instance.lordSquad);
        }
    }

    [Fact]
    public void EndGameReturnsToTheMenuKeepingTheStash()
    {
        using (var game = new GameScene())
        {
            PlayerManager player = PlayerManager.instance;
            player.AddAvailableLordItem(Item("RING"), false);
            player.AddAvailableLordItem(Item("AMULET"), false);
            game.Run("click MainMenuScreenBase.ClickNewGame", "frames 2");
            // The ring is worn into the run and used up by it; the amulet stays in the stash.
            game.Run("hover GUILordItemElement 0", "down Mouse0", "frames 1", "hover AccessorySlot0", "up Mouse0", "frames 2", "hover");
            LordItem worn = player.lordInventory.accessorySlots[0];
            StartNewGame(game);
            game.Run("press Escape", "click MainMenuScreenBase.ClickEndGame", "click GUIConfirmationBox.ClickConfirm", "frames 5");

            // Ending the game must return to the main menu's base screen with the Continue button
            // still shown.
            Assert.True(MainMenuUI.instance.screenBase.gameObject.activeInHierarchy);
            Assert.True(MainMenuUI.instance.screenBase.buttonContinueGame.activeSelf);
            // Only the amulet is left in the stash, and the slot the ring sat in is now empty.
            Assert.Single(player.availableLordItems);
            Assert.NotEqual(worn, player.availableLordItems[0]);
            Assert.Null(player.lordInventory.accessorySlots[0]);
        }
    }

    [Fact]
    public void SurrenderShowsTheDefeatAndDeletesTheSave()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickNewGame");
            StartNewGame(game);
            // Cancelling the first surrender prompt must leave the debrief screen hidden.
            // Confirming the second one shows a defeat and removes the save, unlike ending the
            // game.
            game.Run("press Escape", "click MainMenuScreenBase.ClickSurrender", "click GUIConfirmationBox.ClickCancel");
            Assert.False(GUIDebriefScreen.isActive);
            game.Run("click MainMenuScreenBase.ClickSurrender", "click GUIConfirmationBox.ClickConfirm", "frames 5");
            Assert.True(GUIDebriefScreen.isActive);
            Assert.True(GUIDebriefScreen.instance.isDefeat);
            Assert.False(SaveLoad.SavedGameInProgress());
        }
    }

    [Fact]
    public void HarderDifficultiesGiveInvadersMoreHealthAndSquadsStartWhole()
    {
        // health[0] holds the result for difficulty button 0, and health[1] the result for button
        // 3, Brutal.
        float[] health = new float[2];
        int i = 0;
        foreach (string button in new[] { "0", "3" })
        {
            using (var game = new GameScene())
            {
                game.Run("click MainMenuScreenBase.ClickNewGame", "click GUIDifficultyLevelButton.OnClick " + button);
                StartNewGame(game);
                // A defender spawned from the first neutral camp serves as a sample bandit. Its
                // maxHealth is read after a wave has started and two frames have passed. The test
                // expects 80 on button 0 and 150 on button 3.
                Character bandit = EntityManager.instance.allNeutralCamps[0].SpawnDefender();
                InvasionManager.instance.StartAttackWave();
                game.Run("frames 2");
                health[i++] = bandit.stats.maxHealth;
                // The militia and the wave's bandits: a squad's bar scales by the same rule as its troops.
                Assert.Contains(EntityManager.instance.allSquads, s => s.team == Team.Attacker);
                Assert.All(EntityManager.instance.allSquads, s => Assert.Equal(s.GetMaxHealth(), s.GetCurrentHealth()));
            }
        }
        Assert.Equal(80f, health[0]);
        Assert.Equal(150f, health[1]);
    }
}
