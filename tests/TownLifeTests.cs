/*
 * Tests the town simulation through the example scene. Buildings are placed with Town.Place,
 * workers are hired with Town.Hire, and time is advanced with Town.Frames or Until, while
 * Finance.Cash is the shared ledger. Each test begins with ExampleScene.Load, which resets cash.
 * The cash test shows this: a pending transaction is opened before a second load, yet 1000 is
 * available afterwards.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ZalneLia.Character;
using ZalneLia.Character.UI;
using ZalneLia.Crafting;
using ZalneLia.Crafting.UI;
using ZalneLia.Example;

namespace ZalneLia.Tests
{
    public class TownLifeTests
    {
        /// <summary>
        /// Places a workshop at (x, 6) and sets its starting Wood. With the default x, the taps at
        /// (7, 7) in later tests open this shop's panel.
        /// </summary>
        static CraftingBuilding Shop(int wood, int x = 6)
        {
            var shop = Town.Place<CraftingBuilding>(ExampleScene.workshopPrefab, x, 6);
            shop.inventory["Wood"].count = wood;
            return shop;
        }

        /// <summary>
        /// Runs at most 500 frames and stops as soon as done holds. The final assert turns a
        /// condition that never arrives into a failure instead of a hang.
        /// </summary>
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++)
            {
                EngineHost.RunFrame();
            }
            Assert.True(done());
        }

        /// <summary>
        /// Single throws unless the list holds exactly one cell.
        /// </summary>
        static RecipeItemIcon Row(RecipeItemList list)
        {
            return Town.Cells<RecipeItemIcon>(list.content).Single();
        }

        [Fact]
        public void CashPaysForTransactionsAndGoods()
        {
            ExampleScene.Load();
            Finance.StartTransaction(100);
            var scene = ExampleScene.Load();
            // 1001 is more than the 1000 on hand, so the transaction is refused.
            Assert.False(Finance.StartTransaction(1001));
            Assert.True(Finance.StartTransaction(100));
            // Cancelling returns the 100 that was held, so all 1000 can be reserved next.
            Finance.CancelTransaction(100);
            Assert.True(Finance.StartTransaction(1000));
            Finance.EndTransaction(1000);
            Assert.Equal(0, Finance.Cash);
            Finance.Cash = 1200;
            var wood = Commodity.BuyCommodity("Wood", "Imports", 4);
            // An order too large to afford returns null instead of a stack.
            Assert.Null(Commodity.BuyCommodity("Wood", "Imports", 300));
            Assert.True(wood.Sell(3));
            // Cash falls from 1200 to 1195 after buying 4 Wood and selling 3, and one Wood is
            // left. maxCash follows the highest cash value set.
            Assert.Equal((1195, 1, 1200), (Finance.Cash, wood.count, Finance.maxCash));
            // A save and load round trip must keep the 1195.
            scene.saveLoad.Save();
            scene.saveLoad.Load();
            Assert.Equal(1195, Finance.Cash);
        }

        [Fact]
        public void AWorkerCraftsPlanksAndMissingWoodIsFetched()
        {
            ExampleScene.Load();
            var shop = Shop(3);
            var actor = Town.Hire();
            Town.Frames(8);
            var process = shop.processes[0];
            // After 8 frames the worker's recipe has started. Wood has gone from 3 to 1, and the
            // process is active with all 3 ticks still to run.
            Assert.Equal((1, true, 3), (shop.inventory["Wood"].count, process.active, process.remainingTicks));
            Until(() => actor.insideBuilding == shop);
            Town.Frames(10);
            // Ten frames inside the shop leave 2 ticks remaining and give the worker 2 experience.
            Assert.Equal((2, 2), (process.remainingTicks, actor.experience.exp));
            Until(() => shop.inventory["Plank"].count == 1);
            // A second workshop at x 10 holds 6 Wood and serves as a source. With cash cut to 10,
            // the shop's shortage has to be met from this stock.
            var store = Shop(6, 10);
            Finance.Cash = 10;
            Town.Frames(9);
            Assert.True(shop.DeliveryStatusOfCommodity(shop.inventory["Wood"]));
            Assert.Equal((1, 0), (shop.inventory["Wood"].count, store.inventory["Wood"].count));
        }

        [Fact]
        public void TheBuyRowBuysWoodThatACarrierWalksIn()
        {
            var scene = ExampleScene.Load();
            var shop = Shop(0);
            EngineHost.Tap(new Vector3(7, 7, 0));
            var buy = Row(scene.craftingPanel.inputItemList);
            EngineHost.Click(buy.button);
            // Clicking the buy row costs 20, taking cash from 1000 to 980.
            Assert.Equal(980, Finance.Cash);
            var carrier = CastController.Shared.GetComponentInChildren<Transporter>();
            // The carrier spawns at this fixed entry point and walks to the shop.
            Assert.Equal(new Vector3(0.5f, 0, 10.5f), carrier.transform.position);
            Town.Frames(1);
            Assert.True(buy.deliveryIcon.enabled);
            // While a delivery is under way, the buy row refuses a second order.
            Assert.False(EngineHost.Click(buy.button));
            Until(() => carrier == null);
            // The delivery is finished once the carrier has been destroyed, and it brings the Wood
            // count from 0 to 4.
            Assert.Equal(4, shop.inventory["Wood"].count);
        }

        [Fact]
        public void ThePanelSellsPlanksShowsProgressAndSellsTheShop()
        {
            var scene = ExampleScene.Load();
            var shop = Shop(2);
            shop.inventory["Plank"].count = 3;
            var actor = Town.Hire();
            Until(() => actor.insideBuilding == shop);
            Town.Frames(10);
            EngineHost.Tap(new Vector3(7, 7, 0));
            Town.Frames(1);
            var bar = Town.Cells<UIActorIcon>(scene.craftingPanel.actorList.content).Single().TP;
            Assert.True(bar.enabled);
            // The bar grows from 0 to 44 as the 3-tick recipe runs. With 2 ticks left it is about
            // 44 − 29.33 = 14.67 wide.
            Assert.Equal(44 - 44 * shop.processes[0].remainingTicks / 3f, bar.rectTransform.sizeDelta.x, 3);
            int cash = Finance.Cash;
            EngineHost.Click(Row(scene.craftingPanel.outputItemList).button);
            // Selling the 3 Planks brings in 90, which is 30 each.
            Assert.Equal((cash + 90, 0), (Finance.Cash, shop.inventory["Plank"].count));
            EngineHost.Click(Row(scene.craftingPanel.inputItemList).button);
            EngineHost.Click(scene.craftingPanel.sellButton);
            Town.Frames(1);
            // A destroyed Unity object compares equal to null. So after one frame both the sold
            // shop and any carrier for it are gone.
            Assert.True(shop == null && CastController.Shared.GetComponentInChildren<Transporter>() == null);
        }

        [Fact]
        public void WorkersDecayArePaidTakeJobsRestAndGrow()
        {
            var scene = ExampleScene.Load();
            var shop = Shop(2);
            var actor = Town.Hire();
            Town.Frames(8);
            // After 8 frames, stamina and happiness have each decayed by 1, cash is down by 1, and
            // the worker is assigned to the shop.
            Assert.Equal((99, 99, 999, shop), (actor.stamina.current, actor.happyness.current, Finance.Cash, actor.jobBuilding));
            actor.stamina.current = 10;
            Town.Frames(10);
            // With stamina forced down to 10, the worker's job switches to the inn.
            Assert.Same(scene.inn, actor.jobBuilding);
            Until(() => actor.insideBuilding == scene.inn);
            Until(() => actor.jobBuilding != scene.inn);
            // After resting, the worker leaves the inn with stamina within 1 of its Max.
            Assert.True(actor.stamina.current >= actor.stamina.Max - 1);
            actor.experience.exp = 539;
            // 539 experience is still level 4. After RecalculateExp(1) the worker reaches level 5,
            // both Max values become 110 and the wage becomes 2.
            Assert.Equal(4, actor.experience.Level);
            actor.RecalculateExp(1);
            Assert.Equal((5, 110, 110, 2), (actor.experience.Level, actor.stamina.Max, actor.happyness.Max, actor.Wage));
        }

        [Fact]
        public void HiringSpawnsTheNamedCandidateAndVacanciesCostCash()
        {
            var scene = ExampleScene.Load();
            scene.hireList.ShowView(false);
            // Posting vacancies costs 50 and fills the hire list with 10 candidates.
            EngineHost.Click(scene.newVacanciesButton);
            var hired = PersonnelFiles.shared.EnumerableData().OrderBy(p => p.level).Last();
            var cells = Town.Cells<UIPersonnelCell>(scene.hireList.content);
            var cell = cells.First(c => c.nameText.text == $"{hired.givenName} (level {hired.level})");
            Assert.Equal((950, 10), (Finance.Cash, cells.Length));
            Assert.Contains(hired.givenName, scene.personnelFiles.firstNames.text.Split());
            Assert.Same(ExampleScene.staff.cards[0].icon, cell.icon.sprite);
            EngineHost.Click(cell.button);
            var actor = CastController.Shared.GetComponentInChildren<Actor>();
            // Max stamina is 100 + 2 × level, so a level 5 hire gets 110.
            Assert.Equal((hired.givenName, hired.level, 100 + 2 * hired.level, 1),
                (actor.givenName, actor.experience.Level, actor.stamina.Max, CastController.NumberOfActors));
            Assert.Equal(new Vector3(2.5f, 0, 2.5f), actor.transform.position);
            Finance.Cash = 49;
            // With 49 in cash, less than the 50 the vacancies cost, nothing is charged. The list
            // keeps the 9 candidates left after the hire.
            EngineHost.Click(scene.newVacanciesButton);
            Assert.Equal((49, 9), (Finance.Cash, PersonnelFiles.shared.EnumerableData().Count()));
            EngineHost.Tap(new Vector3(10, 3, 0));
            // Tapping away from the list closes it.
            Assert.False(scene.hireList.view.activeSelf);
        }

        [Fact]
        public void FiringFromThePersonnelListFreesTheJobAndTheCount()
        {
            var scene = ExampleScene.Load();
            var shop = Shop(0);
            var actor = Town.Hire();
            actor.experience.Level = 10;
            Until(() => actor.insideBuilding == shop);
            scene.personnelList.ShowView(false);
            Town.Frames(1);
            var cell = Town.Cells<UIActorCell>(scene.personnelList.content).Single();
            // At level 10 the cell shows a wage of 3 next to the worker's name.
            Assert.Equal(("Jim (lv10,$3)", "Workshop"), (cell.nameText.text, cell.locationText.text));
            EngineHost.Click(cell.button);
            // Firing clears the worker slot and the actor count at once. The actor object itself
            // is only destroyed after the next frame.
            Assert.Equal((null, 0), (shop.workers[0], CastController.NumberOfActors));
            Town.Frames(1);
            Assert.True(actor == null);
        }

        [Fact]
        public void StacksMoveOnlyBetweenLikeTitlesWithinCounts()
        {
            ExampleScene.Load();
            var wood = new Commodity("Wood", "Imports", 2);
            var plank = new Commodity("Plank", "Goods", 1);
            Assert.Throws<CommodityOperatorException>(() => wood + plank);
            Assert.Throws<CommodityOperatorException>(() => wood.Pull(plank, 1));
            // Pull throws when asked for more than the source stack holds, just as Pop(3) does on
            // a stack of 2.
            Assert.Throws<CommodityOperatorException>(() => wood.Pull(wood - 1, 2));
            Assert.Throws<CommodityOperatorException>(() => wood.Pop(3));
            Assert.False(wood.Sell(3));
            var stock = new Inventory { wood };
            // Adding Wood to an inventory that already holds Wood merges into that stack, so Count
            // stays at 1.
            stock.Add(wood + 1);
            var other = new Inventory { plank, wood - 5 };
            Assert.False(other.Pull(stock, "Plank", 1));
            Assert.False(other.Pull(stock, "Wood", 6));
            // Pull returns false for a title the source lacks or a count above what it holds.
            // Pulling 5 succeeds, and moving stacks never changes cash.
            Assert.True(other.Pull(stock, "Wood", 5));
            Assert.Equal((1000, 1, 5, 0), (Finance.Cash, stock.Count, other["Wood"].count, wood.count));
        }

        [Fact]
        public void RecipesTakeAllInputsOrNoneAndStatsStayInBounds()
        {
            ExampleScene.Load();
            var plank = new RecipeItem { deck = "Goods", title = "Plank", count = 1 };
            var recipe = new Recipe { inputItems = new[] { new RecipeItem { title = "Wood", count = 2 }, plank }, outputItems = new[] { plank }, requiredTicks = 3 };
            var stock = new Inventory { new Commodity("Wood", "Imports", 5), new Commodity("Plank", "Goods", 0) };
            var process = new RecipeProcess();
            // With no Plank in stock, the first start takes no inputs at all. The second start,
            // after a Plank is added, takes 2 Wood and 1 Plank.
            recipe.StartRecipe(stock, process);
            stock["Plank"].count = 1;
            recipe.StartRecipe(stock, process);
            Assert.False(process.Process(2));
            // The recipe needs 3 ticks, so 2 ticks are not enough and 4 finish it.
            Assert.True(process.Process(2));
            recipe.EndRecipe(stock, process);
            // Wood ends at 5 − 2 = 3. The Plank spent as an input comes back as the output.
            Assert.Equal((3, 1, false), (stock["Wood"].count, stock["Plank"].count, process.active));
            var stat = new Stats { level = 2, current = 0 };
            stat.Decay();
            stat.PercentChange(50);
            Assert.Equal(52, stat.current);
            stat.Adjust(60);
            // 104 matches 100 + 2 × level for level 2, so adding 60 to 52 is capped there.
            Assert.Equal(104, stat.current);
        }
    }
}
