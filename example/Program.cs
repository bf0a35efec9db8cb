/*
 * Plays one scripted round against ExampleScene and prints the state after each step. It places a
 * workshop from the build list, hires the first candidate, and runs frames until the workshop
 * holds two planks. It then opens the crafting panel by tapping the workshop and sells the planks.
 * Last, it saves, plays on for a while, and loads the save again. Every action goes through UI
 * buttons and taps, so it relies on the cells the list controllers create under their content
 * transforms.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZalneLia.Buildings;
using ZalneLia.Buildings.UI;
using ZalneLia.Character;
using ZalneLia.Character.UI;
using ZalneLia.Crafting;
using ZalneLia.Crafting.UI;

namespace ZalneLia.Example
{
    /// <summary>
    /// One round as a player plays it: the engine's part is done by EngineHost (frames, taps,
    /// clicks); everything else is the game's own code.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Saves from this run are written under the system temp folder.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ZalneLiaExample");
            var scene = ExampleScene.Load();
            Print(scene, "At start");

            scene.buildList.ShowView(true);
            var item = Cells<UIBuildingListItem>(scene.buildList.content).First(cell => cell.locTitleText.LocalizationKey == "Workshop");
            Console.WriteLine($"Build list: {string.Join(", ", Cells<UIBuildingListItem>(scene.buildList.content).Select(cell => cell.titleText.text + " " + cell.priceText.text))}");
            EngineHost.Click(item.GetComponent<Button>());
            // By the scene's overhead camera, this tap points at world (8, 0, 8).
            EngineHost.Tap(new Vector3(8, 8, 0));
            var workshop = Workshop();
            Console.WriteLine($"Workshop {workshop.placement} at cell {workshop.node.position}");

            scene.hireList.ShowView(true);
            EngineHost.Click(scene.newVacanciesButton);
            var candidate = Cells<UIPersonnelCell>(scene.hireList.content).First();
            Console.WriteLine($"Hiring {candidate.nameText.text}");
            EngineHost.Click(candidate.button);

            // Capped at 1000 frames, so the run ends even if two planks never appear.
            for (int frame = 0; frame < 1000 && workshop.inventory["Plank"].count < 2; frame++)
            {
                EngineHost.RunFrame();
            }
            Print(scene, "After crafting");

            // Screen x and y are taken from the workshop's world x and z, matching the overhead
            // camera.
            EngineHost.Tap(new Vector3(workshop.transform.position.x, workshop.transform.position.z, 0));
            var planks = Cells<RecipeItemIcon>(scene.craftingPanel.outputItemList.content).First();
            Console.WriteLine($"Selling {planks.counterText.text} {planks.titleText.text}");
            EngineHost.Click(planks.button);
            EngineHost.RunFrame();
            Print(scene, "After selling");

            scene.saveLoad.Save();
            Print(scene, "Saved");
            // The 50 frames between saving and loading let the state change, so the "Loaded" print
            // can be compared with "Saved".
            for (int frame = 0; frame < 50; frame++)
            {
                EngineHost.RunFrame();
            }
            Print(scene, "Played on");
            scene.saveLoad.Load();
            EngineHost.RunFrame();
            Print(scene, "Loaded");
        }

        static CraftingBuilding Workshop()
        {
            // Takes the first crafting building under the building root, whatever its placement.
            return BuildingController.Shared.GetComponentsInChildren<CraftingBuilding>().First();
        }

        static T[] Cells<T>(Transform content) where T : Component
        {
            return content.GetComponentsInChildren<T>();
        }

        static void Print(ExampleScene scene, string moment)
        {
            Console.WriteLine($"== {moment}: cash {Finance.Cash} (HUD {scene.hud.cashText.text}), actors {scene.hud.actorsText.text}");
            foreach (var building in BuildingController.Shared.GetComponentsInChildren<CraftingBuilding>())
            {
                Console.WriteLine($"   {building.cardName} stock: {string.Join(", ", building.inventory.Select(c => c.count + " " + c.title))}");
            }
            foreach (var actor in CastController.Shared.GetComponentsInChildren<Actor>())
            {
                string place = actor.insideBuilding != null ? "in " + actor.insideBuilding.cardName : "walking";
                Console.WriteLine($"   {actor.givenName} (level {actor.experience.Level}, wage {actor.Wage}) works at {(actor.jobBuilding != null ? actor.jobBuilding.cardName : "nothing")}, {place}");
            }
        }
    }
}
