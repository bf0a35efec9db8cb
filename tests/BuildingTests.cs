/*
 * Drives the example town through simulated taps and button clicks to check buying, placing,
 * selling and querying buildings. Each test loads a fresh example scene and reaches buildings
 * through the shared building controller and the Town helpers. Results are read back from cash,
 * placement state, the path grid and UI cells. A bought building starts out open, and a later tap
 * on a free spot builds it. Several numbers rest on the Inn card costing 80 against a starting
 * cash of 1000.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalneLia.AStar;
using ZalneLia.Buildings;
using ZalneLia.Buildings.UI;
using ZalneLia.Character;
using ZalneLia.Character.UI;
using ZalneLia.Crafting;
using ZalneLia.Example;
using ZalneLia.UI;
using static ZalneLia.Tests.Town;
using B = ZalneLia.Buildings.BuildingController;

namespace ZalneLia.Tests
{
    public class BuildingTests
    {
        /// <summary>
        /// The click goes through the component's Button, so the target must carry one.
        /// </summary>
        static void Click(Component c) => EngineHost.Click(c.GetComponent<Button>());

        static void Tap(float x, float y) => EngineHost.Tap(new Vector3(x, y, 0));

        /// <summary>
        /// Searches under the shared building controller, so the result includes the scene's own
        /// inn as well as bought open buildings.
        /// </summary>
        static T[] All<T>() where T : BuildingEntity => B.Shared.GetComponentsInChildren<T>();

        /// <summary>
        /// Clicks the card at the given index and returns the newest building under the controller;
        /// when the click buys nothing, that is whichever building was already last.
        /// </summary>
        static BuildingEntity Buy(ExampleScene s, int card)
        {
            Click(BuildList(s)[card]);
            return All<BuildingEntity>().Last();
        }

        static string Pending(ExampleScene s) => s.finance.ToAspectDictionary()["pending"];

        /// <summary>
        /// Counts waypoints from (3,4) to (6,4): 4 on a clear row, while the sale test expects 6
        /// with an inn built at (5,5).
        /// </summary>
        static int Route() => AStarFinder.shared.FindPath(new Vector2Int(3, 4), new Vector2Int(6, 4)).Count;

        [Fact]
        public void BuildListShowsBuildableCardsAndBuysWhatCashAllows()
        {
            var scene = ExampleScene.Load();
            BuildList(scene);
            // Opening the list and tapping the map at (5,5) closes it, so the cards read next come
            // from a fresh showing.
            Tap(5, 5);
            Assert.False(scene.buildList.view.activeSelf);
            var cells = BuildList(scene);
            Assert.Equal(new[] { "Workshop", "Inn", "Park" }, cells.Select(c => c.titleText.text));
            Assert.Equal(("Turns wood into planks", "¥ 100"), (cells[0].descriptionText.text, cells[0].priceText.text));
            Assert.Same(ExampleScene.buildings.cards[0].icon, cells[0].previewImage.sprite);
            Assert.Equal(new[] { false, false, true }, cells.Select(c => c.greyout.activeSelf));
            // With 80 cash the Workshop's 100 is too dear and shows the reject color, while the
            // Inn shows accept; the colors update only after a frame.
            Finance.Cash = 80;
            Frames(1);
            Assert.Equal(new[] { Theme.Shared.rejectColor, Theme.Shared.acceptColor }, cells.Take(2).Select(c => c.priceText.color));
            // Neither the unaffordable Workshop nor the greyed Park buys anything, so only the
            // scene's inn remains.
            Click(cells[0]);
            Click(cells[2]);
            Assert.Single(All<BuildingEntity>());
            Click(cells[1]);
            var inn = All<RestBuilding>().Last();
            // The Inn costs exactly 80, leaving 0 cash, and arrives open rather than built.
            Assert.Equal(("Inn", Placement.Open, 0), (inn.cardName, inn.placement, Finance.Cash));
        }

        [Fact]
        public void ParkUnlocksOnceTheTownCountsFiveActors()
        {
            var scene = ExampleScene.Load();
            // The Park card stays greyed at four actors and can be bought at five.
            CastController.NumberOfActors = 4;
            Assert.True(BuildList(scene)[2].greyout.activeSelf);
            CastController.NumberOfActors = 5;
            Assert.Equal("Park", Buy(scene, 2).cardName);
        }

        [Fact]
        public void TapsMoveAnOpenBuildingUntilASpotIsFree()
        {
            var scene = ExampleScene.Load();
            var inn = Buy(scene, 1);
            // An open building has no aspect dictionary yet.
            Assert.Null(inn.ToAspectDictionary());
            // The open inn follows the tap, and its node lands at (14,14) for a tap at (15,15).
            Tap(15, 15);
            Assert.Equal(new Vector2Int(14, 14), inn.node.position);
            // Neither of these taps finds a free spot, so the inn is still open afterwards.
            Tap(12.5f, 15);
            Tap(19.8f, 19.8f);
            Assert.Equal(Placement.Open, inn.placement);
            // (5,5) is free: the inn is built with its transform at (5,0,5), and grid cell (4,4)
            // becomes blocked.
            Tap(5, 5);
            Assert.Equal((Placement.Built, new Vector3(5, 0, 5)), (inn.placement, inn.transform.position));
            Assert.True(AStarFinder.shared.grid[4, 4]);
            // Nothing is left pending, and cash is 1000 minus the Inn's 80.
            Assert.Equal(("0", 920), (Pending(scene), Finance.Cash));

            // A second inn is bought for 80 and sold while still open; the full price comes back,
            // so cash returns to 920 and cell (14,14) stays blocked.
            var open = Buy(scene, 1);
            Tap(15, 15);
            open.SellBuilding();
            Frames(1);
            Assert.Equal(("0", 920), (Pending(scene), Finance.Cash));
            Assert.True(AStarFinder.shared.grid[14, 14]);
        }

        [Fact]
        public void TappingABuildingOpensItsPanel()
        {
            var scene = ExampleScene.Load();
            // These footprints put the fountain under the tap at (5,5) and the workshop under the
            // tap at (9,5) below.
            Place<SceneryBuilding>(ExampleScene.fountainPrefab, 4, 4);
            Place<CraftingBuilding>(ExampleScene.workshopPrefab, 8, 4);
            var actor = Hire();
            actor.StartJob(scene.inn);
            actor.stamina.current = 60;
            actor.happyness.current = 50;
            // Tapping the fountain opens neither panel.
            Tap(5, 5);
            Assert.False(scene.buildingPanel.view.activeSelf || scene.craftingPanel.view.activeSelf);
            // (15,15) hits the scene's inn, whose panel is filled after two frames.
            Tap(15, 15);
            Frames(2);
            Assert.Equal("Inn", scene.buildingPanel.titleText.text);
            var icons = Cells<UIActorIcon>(scene.buildingPanel.actorList.content);
            // With one actor at work, the inn lists two slots and the second shows no icon.
            Assert.Equal((2, false), (icons.Length, icons[1].icon.enabled));
            Assert.Equal((new Vector2(19, 5), new Vector2(16, 5)), (icons[0].HP.rectTransform.sizeDelta, icons[0].MP.rectTransform.sizeDelta));
            // A tap on empty ground at (2,12) closes the panel; tapping the workshop then opens
            // the crafting panel instead.
            Tap(2, 12);
            Assert.False(scene.buildingPanel.view.activeSelf);
            Tap(9, 5);
            Assert.True(scene.craftingPanel.view.activeSelf);
        }

        [Fact]
        public void SellingFromThePanelPaysHalfAndFreesTheSpot()
        {
            var scene = ExampleScene.Load();
            var inn = Buy(scene, 1);
            // Builds the inn at (5,5), where it blocks the straight route that Route() measures.
            Tap(5, 5);
            var actor = Hire();
            actor.StartJob(inn);
            actor.targetBuilding = inn;
            // Puts the actor inside the inn as if it had just walked there.
            actor.DidPathToBuilding();
            int around = Route();
            Tap(5, 5);
            // Selling a built inn pays half of its 80, so 920 + 40 = 960. The sale also frees its
            // cells, and the route drops from 6 to 4 waypoints.
            EngineHost.Click(scene.buildingPanel.sellButton);
            Frames(1);
            // After the sale the inn compares equal to null. The actor has lost its job and
            // building and is visible again.
            Assert.True(inn == null && actor.jobBuilding is null && actor.insideBuilding is null && actor.GetComponentInChildren<Renderer>().enabled);
            Assert.Equal((960, 6, 4), (Finance.Cash, around, Route()));
            // A Workshop is bought for 100 and built on the freed spot; ten frames later a
            // transporter has joined the cast.
            Buy(scene, 0);
            Tap(5, 5);

            Frames(10);
            var carrier = CastController.Shared.GetComponentInChildren<Transporter>();
            Assert.NotNull(carrier);
            Tap(5, 5);
            // Selling the workshop also removes its transporter.
            EngineHost.Click(scene.craftingPanel.sellButton);
            Frames(1);
            Assert.True(carrier == null);
        }

        [Fact]
        public void QueriesFindOnlyBuiltBuildingsThatFit()
        {
            var scene = ExampleScene.Load();
            // Both purchases stay open, and open buildings do not count for these queries.
            Buy(scene, 0);
            Buy(scene, 1);
            Assert.Null(B.CraftingBuildingWithVacancy());
            var shop = Place<CraftingBuilding>(ExampleScene.workshopPrefab, 4, 4);
            // The built workshop holds 2 planks. A request for 2 finds it and one for 3 does not.
            // An unknown commodity is not found even at 0.
            shop.inventory["Plank"].count = 2;
            Assert.Same(shop, B.BuildingWithCommodity("Plank", 2));
            Assert.Null(B.BuildingWithCommodity("Plank", 3));
            Assert.Null(B.BuildingWithCommodity("Gold", 0));
            // Both queries succeed here: the workshop has a vacancy, and the scene's inn offers
            // stamina but not happyness.
            Assert.Same(shop, B.CraftingBuildingWithVacancy());
            Assert.Same(scene.inn, B.BuildingWithStat(StatTypes.Stamina));
            Assert.Null(B.BuildingWithStat(StatTypes.Happyness));
            // One worker fills the workshop and two fill the inn, after which neither query finds
            // a building.
            Hire().StartJob(shop);
            Hire().StartJob(scene.inn);
            Hire().StartJob(scene.inn);
            Assert.Null(B.CraftingBuildingWithVacancy());
            Assert.Null(B.BuildingWithStat(StatTypes.Stamina));
        }
    }
}
