/*
 * Construction tests that place, pay for, rotate, undo, paint, clear, select and upgrade buildings
 * through the construction panel, driven by GameScene input commands. NewGame starts a game with
 * 1000 wood and stone, so each cost shows up as a difference from those amounts. The helpers turn
 * a building type into a click on its panel option and a tile into a "mouse x y" command at its
 * screen projection, and they pick suitable free territory tiles nearest the keep. Place chains
 * these together and returns whatever the tile holds afterwards: null when placement is refused,
 * or an existing building such as the keep. ActionModeTests also uses Place and OpenTile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ConstructionTests
{
    internal static GameScene NewGame()
    {
        var game = new GameScene();
        game.Run("click MainMenuScreenBase.ClickNewGame", "click MainMenuScreenNewGame.ClickStartGame", "frames 60");
        // On failure the message carries the whole command output.
        Assert.True(GameManager.instance.gameInProgress, game.output.ToString());
        // Fixed stocks of 1000 let every cost assert be written as 1000 minus the price.
        TownManager.instance.resources.wood = 1000;
        TownManager.instance.resources.stone = 1000;
        return game;
    }

    internal static ResourceData Resources { get { return TownManager.instance.resources; } }
    internal static ControlManager Control { get { return ControlManager.instance; } }

    // The pointer over a tile: the screen point the main camera sees it at.
    internal static string Mouse(WorldMapTile t)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(t.position);
        // Invariant formatting writes the coordinates with a period whatever the current culture.
        return FormattableString.Invariant($"mouse {p.x} {p.y}");
    }

    // The construction panel's button of that building.
    internal static string Option(BuildingType type)
    {
        List<GUIBuildingConstructOption> options = Object.FindObjectsOfType<GUIBuildingConstructOption>().ToList();
        // The option is addressed by its index among the FindObjectsOfType results, matching the
        // button's building type.
        return "click GUIBuildingConstructOption.OnClick " + options.FindIndex(o => o.building.typeReference == type);
    }

    static Building Prefab(BuildingType type) { return Global.instance.buildings.GetBuilding(type); }

    // Free territory tiles, nearest to the keep first.
    internal static IEnumerable<WorldMapTile> FreeTiles()
    {
        Vector3 keep = TownManager.instance.keep.centerPosition;
        // Fertile tiles are left out here because fields look for them separately in TileFor.
        return TownManager.instance.territoryTiles.Where(t => t.IsEmpty() && !t.isBorderTile && !t.fertile)
            .OrderBy(t => Vector3.Distance(t.position, keep));
    }

    /// <summary>
    /// The neighbour is found by offsetting the tile's q and r coordinates on the map grid.
    /// </summary>
    internal static WorldMapTile Near(WorldMapTile t, int dq, int dr) { return WorldMapManager.instance.mapNav.NodeAt<WorldMapTile>(t.q + dq, t.r + dr); }

    // A free tile whose neighbours are free too, so any footprint up to 2x2 fits.
    internal static WorldMapTile OpenTile()
    {
        // Every tile in the radius-1 ring must also be empty, inside the territory and not
        // fertile.
        return FreeTiles().First(t => WorldMapManager.instance.GetTilesAroundSimple(t, 1).All(n => n.IsEmpty() && n.territory && !n.fertile));
    }

    internal static WorldMapTile TileFor(BuildingType type)
    {
        Func<WorldMapTile, bool> beside = null;
        if (type == BuildingType.StoneQuarry) beside = n => n.resourceDeposit && n.resourceDeposit.depositType == ResourceDepositType.Stone;
        if (type == BuildingType.IronMine) beside = n => n.resourceDeposit && n.resourceDeposit.depositType == ResourceDepositType.Iron;
        if (type == BuildingType.FishingHut) beside = n => n.isWater;
        // Quarries, mines and fishing huts take the nearest free tile that has a matching
        // neighbour within radius 1.
        if (beside != null) return FreeTiles().First(t => WorldMapManager.instance.GetTilesAround(t, 1, false).Any(beside));
        // Fields take any empty fertile territory tile; FreeTiles would never return one.
        if (type == BuildingType.GrainField || type == BuildingType.HopsField)
            return TownManager.instance.territoryTiles.First(t => t.fertile && t.IsEmpty());
        return OpenTile();
    }

    internal static Building Place(GameScene game, BuildingType type, WorldMapTile tile)
    {
        // One frame lets the ghost move onto the tile before the left click tries to place it.
        game.Run(Option(type), Mouse(tile), "frames 1", "press Mouse0");
        return tile.building;
    }

    [Fact]
    public void EachKindOfBuildingIsPlacedFromTheConstructionPanelAndPaid()
    {
        using (var game = NewGame())
        {
            // None and Keep are not placeable. Road, both walls and Gate are painted or replace
            // other buildings, and each has its own test.
            BuildingType[] skip = { BuildingType.None, BuildingType.Keep, BuildingType.Road, BuildingType.Wall, BuildingType.WallWood, BuildingType.Gate };
            foreach (BuildingType type in Enum.GetValues(typeof(BuildingType)).Cast<BuildingType>().Except(skip))
            {
                WorldMapTile tile = TileFor(type);
                // A copy of the stock taken before placing, so the cost can be checked as a
                // difference.
                ResourceData before = new ResourceData();
                before.AddResourceData(Resources);
                Building b = Place(game, type, tile);

                Assert.True(b != null && b.typeReference == type, type + "\n" + game.output);
                Assert.True(b.status.placed);
                Assert.Contains(b, EntityManager.instance.allBuildings);
                // For example, the 2x2 Barracks must occupy 4 tiles, each pointing back to the
                // building.
                Assert.Equal(Prefab(type).tileSize.width * Prefab(type).tileSize.height, b.occupyingTiles.Count);
                Assert.All(b.occupyingTiles, t => Assert.Equal(b, t.building));
                ResourceData cost = Prefab(type).stats.constructionCost;
                Assert.Equal(before.wood - cost.wood, Resources.wood);
                Assert.Equal(before.stone - cost.stone, Resources.stone);
                // The next ghost of the same kind follows the pointer until the right button drops it.
                Assert.Equal(type, Control.currentConstructBuilding.typeReference);
            }
            // The ghost of the last type is still active until the right button drops it.
            game.Run("press Mouse1");
            Assert.Null(Control.currentConstructBuilding);
        }
    }

    [Fact]
    public void TheGhostFollowsThePointerRotatesAndShowsItsGrid()
    {
        using (var game = NewGame())
        {
            WorldMapTile tile = OpenTile();
            game.Run(Option(BuildingType.Barracks), Mouse(tile), "frames 1", "screen");
            Building ghost = Control.currentConstructBuilding;
            Assert.Equal(tile, ghost.currentTile);
            Assert.Equal(tile.position, ghost.transform.position);
            Assert.Equal(4, ghost.gridHighlights.Count);
            // On an open tile every footprint highlight uses the valid colour.
            Assert.All(ghost.gridHighlights, h => Assert.Equal(Control.buildValid, h.highlightRend.material.color));
            Assert.Contains("BUILDING_NAME_BARRACKS", game.output.ToString());

            float angle = ghost.transform.eulerAngles.y;
            game.Run("press Z");
            // Each Z press adds 90 degrees, wrapped by 360, so 270 becomes 0.
            Assert.Equal((angle + 90f) % 360f, ghost.transform.eulerAngles.y, 1);

            // Over the keep the grid turns red.
            game.Run(Mouse(TownManager.instance.keep.currentTile), "frames 1");
            Assert.Contains(ghost.gridHighlights, h => h.highlightRend.material.color == Control.buildInvalid);
        }
    }

    [Fact]
    public void PlacementRules()
    {
        using (var game = NewGame())
        {
            int count = EntityManager.instance.allBuildings.Count;
            // The tile is just outside the territory: empty, not a border tile, one step in q or r
            // from a territory tile, and with a larger r than the keep's tile.
            WorldMapTile outside = WorldMapManager.instance.allTiles.First(t => !t.territory && t.IsEmpty() && !t.isBorderTile
                && TownManager.instance.territoryTiles.Any(n => Mathf.Abs(n.q - t.q) + Mathf.Abs(n.r - t.r) == 1) && t.r > TownManager.instance.keep.currentTile.r);
            WorldMapTile water = TownManager.instance.territoryTiles.First(t => t.isWater);
            // The cliff flag is set by hand on the nearest free tile.
            WorldMapTile cliff = FreeTiles().First();
            cliff.hasCliff = true;
            // FreeTiles is queried again after the flag is set, and Housing must later succeed on
            // barren, which it could not on the cliff tile.
            WorldMapTile barren = FreeTiles().First();

            Assert.Null(Place(game, BuildingType.Housing, outside));                                    // outside the territory
            // Refused over the keep, the tile still returns the keep itself.
            Assert.Equal(TownManager.instance.keep, Place(game, BuildingType.Housing, TownManager.instance.keep.currentTile)); // occupied
            Assert.Null(Place(game, BuildingType.Housing, water));
            Assert.Null(Place(game, BuildingType.Housing, cliff));
            Assert.Null(Place(game, BuildingType.GrainField, barren));                                 // a field needs fertile land
            Assert.Null(Place(game, BuildingType.StoneQuarry, barren));                                // a quarry needs stone beside it
            Assert.Null(Place(game, BuildingType.FishingHut, barren));                                 // a fishing hut needs water
            // None of the seven refusals added a building or charged any wood.
            Assert.Equal(count, EntityManager.instance.allBuildings.Count);
            Assert.Equal(1000, Resources.wood);

            // Not affordable: nothing is placed or paid.
            Resources.wood = 5;
            Assert.Null(Place(game, BuildingType.Housing, barren));
            Assert.Equal(5, Resources.wood);
            Resources.wood = 10;
            Assert.NotNull(Place(game, BuildingType.Housing, barren));
            Assert.Equal(0, Resources.wood);
        }
    }

    [Fact]
    public void UndoWhilePausedRefundsTheBuilding()
    {
        using (var game = NewGame())
        {
            WorldMapTile tile = OpenTile();
            // Space pauses the game; undo is offered while time is stopped.
            game.Run("press Space");
            Building b = Place(game, BuildingType.Tavern, tile);
            game.Run("press Mouse1", "frames 1");
            // The Tavern costs 30 wood: 1000 → 970.
            Assert.Equal(970, Resources.wood);
            Assert.True(b.status.canUndo);
            game.Run("click GUIBuildingUndoButton.ClickUndo", "frames 1");
            // Unity's == reports a destroyed object as null even though the C# reference remains.
            Assert.True(b == null);
            Assert.Null(tile.building);
            Assert.DoesNotContain(b, EntityManager.instance.allBuildings);
            Assert.Equal(1000, Resources.wood);

            // Once time runs again the undo is gone.
            b = Place(game, BuildingType.Tavern, tile);
            // Two frames after Space resumes time, the building can no longer be undone.
            game.Run("press Mouse1", "press Space", "frames 2");
            Assert.False(b.status.canUndo);
            Assert.Null(Object.FindObjectOfType<GUIBuildingUndoButton>());
        }
    }

    [Fact]
    public void RoadsArePaintedTileByTileAndJoin()
    {
        using (var game = NewGame())
        {
            WorldMapTile a = OpenTile(), b = Near(a, 1, 0), c = Near(a, 0, 1);
            // The last click repeats on c, and the cost assert shows a painted tile is not charged
            // again: 3 tiles × 2 wood.
            game.Run(Option(BuildingType.Road), Mouse(a), "frames 1", "press Mouse0", Mouse(b), "frames 1", "press Mouse0",
                Mouse(c), "frames 1", "press Mouse0", "press Mouse0");
            Assert.True(a.hasRoad && b.hasRoad && c.hasRoad);
            Assert.Equal(1000 - 3 * 2, Resources.wood);                  // each tile paid once
            // Joined sides by bit: N=1, E=2, S=4, W=8.
            Assert.Equal("Join3(Clone)", a.roadModel.name);
            Assert.Equal("Join8(Clone)", b.roadModel.name);
            Assert.Equal("Join4(Clone)", c.roadModel.name);
            Assert.Equal(BuildingType.Road, Control.currentConstructBuilding.typeReference);
            // Roads mark the tile with hasRoad and do not set tile.building.
            Assert.Null(a.building);
        }
    }

    [Fact]
    public void WallsJoinAndAGateOpensAndCloses()
    {
        using (var game = NewGame())
        {
            WorldMapTile b = OpenTile(), a = Near(b, -1, 0), c = Near(b, 1, 0);
            BuildingWall wood = (BuildingWall)Place(game, BuildingType.WallWood, a);
            // The wood-wall ghost stays active, so b and c are painted with further clicks and the
            // right button ends painting.
            game.Run(Mouse(b), "frames 1", "press Mouse0", Mouse(c), "frames 1", "press Mouse0", "press Mouse1");
            BuildingWall middle = (BuildingWall)b.building;
            Assert.Equal("Join2(Clone)", wood.wallModel.name);
            // The west wall joins only east (2). The middle wall joins east and west: 2 + 8 = 10.
            Assert.Equal("Join10(Clone)", middle.wallModel.name);
            Assert.Equal(1000 - 3 * 5, Resources.wood);

            // Stone replaces wood; a gate takes a wall's place.
            BuildingWall stone = (BuildingWall)Place(game, BuildingType.Wall, a);
            Assert.Equal(BuildingType.Wall, stone.typeReference);
            Assert.Equal(1000 - 5, Resources.stone);
            game.Run("press Mouse1");
            BuildingGate gate = (BuildingGate)Place(game, BuildingType.Gate, b);
            Assert.NotNull(gate);
            game.Run("press Mouse1", "frames 2");
            // After two frames the wall the gate replaced has been destroyed.
            Assert.True(middle == null);

            // With no ghost active, a left click on the gate selects it.
            game.Run(Mouse(b), "frames 1", "press Mouse0", "frames 1");
            Assert.Equal(gate, Control.selectedBuilding);
            game.Run("click GUIBuildingCustomUIGate.ClickOpen");
            // The gate's open state is read through status.craftingReady.
            Assert.True(gate.status.craftingReady);
            game.Run("click GUIBuildingCustomUIGate.ClickClose");
            Assert.False(gate.status.craftingReady);
        }
    }

    [Fact]
    public void ClearLandRemovesTreesAndBuildingsWithSalvage()
    {
        using (var game = NewGame())
        {
            WorldMapTile tree = TownManager.instance.territoryTiles.First(t => t.resourceDeposit && t.resourceDeposit.depositType == ResourceDepositType.Trees);
            ResourceDeposit deposit = tree.resourceDeposit;
            WorldMapTile tile = OpenTile();
            Building b = Place(game, BuildingType.Storehouse, tile);
            game.Run("press Mouse1");
            Assert.Equal(970, Resources.wood);

            // Clear-land mode removes the tree deposit on the clicked tile.
            game.Run("click GUIConstructionPanel.ClickClearLand", Mouse(tree), "frames 1", "press Mouse0", "frames 1");
            Assert.True(deposit == null);
            Assert.Null(tree.resourceDeposit);
            game.Run(Mouse(tile), "frames 1", "press Mouse0", "frames 1");
            Assert.True(b == null);
            Assert.Null(tile.building);
            Assert.Equal(970 + 8, Resources.wood);                        // a quarter of 30, rounded up

            // The keep cannot be cleared; the right button leaves the mode.
            game.Run(Mouse(TownManager.instance.keep.currentTile), "frames 1", "press Mouse0", "frames 1", "press Mouse1");
            Assert.NotNull(TownManager.instance.keep);
            Assert.False(Control.clearLandMode);
        }
    }

    [Fact]
    public void SelectingABuildingOpensItsHudAndTogglesDisable()
    {
        using (var game = NewGame())
        {
            WorldMapTile tile = OpenTile();
            Building hut = Place(game, BuildingType.WoodcutterHut, tile);
            // The right button drops the ghost, so the next left click selects the hut instead of
            // placing another.
            game.Run("press Mouse1", Mouse(tile), "frames 1", "press Mouse0", "frames 1", "screen");
            Assert.Equal(hut, Control.selectedBuilding);
            GUIBuildingHud hud = GUIBuildingHud.instance;
            Assert.True(hud.gameObject.activeSelf);
            Assert.Equal(hut, hud.building);
            Assert.True(hud.infoPanel.gameObject.activeSelf);
            // The building HUD replaces the construction panel while a building is selected.
            Assert.False(GameGUI.instance.tacticalUI.constructionPanel.gameObject.activeSelf);
            Assert.Contains("[buildingName] BUILDING_NAME_WOODCUTTER_HUT", game.output.ToString());

            game.Run("click GUIBuildingHud.ClickToggleDisable");
            Assert.True(hut.status.isDisabled);
            game.Run("click GUIBuildingHud.ClickToggleDisable");
            Assert.False(hut.status.isDisabled);

            // A click on empty ground drops the selection.
            game.Run(Mouse(OpenTile()), "frames 1", "press Mouse0", "frames 1");
            Assert.Null(Control.selectedBuilding);
            Assert.False(hud.gameObject.activeSelf);
        }
    }

    [Fact]
    public void AnUpgradeIsPaidAndChangesTheBuilding()
    {
        using (var game = NewGame())
        {
            WorldMapTile tile = OpenTile();
            Building hut = Place(game, BuildingType.WoodcutterHut, tile);
            game.Run("press Mouse1", Mouse(tile), "frames 1", "press Mouse0", "frames 1");
            Assert.False(hut.upgradeData.upgradeModel.activeSelf);

            // The upgrade costs 20 stone: 10 is refused, and 25 leaves 5 after the upgrade.
            Resources.stone = 10;                                         // not enough
            game.Run("click GUIBuildingHud.ClickUpgradeButton");
            Assert.False(hut.upgradeData.isUpgraded);
            Resources.stone = 25;
            game.Run("click GUIBuildingHud.ClickUpgradeButton");
            Assert.True(hut.upgradeData.isUpgraded);
            Assert.True(hut.upgradeData.upgradeModel.activeSelf);
            Assert.Equal(5, Resources.stone);
            // The upgrade button is hidden once the building is upgraded.
            Assert.False(hud().upgradeBuildingButton.activeSelf);
        }
    }

    /// <summary>
    /// A shorthand for the building HUD singleton, used by the upgrade test.
    /// </summary>
    static GUIBuildingHud hud() { return GUIBuildingHud.instance; }
}
