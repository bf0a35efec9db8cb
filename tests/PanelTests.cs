/*
 * Checks the town's UI panels: the build list, labels, the HUD, recipe lists, and the language
 * table that maps keys to strings. Each test loads a fresh scene and drives the views through
 * ShowView, HideView, taps, or a save and load. It then reads the texts and active states of the
 * resulting cells.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalneLia.Buildings;
using ZalneLia.Buildings.UI;
using ZalneLia.Character.UI;
using ZalneLia.Crafting;
using ZalneLia.Crafting.UI;
using ZalneLia.Example;
using ZalneLia.Localization;

namespace ZalneLia.Tests
{
    public class PanelTests
    {
        [Fact]
        public void TheBuildListShowsBuildableCardsAfreshOnEachShow()
        {
            var scene = ExampleScene.Load();
            // The list builds its cells when shown and clears them when hidden; the cleared
            // content is seen one frame later.
            scene.buildList.ShowView(false);
            var cells = Town.BuildList(scene);
            Assert.Equal(new[] { "Workshop", "Inn", "Park" }, cells.Select(c => c.titleText.text));
            scene.buildList.HideView(false);
            Town.Frames(1);
            Assert.Equal(0, scene.buildList.content.childCount);
        }

        [Fact]
        public void LabelsShowTheirStringOrTheirKey()
        {
            var scene = ExampleScene.Load();
            Town.Hire();
            scene.personnelList.ShowView(false);
            Town.Frames(1);
            // A hired actor who is in no building reads "On the road".
            Assert.Equal("On the road", Town.Cells<UIActorCell>(scene.personnelList.content).Single().locationText.text);
            Assert.Equal("Restores stamina", Town.BuildList(scene)[1].descriptionText.text);
            var fountain = Town.Place<SceneryBuilding>(ExampleScene.fountainPrefab, 4, 14);
            scene.buildingPanel.ShowView(false, fountain);
            Assert.Equal("Fountain", scene.buildingPanel.titleText.text);
        }

        [Fact]
        public void TheHudFollowsCashActorsAndNoFunds()
        {
            var hud = ExampleScene.Load().hud;
            // The HUD starts at 1000 cash and follows later changes to cash and actor count
            // without waiting for a frame.
            Assert.Equal("¥ 1000", hud.cashText.text);
            Town.Hire();
            Assert.Equal("1", hud.actorsText.text);
            Finance.Cash = 0;
            Assert.Equal("¥ 0", hud.cashText.text);
            // The no-funds notice shows at 0 cash and hides again at 10.
            Assert.True(hud.noFundsNotice.activeSelf);
            Finance.Cash = 10;
            Assert.False(hud.noFundsNotice.activeSelf);
        }

        [Fact]
        public void TheHudShowsTheCashOfASaveLoadedInPlay()
        {
            var scene = ExampleScene.Load("panels.dat");
            // Cash is saved at 1000, zeroed, then loaded back; after a frame the HUD shows the
            // restored value and no notice.
            scene.saveLoad.Save();
            Finance.Cash = 0;
            scene.saveLoad.Load();
            Town.Frames(1);
            Assert.Equal("¥ 1000", scene.hud.cashText.text);
            Assert.False(scene.hud.noFundsNotice.activeSelf);
        }

        [Fact]
        public void RecipeListsLeaveOutTitlesMissingFromTheInventory()
        {
            var scene = ExampleScene.Load();
            var workshop = Town.Place<CraftingBuilding>(ExampleScene.workshopPrefab, 6, 6);
            // With Wood gone from the inventory, tapping the workshop at (7,7) opens its crafting
            // panel. The input list is empty while Plank still shows as output.
            workshop.inventory.commodities.RemoveAll(c => c.title == "Wood");
            EngineHost.Tap(new Vector3(7, 7, 0));
            Assert.Empty(Town.Cells<RecipeItemIcon>(scene.craftingPanel.inputItemList.content));
            Assert.Equal("Plank", Town.Cells<RecipeItemIcon>(scene.craftingPanel.outputItemList.content).Single().titleText.text);
        }

        [Fact]
        public void TheTableSplitsAtTheFirstEqualsAndSkipsLinesWithoutAKey()
        {
            ExampleScene.Load();
            var go = new GameObject("L");
            // The object stays inactive while the component is added, so the table is assigned
            // before activation lets the component read it.
            go.SetActive(false);
            go.AddComponent<LanguageTable>().table = new TextAsset(" Sum = 1=1 \r\n=orphan\nno key");
            go.SetActive(true);
            // Lines are trimmed and split at the first '=', so " Sum = 1=1 " maps Sum to "1=1".
            // "=orphan" has an empty key and "no key" has no '='. A key the table does not map,
            // even an empty one, comes back unchanged.
            Assert.Equal("1=1", LanguageTable.Localize("Sum"));
            Assert.Equal("no key", LanguageTable.Localize("no key"));
            Assert.Equal("", LanguageTable.Localize(""));
        }
    }
}
