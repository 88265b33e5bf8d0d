/*
 * Drives a running town through scripted input and frame steps to check production chains,
 * deliveries, gold income and upkeep, the residents option, service bonuses, barracks tasks and
 * the keep garrison. Each test builds a fresh game with NewGame and places buildings with Place,
 * both imported statically from ConstructionTests. It then right-clicks, raises TimeManager's
 * target time scale so the work fits a frame budget, and asserts on town resources, building state
 * or lines of the "screen" dump in game.output. The private helpers only pick tiles by their
 * neighbourhood, select a building by clicking it, and step frames until a condition holds.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ConstructionTests;
using Object = UnityEngine.Object;

public class EconomyTests
{
    // The town left running: frames in steps until the condition holds or the budget is spent.
    static void RunUntil(GameScene game, System.Func<bool> done, int frames)
    {
        // The condition is checked before each step of ten frames and i counts frames, so a budget
        // of 500 runs at most 50 "frames 10" lines. The loop can end with the condition still
        // false, which is why every caller asserts the exact outcome afterwards.
        for (int i = 0; i < frames && !done(); i += 10) game.Run("frames 10");
    }

    static WorldMapTile TileBeside(System.Func<WorldMapTile, bool> near)
    {
        // Picks the first free tile that has at least one neighbour within radius 1 matching the
        // predicate, and at least three neighbours that are empty and inside the territory. First
        // throws if no tile qualifies, so a map without such a spot fails the test here.
        return FreeTiles().First(t => WorldMapManager.instance.GetTilesAroundSimple(t, 1).Any(near)
            && WorldMapManager.instance.GetTilesAroundSimple(t, 1).Count(n => n.IsEmpty() && n.territory) >= 3);
    }

    // A click on the building's tile that lies farthest from its entrance, where people gather.
    static void Click(GameScene game, Building b)
    {
        // OrderBy sorts by ascending distance, so Last is the farthest tile. Ties keep their order
        // in occupyingTiles because OrderBy is stable.
        WorldMapTile tile = b.occupyingTiles.OrderBy(t => Vector3.Distance(t.position, b.entrancePosition)).Last();
        // The frame after the mouse move lets the hover register before the left press. The frame
        // after the press lets the selection take effect.
        game.Run(Mouse(tile), "frames 1", "press Mouse0", "frames 1");
        // Failing here makes a missed click show up at once rather than in a later HUD click that
        // needs a selected building.
        Assert.Equal(b, ControlManager.instance.selectedBuilding);
    }

    // A free tile with two more free tiles east of it.
    static WorldMapTile RowOfThree()
    {
        // The home tile comes from FreeTiles. The tiles one and two steps east must be empty, and
        // the far one must also be in territory and not fertile. The service tests put the house
        // at t, the road at +1 and the service building at +2.
        return FreeTiles().First(t => Near(t, 1, 0).IsEmpty() && Near(t, 2, 0).IsEmpty() && Near(t, 2, 0).territory && !Near(t, 2, 0).fertile);
    }

    [Fact]
    public void TheWoodcutterFellsTreesAndDeliversWood()
    {
        using (var game = NewGame())
        {
            WorldMapTile tile = TileBeside(n => n.resourceDeposit && n.resourceDeposit.depositType == ResourceDepositType.Trees);
            Building hut = Place(game, BuildingType.WoodcutterHut, tile);
            // Placement is followed by a right click in every test here, before any worker is
            // checked.
            game.Run("press Mouse1");
            Character worker = hut.workerData.worker;
            Assert.NotNull(worker);
            Assert.Equal(hut, worker.home);
            int wood = Resources.wood;
            // Sums the remaining amount over all tree deposits in the hut's job tiles. One felled
            // load is expected to lower this sum by exactly 1 while adding 5 wood.
            int trees = hut.jobTiles.Where(t => t.resourceDeposit && t.resourceDeposit.depositType == ResourceDepositType.Trees).Sum(t => t.resourceDeposit.resourceAmount);

            // At scale 10 one felling trip fits within the 500-frame budget below.
            TimeManager.instance.targetTimeScale = 10;
            RunUntil(game, () => Resources.wood > wood, 500);
            Assert.Equal(wood + 5, Resources.wood);
            Assert.Equal(trees - 1, hut.jobTiles.Where(t => t.resourceDeposit && t.resourceDeposit.depositType == ResourceDepositType.Trees).Sum(t => t.resourceDeposit.resourceAmount));
        }
    }

    [Fact]
    public void AFarmMillAndBakeryTurnGrainIntoFlourIntoFood()
    {
        using (var game = NewGame())
        {
            WorldMapTile fertile = TownManager.instance.territoryTiles.First(t => t.fertile && t.IsEmpty());
            Building field = Place(game, BuildingType.GrainField, fertile);
            // Keeps the farm within 3 in both q and r of the field, so the field falls among the
            // farm's job tiles, as the next assertion checks.
            Building farm = Place(game, BuildingType.GrainFarm, FreeTiles().First(t => Mathf.Abs(t.q - fertile.q) <= 3 && Mathf.Abs(t.r - fertile.r) <= 3));
            Place(game, BuildingType.FlourMill, OpenTile());
            Place(game, BuildingType.Bakery, OpenTile());
            game.Run("press Mouse1");
            Assert.Contains(fertile, farm.jobTiles);
            field.stats.jobStage = 4;                                     // the crop has grown

            TimeManager.instance.targetTimeScale = 30;
            // The three waits below read r's grain, flour and food after each ten-frame step.
            ResourceData r = Resources;
            RunUntil(game, () => r.grain > 0, 200);
            Assert.Equal(5, r.grain);
            Assert.Equal(0, field.stats.jobStage);                        // harvested, to be sown again
            RunUntil(game, () => r.flour > 0, 300);
            Assert.Equal(5, r.flour);
            // Flour arriving while grain drops below 5 shows the mill consumed the farm's grain
            // rather than making flour from nothing.
            Assert.True(r.grain < 5);
            RunUntil(game, () => r.food > 0, 300);
            Assert.Equal(5, r.food);
            // Likewise the bakery must have used flour to make its 5 food.
            Assert.True(r.flour < 5);
        }
    }

    [Fact]
    public void DeliveryAndConsumptionRules()
    {
        using (var game = NewGame())
        {
            // A mill without grain makes nothing; an upgraded woodcutter's hut delivers more.
            Building mill = Place(game, BuildingType.FlourMill, OpenTile());
            WorldMapTile tile = TileBeside(n => n.resourceDeposit && n.resourceDeposit.depositType == ResourceDepositType.Trees);
            Building hut = Place(game, BuildingType.WoodcutterHut, tile);
            game.Run("press Mouse1");
            // The mill gets a worker even with no grain, so the empty flour count below comes from
            // the missing input and not from a missing worker.
            Assert.NotNull(mill.workerData.worker);
            // Compared with the first test, the upgraded hut's load is 8 wood instead of 5.
            hut.UpgradeBuilding(false);
            int wood = Resources.wood;
            TimeManager.instance.targetTimeScale = 10;
            RunUntil(game, () => Resources.wood > wood, 500);
            Assert.Equal(wood + 8, Resources.wood);
            Assert.Equal(0, Resources.flour);
            Assert.False(mill.status.craftingReady);

            // A disabled producer's worker stops and none is sent again.
            Click(game, hut);
            // Click has selected the hut, so the HUD toggle disables that building.
            game.Run("click GUIBuildingHud.ClickToggleDisable");
            // Destroys the current worker by hand. The check below is that a disabled building
            // sends out no replacement.
            Object.Destroy(hut.workerData.worker.gameObject);
            wood = Resources.wood;
            game.Run("frames 120");
            // Compared with == rather than Assert.Null, because a destroyed Unity object is only
            // equal to null through Unity's overloaded operator.
            Assert.True(hut.workerData.worker == null);
            Assert.Equal(wood, Resources.wood);
        }
    }

    [Fact]
    public void ALoadWhoseStorehouseIsTornDownOnTheWayGoesToTheKeep()
    {
        using (var game = NewGame())
        {
            Building hut = Place(game, BuildingType.WoodcutterHut, TileBeside(n => n.resourceDeposit && n.resourceDeposit.depositType == ResourceDepositType.Trees));
            // The storehouse goes on the free tile nearest the hut whose every neighbour is empty,
            // in territory and not fertile. Being nearest, it is the delivery target the worker is
            // expected to pick.
            Building store = Place(game, BuildingType.Storehouse, FreeTiles().Where(t => WorldMapManager.instance.GetTilesAroundSimple(t, 1).All(n => n.IsEmpty() && n.territory && !n.fertile))
                .OrderBy(t => Vector3.Distance(t.position, hut.centerPosition)).First());
            game.Run("press Mouse1");
            VillagerJob job = hut.workerData.worker.GetComponent<VillagerJob>();
            System.Func<int> trees = () => hut.jobTiles.Where(t => t.resourceDeposit && t.resourceDeposit.depositType == ResourceDepositType.Trees).Sum(t => t.resourceDeposit.resourceAmount);
            // The tree total expected after exactly one felling. The final assertion checks that
            // rerouting the load did not cost a second tree.
            int felled = trees() - 1;

            // The sawn load waits for the worker's next decision; at normal speed he is caught on his way.
            TimeManager.instance.targetTimeScale = 10;
            RunUntil(game, () => hut.status.deliveryReady, 500);
            TimeManager.instance.targetTimeScale = 1;
            // At scale 1 the worker's choice of target can be seen before he arrives. The assert
            // pins that choice to the storehouse.
            RunUntil(game, () => job.deliveryBuilding != null, 500);
            Assert.Equal(store, job.deliveryBuilding);
            int wood = Resources.wood;
            // Uses the clear-land tool on the storehouse's tile, confirms with a left press and
            // leaves the tool with a right press.
            game.Run("click GUIConstructionPanel.ClickClearLand", Mouse(store.currentTile), "frames 1", "press Mouse0", "frames 1", "press Mouse1");
            Assert.Equal(wood + 8, Resources.wood);                        // the storehouse's salvage

            TimeManager.instance.targetTimeScale = 10;
            // Waits for wood beyond the salvage, which can only come from the rerouted load.
            RunUntil(game, () => Resources.wood > wood + 8, 500);
            Assert.Equal(wood + 8 + 5, Resources.wood);                    // the same load, at the keep
            Assert.Equal(felled, trees());
        }
    }

    [Fact]
    public void HousingPaysGoldLessUpkeepShownInTheGoldPanel()
    {
        using (var game = NewGame())
        {
            Place(game, BuildingType.Housing, OpenTile());
            Place(game, BuildingType.Housing, OpenTile());
            Place(game, BuildingType.Barracks, OpenTile());
            // Seventy frames let the town stats recount after the placements.
            game.Run("press Mouse1", "frames 70");
            TownStats stats = TownManager.instance.stats;
            // Two houses give a tax of 2, one gold per house, which holds again with four houses
            // below.
            Assert.Equal(2, stats.goldTax);
            Assert.Equal(2, stats.goldUpkeepBuilding);
            // The start militia's upkeep too.
            Assert.Equal(-1, stats.goldIncome);

            Place(game, BuildingType.Housing, OpenTile());
            Place(game, BuildingType.Housing, OpenTile());
            // Building upkeep stays at 2 as the houses go from two to four. Tax rises to 4, so
            // income becomes 4 - 1 - 2 = +1. The gold panel is opened before "screen" so its
            // fields appear in the dump.
            game.Run("press Mouse1", "frames 70", "click GUITownResourcePanel.ToggleShowGoldInfo", "screen");
            Assert.Equal(1, stats.goldIncome);
            string screen = game.output.ToString();
            Assert.Contains("[taxAmount] +4", screen);
            Assert.Contains("[militaryUpkeepAmount] -1", screen);
            Assert.Contains("[buildingUpkeepAmount] -2", screen);
            Assert.Contains("[incomeAmount] +1", screen);

            // One gold a minute of game time.
            float gold = Resources.gold;
            TimeManager.instance.targetTimeScale = 30;
            game.Run("frames 120");
            // The third argument of Assert.Equal rounds both values to one decimal place before
            // comparing them.
            Assert.Equal(gold + 1f, Resources.gold, 1);
        }
    }

    [Fact]
    public void ResidentsStayAwayWhileTheOptionDisablesThem()
    {
        using (var game = NewGame())
        {
            // Escape opens the main menu, the options toggle flips disableResidents, and the two
            // further Escapes close the options and the menu.
            game.Run("press Escape", "click MainMenuScreenBase.ClickOptions", "click GUIDisableResidentsToggle.OnClick", "press Escape", "press Escape");
            Assert.False(GameGUI.instance.mainMenuActive);
            Assert.True(OptionsManager.instance.gameplayOptions.disableResidents);
            Building house = Place(game, BuildingType.Housing, OpenTile());
            game.Run("press Mouse1");
            // The resident that moves in with the house leaves at once, and no other comes.
            TimeManager.instance.targetTimeScale = 10;
            game.Run("frames 300");
            // Compared with == so that a destroyed resident also counts as gone.
            Assert.True(house.workerData.worker == null);

            // The same input path flips the option back. A resident must then move in within 600
            // frames.
            game.Run("press Escape", "click MainMenuScreenBase.ClickOptions", "click GUIDisableResidentsToggle.OnClick", "press Escape", "press Escape");
            RunUntil(game, () => house.workerData.worker != null, 600);
            Assert.True(house.workerData.worker != null);
        }
    }

    [Fact]
    public void ServicesReachedByRoadRaiseHousingIncomeAndHousingUpgrades()
    {
        using (var game = NewGame())
        {
            WorldMapTile home = RowOfThree();
            WorldMapTile gap = Near(home, 1, 0), wellTile = Near(home, 2, 0);
            BuildingHousing house = (BuildingHousing)Place(game, BuildingType.Housing, home);
            Building well = Place(game, BuildingType.Well, wellTile);
            // The 310 frames give the house time to evaluate its services before the checks.
            game.Run("press Mouse1", "frames 310");
            Assert.True(house.IsInServiceRange(well));
            Assert.Equal(0, house.incomeBonus);                           // in range, but no road

            // Selects the road option, places one road on the gap tile with a left press and
            // leaves road building with a right press. The wait lets the house re-evaluate.
            game.Run(Option(BuildingType.Road), Mouse(gap), "frames 1", "press Mouse0", "press Mouse1", "frames 310");
            Assert.Contains(BuildingServiceType.Well, house.accessedServices);
            Assert.Equal(1, house.incomeBonus);
            Click(game, house);
            game.Run("screen");
            // The house's tax field shows its base of 1 followed by the well's +1 bonus.
            Assert.Contains("[taxAmount] 1 +1", game.output.ToString());

            int wood = Resources.wood;
            game.Run("click GUIBuildingCustomUIHousing.ClickUpgrade");
            // The upgrade costs 20 wood and raises the house's income to 3, its name to level 2
            // and its health to 200.
            Assert.Equal(wood - 20, Resources.wood);
            Assert.Equal(3, house.goldIncome);
            Assert.Equal("BUILDING_NAME_HOUSING_2", house.buildingName);
            Assert.Equal(200, house.stats.maxHealth);
        }
    }

    [Fact]
    public void AChapelServesWithoutARoad()
    {
        using (var game = NewGame())
        {
            WorldMapTile home = RowOfThree();
            BuildingHousing house = (BuildingHousing)Place(game, BuildingType.Housing, home);
            Place(game, BuildingType.Chapel, Near(home, 2, 0));
            game.Run("press Mouse1", "frames 310");
            // The chapel is two tiles away with no road between, yet it still yields a bonus of 3.
            Assert.Equal(3, house.incomeBonus);
        }
    }

    [Fact]
    public void TheBarracksRecruitsResearchesAndCancels()
    {
        using (var game = NewGame())
        {
            // Gold is set high enough that no purchase below is refused for cost.
            Resources.gold = 1000;
            Building barracks = Place(game, BuildingType.Barracks, OpenTile());
            game.Run("press Mouse1");
            Click(game, barracks);
            int squads = EntityManager.instance.allSquads.Count;

            // Button 0 queues a recruit for 50 gold and button 1 the research for 100. With a
            // second recruit, 1000 - 50 - 100 - 50 = 800. Of the three tasks, one becomes current
            // and two wait in the queue.
            game.Run("click GUIBuildingCommandButton.OnClick 0", "click GUIBuildingCommandButton.OnClick 1", "click GUIBuildingCommandButton.OnClick 0");
            Assert.Equal(1000 - 50 - 100 - 50, Resources.gold, 0);
            Assert.Equal(2, barracks.taskData.taskQueue.Count);
            // The research, once queued, is offered no more.
            Assert.True(barracks.taskData.tasks[1].isDisabled);

            // Cancel the last queued recruit (slot 0 is the current task).
            game.Run("click GUIBuildingTaskButton.OnClick 2");
            // Only the research is left waiting after the cancel.
            Assert.Single(barracks.taskData.taskQueue);

            TimeManager.instance.targetTimeScale = 10;
            RunUntil(game, () => ResearchManager.instance.completedResearch.Contains("DRILL"), 300);
            // By the time the research completes, the current recruit has also finished, adding
            // exactly one squad.
            Assert.Equal(squads + 1, EntityManager.instance.allSquads.Count);
            Assert.Contains("DRILL", ResearchManager.instance.completedResearch);
            // The new militia must stand within 10 units of the barracks entrance and on the
            // ground, with |y| under 0.1.
            Assert.Contains(EntityManager.instance.allSquads, s => s.squadID == "MILITIA" && s.team == Team.Defender
                && Vector3.Distance(s.transform.position, barracks.entrancePosition) < 10 && Mathf.Abs(s.transform.position.y) < 0.1f);
        }
    }

    [Fact]
    public void TheTaskQueueHoldsEightAndTheSquadLimitSendsRecruitsToTheGarrison()
    {
        using (var game = NewGame())
        {
            Resources.gold = 1000;
            Building barracks = Place(game, BuildingType.Barracks, OpenTile());
            game.Run("press Mouse1");
            Click(game, barracks);
            for (int i = 0; i < 10; i++) game.Run("click GUIBuildingCommandButton.OnClick 0");
            // Ten clicks give one current task plus eight queued. The tenth click is refused
            // without charge, so gold is 1000 - 9 × 50 = 550.
            Assert.Equal(8, barracks.taskData.taskQueue.Count);
            Assert.NotNull(barracks.taskData.currentTask);
            Assert.Equal(1000 - 9 * 50, Resources.gold, 0);

            EntityManager.instance.UpdateActivePlayerSquadCount();
            // Caps the active squads at the present count, so the next finished recruit cannot
            // take the field.
            EntityManager.instance.maxActiveSquads = EntityManager.instance.activePlayerSquadCount;
            int squads = EntityManager.instance.allSquads.Count;
            TimeManager.instance.targetTimeScale = 10;
            RunUntil(game, () => TownManager.instance.keepGarrison.Count > 0, 100);
            Assert.Single(TownManager.instance.keepGarrison);
            // The recruit joined the keep garrison instead of adding a squad.
            Assert.Equal(squads, EntityManager.instance.allSquads.Count);
        }
    }

    [Fact]
    public void AGarrisonedSquadDeploysAndDisbands()
    {
        using (var game = NewGame())
        {
            Squad militia = Global.instance.characters.GetSquad("MILITIA");
            // The same squad is added twice, giving the keep two garrison entries.
            TownManager.instance.AddSquadToKeepGarrison(militia);
            TownManager.instance.AddSquadToKeepGarrison(militia);
            Click(game, TownManager.instance.keep);
            // Clicking the keep opens its panel with one element per garrison entry.
            Assert.Equal(2, Object.FindObjectsOfType<GUIKeepGarrisonElement>().Length);
            int squads = EntityManager.instance.allSquads.Count;

            // A left press on a hovered element deploys it: one entry leaves the garrison and one
            // squad appears. "hover" with no name clears the hover before the next frames.
            game.Run("hover GUIKeepGarrisonElement", "press Mouse0", "hover", "frames 2");
            Assert.Single(TownManager.instance.keepGarrison);
            Assert.Equal(squads + 1, EntityManager.instance.allSquads.Count);
            Assert.Single(Object.FindObjectsOfType<GUIKeepGarrisonElement>());

            // A right press disbands the last entry: it leaves the garrison without adding a
            // squad.
            game.Run("hover GUIKeepGarrisonElement", "press Mouse1", "hover", "frames 2");
            Assert.Empty(TownManager.instance.keepGarrison);
            Assert.Equal(squads + 1, EntityManager.instance.allSquads.Count);
            Assert.Empty(Object.FindObjectsOfType<GUIKeepGarrisonElement>());
        }
    }
    [Fact]
    public void EachProducerSendsOutItsWorkerWhoGoesToWork()
    {
        using (var game = NewGame())
        {
            // Stocks every input these producers consume, so none sits idle for lack of material.
            Resources.grain = Resources.hops = Resources.skins = Resources.iron = Resources.ale = 20;
            // Maps each building to the job component its worker should carry. Both smithies
            // expect the blacksmith job.
            var jobs = new System.Collections.Generic.Dictionary<BuildingType, System.Type>
            {
                { BuildingType.StoneQuarry, typeof(VillagerJobStoneMiner) }, { BuildingType.IronMine, typeof(VillagerJobIronMiner) },
                { BuildingType.AppleOrchard, typeof(VillagerJobAppleFarmer) }, { BuildingType.PigFarm, typeof(VillagerJobPigFarmer) },
                { BuildingType.HopsFarm, typeof(VillagerJobHopsFarmer) }, { BuildingType.FishingHut, typeof(VillagerJobFisherman) },
                { BuildingType.Brewery, typeof(VillagerJobBrewer) }, { BuildingType.Tavern, typeof(VillagerJobInnkeeper) },
                { BuildingType.Tannery, typeof(VillagerJobTanner) }, { BuildingType.WeaponSmithy, typeof(VillagerJobBlacksmith) },
                { BuildingType.ArmorSmithy, typeof(VillagerJobBlacksmith) }, { BuildingType.Chapel, typeof(VillagerJobPriest) },
            };
            var placed = new System.Collections.Generic.List<Building>();
            foreach (var job in jobs)
            {
                Building b = Place(game, job.Key, TileFor(job.Key));
                // The message names the building type, so a failed placement says which one
                // failed.
                Assert.True(b != null, job.Key.ToString());
                placed.Add(b);
            }
            game.Run("press Mouse1");
            foreach (Building b in placed)
            {
                Character worker = b.workerData.worker;
                Assert.True(worker != null, b.typeReference.ToString());
                Assert.Equal(b, worker.home);
                // GetComponent with a Type looks up the exact job expected for this building's
                // type.
                Assert.NotNull(worker.GetComponent(jobs[b.typeReference]));
            }

            ResourceData before = new ResourceData();
            // Copies the current amounts into a separate object, so later reads of Resources are
            // compared against fixed values.
            before.AddResourceData(Resources);
            TimeManager.instance.targetTimeScale = 20;
            game.Run("frames 300");
            // Every producer still has its worker after 300 frames at scale 20.
            Assert.All(placed, b => Assert.True(b.workerData.worker != null, b.typeReference.ToString()));
            // Mined, fished, tanned and forged goods come in; the pig farmer, brewer and tanner use their inputs.
            Assert.True(Resources.stone > before.stone && Resources.food > before.food && Resources.lightArmor > before.lightArmor);
            Assert.True(Resources.weapons > before.weapons && Resources.heavyArmor > before.heavyArmor);
            Assert.True(Resources.grain < before.grain && Resources.hops < before.hops && Resources.skins < before.skins);
        }
    }
}
