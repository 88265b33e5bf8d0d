/*
 * Drives a scripted game scene with text commands (click a handler, move or hover the mouse,
 * press, hold or release a key, run frames, dump the screen) and then checks the game's manager
 * singletons and the screen text. The helpers do the shared setup. Screen returns only the text of
 * a fresh dump, the two Start helpers enter a game from the main menu, and Place puts exactly one
 * battle tester squad on the ground. Every test builds its own GameScene in a using block, so each
 * one starts from the main menu. Static flags that a test changes are set back by hand.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The player's tools around the game: battle tester, manual, hints, cheats, minimap, speed and
// pause, camera and map options (jobs 49-56).
public class PlayToolsTests
{
    /// <summary>
    /// Clears the captured output before running "screen", so the returned text holds only this
    /// dump. Otherwise a Contains check could pass on text printed earlier.
    /// </summary>
    static string Screen(GameScene game)
    {
        game.output.GetStringBuilder().Clear();
        game.Run("screen");
        return game.output.ToString();
    }

    /// <summary>
    /// Clicks through the new game menu and lets 60 frames run. If no game is in progress, the
    /// assertion message carries everything the scene printed, which shows where the start failed.
    /// </summary>
    static void StartNewGame(GameScene game)
    {
        game.Run("click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
        Assert.True(GameManager.instance.gameInProgress, game.output.ToString());
    }

    /// <summary>
    /// The battle tester asks for confirmation first, so the confirm box is clicked before the
    /// frames run.
    /// </summary>
    static void StartBattleTester(GameScene game)
    {
        game.Run("click MainMenuScreenBase.ClickBattleTester", "click GUIConfirmationBox.ClickConfirm", "frames 60");
        Assert.True(GameManager.instance.gameInProgress, game.output.ToString());
    }

    // Picks the n-th unit of the battle tester (0 militia, 1 bandits) and clicks the ground at the
    // screen point; the camera looks at the world origin from the south, so y 500 is just south
    // of it and y 600 just north.
    static Squad Place(GameScene game, int unit, int x, int y)
    {
        // Counts the squads before the click, so the assertion proves that this click added
        // exactly one. The new squad is then taken as the last entry of allSquads.
        int count = EntityManager.instance.allSquads.Count;
        // A frame passes between moving the mouse and pressing the button. Two more frames let the
        // placement take effect before the count is checked.
        game.Run("click GUIBattleTesterUnitOptionElement.OnClick " + unit, "mouse " + x + " " + y, "frames 1", "press Mouse0", "frames 2");
        Assert.Equal(count + 1, EntityManager.instance.allSquads.Count);
        return EntityManager.instance.allSquads.Last();
    }

    static Vector2 ScreenPoint(Squad squad)
    {
        // Aims one unit above the first troop's position, so the screen point falls on the troop's
        // body rather than on the ground at its feet.
        return Camera.main.WorldToScreenPoint(squad.troops[0].transform.position + Vector3.up);
    }

    //- Battle tester

    [Fact]
    public void BattleTesterPlacesTwoSidesThatFightAndClearsThem()
    {
        // Disposing the scene at the end of the block keeps the next test from starting inside
        // this battle.
        using (var game = new GameScene())
        {
            StartBattleTester(game);
            Assert.True(GameManager.instance.battleTesterMode);
            // A battle tester game starts on Hard difficulty, without a keep, and is not ended.
            Assert.Equal(DifficultyLevel.Hard, InvasionManager.instance.difficulty);
            Assert.Null(TownManager.instance.keep);
            Assert.False(GameManager.instance.gameEnded);

            Squad militia = Place(game, 0, 960, 500);
            Assert.Equal(Team.Defender, militia.team);
            // Switches the placement team, so the next squad placed joins the attackers.
            game.Run("click GUIBattleTesterTeamToggle.OnClick");
            Assert.Equal(Team.Attacker, ControlManager.instance.battleTesterPlaceTeam);
            Squad bandits = Place(game, 1, 960, 600);
            Assert.Equal(Team.Attacker, bandits.team);
            Assert.Equal("BANDIT", bandits.squadID);
            // The bandits were clicked at screen y 600, north of the militia at y 500, so they
            // stand at a larger z.
            Assert.True(bandits.myTransform.position.z > militia.myTransform.position.z);
            Assert.Contains("/ <color=#000000>1</color>", Screen(game));

            // Both sides see the enemy, go for it and fight until one of them loses troops.
            game.Run("press Mouse1", "frames 120");
            // Each troop's target belongs to a squad of the other team.
            Assert.All(militia.troops, c => Assert.Equal(Team.Attacker, c.target.squad.team));
            Assert.All(bandits.troops, c => Assert.Equal(Team.Defender, c.target.squad.team));
            // Both squads start with 6 troops. The loop runs batches of 120 frames, at most 20 of
            // them (2400 frames), and stops as soon as either squad has lost a troop.
            for (int i = 0; i < 20 && militia.troops.Count == 6 && bandits.troops.Count == 6; i++) game.Run("frames 120");
            Assert.True(militia.troops.Count < 6 || bandits.troops.Count < 6);
            Assert.True(militia.stats.health < militia.stats.maxHealth && bandits.stats.health < bandits.stats.maxHealth);

            // Clearing removes every squad and every character, of both teams.
            game.Run("click TacticalUI.ClickBattleTesterClear", "frames 2");
            Assert.Empty(EntityManager.instance.allSquads);
            Assert.Empty(EntityManager.instance.allCharacters);
        }
    }

    [Fact]
    public void BattleTesterPlacementStaysArmedRotatesAndCancels()
    {
        using (var game = new GameScene())
        {
            StartBattleTester(game);
            GameObject pointer = ControlManager.instance.battleTesterPlacePointer.gameObject;
            Squad first = Place(game, 0, 960, 500);
            // The pointer is still active after a placement, which shows the tester stays armed
            // for another squad.
            Assert.True(pointer.activeSelf);

            // Still armed: the rotate key turns the pointer and the next squad faces its way.
            game.Run("press Z", "mouse 1100 500", "frames 1", "press Mouse0", "frames 2");
            // No count is taken here, so the check is that the last squad is a new one and not the
            // first.
            Squad second = EntityManager.instance.allSquads.Last();
            Assert.NotEqual(first, second);
            // One press of the rotate key gives a yaw of 45 degrees. A precision of 1 accepts
            // values that round to 45.0.
            Assert.Equal(45f, second.myTransform.eulerAngles.y, 1);

            // A click on the interface places nothing; the right button disarms.
            int count = EntityManager.instance.allSquads.Count;
            // Hovering the team toggle puts the pointer over the interface. The bare "hover" then
            // clears it before the frames run.
            game.Run("hover TeamToggle", "press Mouse0", "hover", "frames 2");
            Assert.Equal(count, EntityManager.instance.allSquads.Count);
            game.Run("press Mouse1", "frames 1");
            Assert.Null(ControlManager.instance.currentBattleTesterSquad);
            Assert.False(pointer.activeSelf);
            // With nothing armed, a left click on the ground adds no squad.
            game.Run("press Mouse0", "frames 2");
            Assert.Equal(count, EntityManager.instance.allSquads.Count);
        }
    }

    [Fact]
    public void BattleTesterItemPanelEquipsAbilitiesAndSkillsButNoAccessories()
    {
        using (var game = new GameScene())
        {
            PlayerManager player = PlayerManager.instance;
            StartBattleTester(game);
            // A new ability item is built on a fresh GameObject. It is offered along with the RING
            // item, which the panel must leave out.
            LordItem ability = new GameObject("Ability").AddComponent<LordItem>();
            ability.itemID = "TEST_ABILITY";
            ability.itemType = LordItemType.Ability;
            player.AddAvailableLordItem(ability, false);
            player.AddAvailableLordItem(Global.instance.items.GetLordItem("RING"), false);

            // The panel's button lists the items; accessories are not for the tester.
            game.Run("click GUIBattleTesterItemPanel.RefreshElements");
            // Assert.Single fails unless exactly one element is listed, so RING was filtered out,
            // and it returns that element to check.
            GUILordItemElement element = Assert.Single(GUIBattleTesterItemPanel.instance.elements);
            Assert.Equal(ability, element.item);

            game.Run("hover " + element.name, "press Mouse0", "frames 2");
            Assert.Equal(ability, player.lordInventory.abilitySlot);
            // Once the ability is equipped, no live element is left in the list, because the only
            // offered item now sits in the slot.
            Assert.DoesNotContain(GUIBattleTesterItemPanel.instance.elements, e => e != null);

            // A click on the filled slot takes it off again.
            game.Run("hover TesterAbilitySlot", "press Mouse0", "hover", "frames 2");
            Assert.Null(player.lordInventory.abilitySlot);
            // Taking the ability off lists it again as the single element.
            Assert.Single(GUIBattleTesterItemPanel.instance.elements);
        }
    }

    [Fact]
    public void PermanentBodiesHoldOnlyInTheBattleTester()
    {
        using (var game = new GameScene())
        {
            StartBattleTester(game);
            game.Run("click GUIMapOptionsPanel.ClickPermanentBodies", "frames 1");
            // The field name permanantBodies is used as it stands. Both flags here are static, so
            // they outlive the scene.
            Assert.True(GameManager.permanantBodies);
            Assert.True(GameGUI.instance.inGameUI.GetComponentInChildren<GUIMapOptionsPanel>().togglePermanentBodiesIndicator.activeSelf);

            // Leaving the battle tester turns them off, though the choice is kept for the next one.
            game.Run("press Escape", "click MainMenuScreenBase.ClickEndGameBattleTester", "click GUIConfirmationBox.ClickConfirm", "frames 10");
            Assert.False(GameManager.instance.battleTesterMode);
            Assert.True(GameManager.battleTesterPermanentBodies);
            Assert.False(GameManager.permanantBodies);
            // Resets the static choice, since it would otherwise carry into later tests that start
            // a battle tester.
            GameManager.battleTesterPermanentBodies = false;
        }
    }

    //- Manual

    [Fact]
    public void ManualTurnsPagesOpensSectionsAndCloses()
    {
        using (var game = new GameScene())
        {
            game.Run("click MainMenuScreenBase.ClickManual", "frames 1");
            Assert.True(GUIManual.isActive);
            string screen = Screen(game);
            // The introduction section opens on page 1 of 3.
            Assert.Contains("[sectionTitle] MANUAL_SECTION_NAME_INTRODUCTION", screen);
            Assert.Contains("[pageNumberText] <b>1 / 3</b>", screen);

            // Paging stops at the last and the first page.
            game.Run("click GUIManual.ClickNextPage", "click GUIManual.ClickNextPage", "click GUIManual.ClickNextPage");
            Assert.Contains("[pageNumberText] <b>3 / 3</b>", Screen(game));
            // This goes through PreviousPage directly, three times from page 3, and ends on page
            // 1.
            game.Run("click GUIManual.PreviousPage", "click GUIManual.PreviousPage", "click GUIManual.PreviousPage");
            Assert.Contains("[pageNumberText] <b>1 / 3</b>", Screen(game));
            GUIManualSection intro = GUIManual.instance.activeSection;
            // Only the current page's object is active.
            Assert.True(intro.pages[0].gameObject.activeSelf);
            Assert.False(intro.pages[1].gameObject.activeSelf);

            // The list marks the open section.
            GUIManualListElement[] list = Object.FindObjectsOfType<GUIManualListElement>();
            Assert.Equal(new[] { true, false }, list.Select(e => e.activeIndicator.activeSelf));
            // The argument 1 clicks the second list element.
            game.Run("click GUIManualListElement.OnClick 1");
            Assert.Equal(new[] { false, true }, list.Select(e => e.activeIndicator.activeSelf));
            screen = Screen(game);
            Assert.Contains("[sectionTitle] MANUAL_SECTION_NAME_UNITCONTROL", screen);
            Assert.Contains("[pageNumberText] <b>1 / 2</b>", screen);
            // Opening another section hides the previous section's object.
            Assert.False(intro.gameObject.activeSelf);

            game.Run("click GUIManual.ClickClose");
            Assert.False(GUIManual.isActive);

            // Escape closes an open manual and leaves the menu where it was.
            game.Run("click MainMenuScreenBase.ClickManual", "press Escape");
            Assert.False(GUIManual.isActive);
            // Escape closes the manual without leaving the main menu.
            Assert.True(GameGUI.instance.mainMenuActive);
        }
    }

    //- Hints

    [Fact]
    public void HintsNameTheBoundKeys()
    {
        using (var game = new GameScene())
        {
            StartBattleTester(game);
            // Arms unit 0 without clicking the ground, so the placement hints are on screen.
            game.Run("click GUIBattleTesterUnitOptionElement.OnClick 0", "frames 1");
            string screen = Screen(game);
            Assert.Contains("(Z)</color> BATTLETESTER_ROTATE", screen);
            Assert.Contains("(Right Mouse)</color> BUILDING_CANCEL", screen);

            // The hint follows a rebinding; it goes once nothing is being placed.
            InputManager.instance.settings.rotateBuilding = KeyCode.V;
            game.Run("frames 1");
            Assert.Contains("(V)</color> BATTLETESTER_ROTATE", Screen(game));
            // The right button disarms, and the rotate hint goes away with it.
            game.Run("press Mouse1");
            Assert.DoesNotContain("BATTLETESTER_ROTATE", Screen(game));
        }
    }

    [Fact]
    public void SelectedLordShowsTheKeyThatTakesControl()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            Squad lord = TownManager.instance.lordSquad;
            Vector2 over = ScreenPoint(lord);
            // The lord is clicked at its body's screen point, and it becomes the only selected
            // squad.
            game.Run("mouse " + over.x + " " + over.y, "frames 1", "press Mouse0", "frames 1");
            Assert.Equal(lord, Assert.Single(ControlManager.instance.selectedSquads));
            Assert.Contains("(Tab)</color> CONTROL_HERO", Screen(game));
        }
    }

    //- Cheats

    [Fact]
    public void CheatKeysWorkOnlyWithCheatsEnabled()
    {
        using (var game = new GameScene())
        {
            StartBattleTester(game);
            Squad militia = Place(game, 0, 960, 500);
            // Disarms placement, so the later clicks and key presses place nothing.
            game.Run("press Mouse1");
            Vector2 over = ScreenPoint(militia);
            float gold = TownManager.instance.resources.gold;

            // With cheats off, neither C over the gold display nor Delete over the militia has any
            // effect.
            game.Run("hover GoldInfo", "press C", "hover", "mouse " + over.x + " " + over.y, "frames 1", "press Delete", "frames 2");
            Assert.Equal(gold, TownManager.instance.resources.gold);
            Assert.True(militia.troops.All(c => c.status.isAlive));

            GameManager.instance.enableCheats = true;
            game.Run("hover GoldInfo", "press C", "hover");
            // With cheats on, C over the gold display adds exactly 1000.
            Assert.Equal(gold + 1000, TownManager.instance.resources.gold);
            game.Run("frames 1");
            // One frame lets the pointer's position register the militia as the hovered squad,
            // which Delete then acts on.
            Assert.Equal(militia, ControlManager.instance.hoverSquad);
            game.Run("press Delete", "frames 5");
            Assert.Contains("DESTROYED", Screen(game));
            // Unity's == null is true for a destroyed object, so this shows the squad was
            // destroyed.
            Assert.True(militia == null);

            // The developer keys need devTools as well.
            game.Run("press P");
            // Cheats alone do not enable P; devTools must be set as well.
            Assert.False(TimeManager.instance.devPause);
            Object.FindObjectOfType<CheatManager>().devTools = true;
            game.Run("press P");
            Assert.True(TimeManager.instance.devPause);
            // The developer pause stops time entirely.
            Assert.Equal(0f, TimeManager.instance.timeScale);
        }
    }

    //- Minimap and message log

    [Fact]
    public void MinimapAndLogMessagesMoveTheCamera()
    {
        using (var game = new GameScene())
        {
            StartBattleTester(game);
            Squad militia = Place(game, 0, 960, 500);
            game.Run("press Mouse1", "frames 1");
            // The minimap texture is 64 pixels wide, and its corner pixel is fully opaque.
            Assert.Equal(64, Minimap.instance.mapTexture.width);
            Assert.Equal(1f, Minimap.instance.mapTexture.GetPixel(0, 0).a);
            Assert.Contains(Minimap.instance.markers, m => m.targetObject == militia.gameObject);

            // The map is 256 pixels for 64 tiles at (20, 20): pixel (30, 30) is tile (2, 2).
            Transform target = CameraTacticalTarget.instance.transform;
            // The button is held down over two frames before release. Worked example: (30 − 20) ×
            // 64 / 256 = 2.5, which gives tile 2 on each axis.
            game.Run("hover MinimapRect", "mouse 30 30", "down Mouse0", "frames 2", "up Mouse0", "hover", "frames 1");
            WorldMapTile tile = WorldMapManager.instance.mapNav.NodeAt<WorldMapTile>(2, 2);
            Assert.Equal(tile.position, target.position);

            // A log message with a place takes the camera there.
            Vector3 place = militia.myTransform.position;
            militia.KillSquad();
            game.Run("frames 5");
            Assert.Contains("DESTROYED", Screen(game));
            game.Run("click GUIMessageLogMessage.ClickLocation");
            // Only x and z are compared, to 3 decimals; the target's height is not checked.
            Assert.Equal(place.x, target.position.x, 3);
            Assert.Equal(place.z, target.position.z, 3);
        }
    }

    //- Speed and pause

    [Fact]
    public void SpeedButtonsAndThePauseKeySetTheTimeScale()
    {
        using (var game = new GameScene())
        {
            StartBattleTester(game);
            Place(game, 0, 960, 500);
            game.Run("click GUIBattleTesterTeamToggle.OnClick");
            Squad bandits = Place(game, 1, 960, 600);
            game.Run("press Mouse1");

            // Speed button 2 sets a time scale of 2.
            game.Run("click GUISpeedButton.OnClick 2", "frames 1");
            Assert.Equal(2f, TimeManager.instance.timeScale);

            // Paused, nobody moves; the pause key lets the chosen speed run on.
            game.Run("click GUISpeedButton.OnClick 0", "frames 1");
            Assert.Equal(0f, TimeManager.instance.timeScale);
            Assert.True(GameGUI.instance.inGameUI.pauseIndicator.activeSelf);
            // Over 60 paused frames, a troop's position does not change at all.
            Vector3 before = bandits.troops[0].transform.position;
            game.Run("frames 60");
            Assert.Equal(before, bandits.troops[0].transform.position);
            // Space resumes at the chosen 2x rather than 1x. A second press pauses again.
            game.Run("press Space", "frames 60");
            Assert.Equal(2f, TimeManager.instance.timeScale);
            Assert.NotEqual(before, bandits.troops[0].transform.position);
            game.Run("press Space");
            Assert.Equal(0f, TimeManager.instance.timeScale);
            game.Run("click GUISpeedButton.OnClick 1", "frames 1");
            Assert.Equal(1f, TimeManager.instance.timeScale);

            // During an attack the game runs at most at 1x and the faster button hides.
            game.Run("click GUISpeedButton.OnClick 2");
            // The attack flag is set directly on the manager, and two frames let the speed rules
            // react.
            InvasionManager.instance.attackInProgress = true;
            game.Run("frames 2");
            Assert.Equal(1f, TimeManager.instance.timeScale);
            Assert.False(GameGUI.instance.tacticalUI.speedButtons[2].gameObject.activeSelf);
            InvasionManager.instance.attackInProgress = false;
            game.Run("frames 2");
            // When the attack ends, the speed returns to the 2x chosen before it, so the choice
            // was kept through the attack.
            Assert.Equal(2f, TimeManager.instance.timeScale);
            Assert.True(GameGUI.instance.tacticalUI.speedButtons[2].gameObject.activeSelf);
        }
    }

    [Fact]
    public void ThePauseKeyDoesNothingOutsideAGame()
    {
        using (var game = new GameScene())
        {
            game.Run("press Space", "frames 1");
            // On the main menu, Space does not toggle pause.
            Assert.False(TimeManager.instance.togglePause);
            StartNewGame(game);
            // Escape opens the menu during the game, and Space is ignored there as well.
            game.Run("press Escape", "press Space", "frames 1");
            Assert.False(TimeManager.instance.togglePause);
        }
    }

    //- Camera

    [Fact]
    public void CameraKeysAndEdgesMoveItWithinTheMap()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            Transform target = CameraTacticalTarget.instance.transform;
            Vector3 start = target.position;
            game.Run("down W", "frames 60", "up W");
            // Holding W for 60 frames moves the target 1 unit north, checked to one decimal.
            Assert.Equal(start.z + 1f, target.position.z, 1);
            // With LeftShift held, the same 60 frames on D cover 3 units instead of 1.
            game.Run("down LeftShift", "down D", "frames 60", "up D", "up LeftShift");
            Assert.Equal(start.x + 3f, target.position.x, 1);

            // The screen's edge scrolls only with the option on.
            Vector3 before = target.position;
            // The mouse sits at the top edge of a screen whose middle is (960, 540). With the
            // option off, the target stays put.
            game.Run("mouse 960 1080", "frames 60");
            Assert.Equal(before, target.position);
            OptionsManager.instance.gameplayOptions.edgeScrolling = true;
            // After the frames, the pointer goes back to the middle, so it stops scrolling before
            // the check.
            game.Run("frames 60", "mouse 960 540");
            Assert.Equal(before.z + 1f, target.position.z, 1);

            // From the map's corner the camera goes no further than its edge.
            OptionsManager.instance.gameplayOptions.cameraPanSpeed = 3;
            MapBounds bounds = WorldMapManager.instance.mapBounds;
            // Clicking minimap pixel (21, 21), just inside the map area at (20, 20), jumps the
            // camera near the map's corner.
            game.Run("hover MinimapRect", "mouse 21 21", "down Mouse0", "frames 1", "up Mouse0", "hover");
            // 90 frames at 3x toward the southwest would pass the corner, but the target ends
            // exactly on minX and minZ.
            game.Run("down LeftShift", "down A", "down S", "frames 90", "up A", "up S", "up LeftShift");
            Assert.Equal(bounds.minX, target.position.x, 3);
            Assert.Equal(bounds.minZ, target.position.z, 3);
        }
    }

    [Fact]
    public void CameraZoomsOrbitsAndResets()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            UltimateOrbitCamera orbit = CameraControl.instance.orbitCamTactical;
            Transform cam = Camera.main.transform;
            // The orbit starts at a distance of 100.
            Assert.Equal(100f, orbit.distance, 3);

            game.Run("down R", "frames 30", "up R");
            // Worked example: R over 30 frames cuts 25 (100 to 75), and F over 12 frames adds 10
            // (75 to 85). Both come to about 0.83 per frame.
            Assert.Equal(75f, orbit.distance, 1);
            game.Run("down F", "frames 12", "up F");
            Assert.Equal(85f, orbit.distance, 1);
            game.Run("down Q", "frames 30", "up Q", "frames 1");
            // Q over 30 frames turns the camera to 45 degrees. E over 60 frames turns it back 90
            // degrees to −45, which reads as 315.
            Assert.Equal(45f, cam.eulerAngles.y, 1);
            game.Run("down E", "frames 60", "up E", "frames 1");
            Assert.Equal(315f, cam.eulerAngles.y, 1);
            // The camera's real distance to the target matches the orbit distance of 85.
            Assert.Equal(85f, Vector3.Distance(cam.position, CameraTacticalTarget.instance.transform.position), 1);

            // Home sets both the yaw and the distance back to their starting values.
            game.Run("press Home");
            Assert.Equal(0f, cam.eulerAngles.y, 1);
            Assert.Equal(100f, orbit.distance, 3);
        }
    }

    //- Map options

    [Fact]
    public void MapOptionsToggleTheGridOverlayAndTreeTops()
    {
        using (var game = new GameScene())
        {
            StartNewGame(game);
            GUIMapOptionsPanel panel = Object.FindObjectOfType<GUIMapOptionsPanel>();
            // One click turns the grid overlay on: the manager flag, the overlay object and the
            // panel's indicator.
            game.Run("click GUIMapOptionsPanel.ClickGridOverlay", "frames 1");
            Assert.True(WorldMapManager.instance.enableGridOverlay);
            Assert.True(WorldMapManager.instance.gridOverlay.activeSelf);
            Assert.True(panel.gridOverlayIndicator.activeSelf);

            TreeModel[] trees = Object.FindObjectsOfType<TreeModel>();
            Assert.NotEmpty(trees);
            // Every tree starts with the full model shown and the trunk model hidden.
            Assert.All(trees, t => Assert.True(t.treeModel.activeSelf && !t.trunkModel.activeSelf));
            // Hiding treetops swaps the two models on every tree.
            game.Run("click GUIMapOptionsPanel.ClickToggleTreetops", "frames 1");
            Assert.True(WorldMapManager.instance.hideTreetops);
            Assert.All(trees, t => Assert.True(!t.treeModel.activeSelf && t.trunkModel.activeSelf));
            Assert.True(panel.toggleTreetopIndicator.activeSelf);

            // A second click on each option turns it off, and the full models come back.
            game.Run("click GUIMapOptionsPanel.ClickGridOverlay", "click GUIMapOptionsPanel.ClickToggleTreetops", "frames 1");
            Assert.False(WorldMapManager.instance.gridOverlay.activeSelf);
            Assert.All(trees, t => Assert.True(t.treeModel.activeSelf && !t.trunkModel.activeSelf));
        }
    }
}
