/*
 * Round-trips the example town through a save file and checks what comes back: cash, actors,
 * personnel, buildings with inventories and deliveries, and the links between them. Each test uses
 * its own file name and deletes the file through FreshPath, so runs share no data. Further tests
 * cover autoload on scene load, refusal of unexpected file contents, and an entity that is
 * inactive at load. The serializer's handling of engine values and card lookup in the commodity
 * bank are checked last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalneLia.Buildings;
using ZalneLia.Buildings.UI;
using ZalneLia.Character;
using ZalneLia.Crafting;
using ZalneLia.Example;
using ZalneLia.SerialEssence;

namespace ZalneLia.Tests
{
    public class SaveLoadTests
    {
        /// <summary>
        /// The path of a save file under the game's data folder, deleted if it was there.
        /// </summary>
        static string FreshPath(string name)
        {
            var path = Path.Combine(Application.persistentDataPath, name);
            // File.Delete does nothing when the file is missing, so this also works before the
            // first save.
            File.Delete(path);
            return path;
        }

        [Fact]
        public void LoadRestoresTheSavedTown()
        {
            var scene = ExampleScene.Load("saveload-trip.dat");
            var shop = Town.Place<CraftingBuilding>(ExampleScene.workshopPrefab, 7, 7);
            var actor = Town.Hire();
            // By the time of the save the actor works at the workshop, as the asserts after
            // loading show.
            scene.hireList.NewVacancies(ExampleScene.VacancyCost);
            Town.Frames(10);
            shop.inventory["Plank"].count = 3;
            scene.buildList.ShowView(true);
            // Buys a Workshop for 100 and leaves it open, so the cash read next already has the
            // price taken off.
            EngineHost.Click(Town.Cells<UIBuildingListItem>(scene.buildList.content)[0].GetComponent<Button>());
            var wood = shop.inventory["Wood"];
            int cash = Finance.Cash, stamina = actor.stamina.current;
            var names = scene.personnelFiles.EnumerableData().Select(p => p.givenName).ToList();
            Assert.True(shop.DeliveryStatusOfCommodity(wood));
            Assert.Null(actor.insideBuilding);

            scene.saveLoad.Save();
            // Cash, actor count and personnel are changed after the save, and the load must undo
            // all of them.
            Finance.Cash = 1;
            CastController.NumberOfActors = 9;
            scene.personnelFiles.NewPersonnel(1);
            scene.saveLoad.Load();
            FreshPath("saveload-trip.dat");

            // The open Workshop is not restored and its 100 is paid back, so cash ends 100 above
            // the value read before saving.
            Assert.Equal(cash + 100, Finance.Cash);
            Assert.Equal(1, CastController.NumberOfActors);
            Assert.Equal(names, scene.personnelFiles.EnumerableData().Select(p => p.givenName));
            // The loaded actor is found in the serializer's entity cache under the old actor's
            // identifier and carries its stamina, name and position.
            var worker = (Actor)Serializer.entityCache[actor.Identifier()];
            Assert.Equal(stamina, worker.stamina.current);
            Assert.Equal(actor.givenName, worker.givenName);
            Assert.Equal(actor.transform.position, worker.transform.position);
            EngineHost.RunFrame();
            // One frame later the only crafting building is the one at (7,7). It keeps its 3
            // planks and its Wood delivery status, and its transporter, worker and parent links
            // are rebuilt.
            var loaded = BuildingController.Shared.GetComponentsInChildren<CraftingBuilding>().Single();
            var carrier = CastController.Shared.GetComponentsInChildren<Transporter>().Single();
            Assert.Equal(new Vector2Int(7, 7), loaded.node.position);
            Assert.Equal(3, loaded.inventory["Plank"].count);
            Assert.True(loaded.DeliveryStatusOfCommodity(wood));
            Assert.Same(loaded, carrier.targetBuilding);
            Assert.Same(loaded, worker.jobBuilding);
            Assert.Same(worker, loaded.workers[0]);
            Assert.Same(CastController.SharedTransform(), worker.transform.parent);
            // Runs at most 100 frames until the worker is inside and the transporter is gone; by
            // then the Wood delivery status has turned false.
            for (int i = 0; i < 100 && (worker.insideBuilding == null || carrier != null); i++)
            {
                EngineHost.RunFrame();
            }
            Assert.Same(loaded, worker.insideBuilding);
            Assert.False(loaded.DeliveryStatusOfCommodity(wood));
        }

        [Fact]
        public void HasSaveAndAutoloadFollowTheSaveFile()
        {
            var scene = ExampleScene.Load("saveload-auto.dat");
            // From the second scene on, the scene's own copy gives way to the first one.
            var saveLoad = SaveLoadBehavior.shared;
            saveLoad.saveName = "saveload-auto.dat";
            FreshPath(saveLoad.saveName);
            Assert.False(saveLoad.HasSave());
            saveLoad.Save();
            Assert.True(saveLoad.HasSave());
            Finance.Cash = 7;
            saveLoad.shouldAutoload = true;
            // With a save present and shouldAutoload set, a scene load restores the saved 1000
            // cash.
            EngineHost.LoadScene();
            Assert.Equal(1000, Finance.Cash);
            Finance.Cash = 7;
            // A second scene load leaves the cash at 7, though the file is deleted only
            // afterwards.
            EngineHost.LoadScene();
            FreshPath(saveLoad.saveName);
            Assert.Equal(7, Finance.Cash);
        }

        [Fact]
        public void AnUnexpectedSaveFileIsRefusedAndTheTownStays()
        {
            var scene = ExampleScene.Load("saveload-bad.dat");
            // A list of a foreign type, a list that is no save, a save whose dictionary holds a foreign comparer.
            foreach (object content in new object[] { new List<int>(), new List<string>(),
                new[] { new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) } })
            {
                using (var stream = File.Create(FreshPath("saveload-bad.dat")))
                {
                    // Each case writes a fresh file with the content in the same binary format,
                    // and Load must throw SerializationException.
                    new BinaryFormatter().Serialize(stream, content);
                }
                Assert.Throws<SerializationException>(() => scene.saveLoad.Load());
                FreshPath("saveload-bad.dat");
                EngineHost.RunFrame();
                // After a frame the scene's inn still exists, so the refused load left the town in
                // place.
                Assert.True(scene.inn != null);
            }
        }

        [Fact]
        public void AKeptEntityInactiveAtLoadIsSkippedAndTheRestLoads()
        {
            var scene = ExampleScene.Load("saveload-inactive.dat");
            Town.Hire();
            int cash = Finance.Cash;
            scene.saveLoad.Save();
            Finance.Cash = 3;
            // The cast is kept on load; inactive, it and the hired actor's parent are missing from the load.
            CastController.Shared.gameObject.SetActive(false);
            scene.saveLoad.Load();
            FreshPath("saveload-inactive.dat");
            // The load still restores the saved cash.
            Assert.Equal(cash, Finance.Cash);
        }

        [Fact]
        public void SurrogatesCarryEngineValues()
        {
            var scene = ExampleScene.Load();
            var color = new Color32(1, 2, 3, 4);
            // Color32 survives a round trip by value and a BoxCollider comes back as a
            // BoxCollider, while the finance component gives null when serialized.
            Assert.Equal(color, Serializer.DeserializeObject(Serializer.SerializeObject(color)));
            var box = scene.inn.GetComponent<BoxCollider>();
            Assert.IsType<BoxCollider>(Serializer.DeserializeObject(Serializer.SerializeObject(box)));
            Assert.Null(Serializer.SerializeObject(scene.finance));
        }

        [Fact]
        public void CardsAreFoundByDeckAndTitle()
        {
            var scene = ExampleScene.Load();
            var bank = CommodityBank.Shared;
            // Lookup takes a deck and a title. Wood is worth 5 in Imports, and asking for it under
            // Goods or Tools throws UnknownCardException.
            Assert.Equal(5, bank["Imports", "Wood"].value);
            Assert.Throws<UnknownCardException>(() => bank["Goods", "Wood"]);
            Assert.Throws<UnknownCardException>(() => bank["Tools", "Wood"]);
            // The Goods deck holds only Plank, and the inn's card is the second card of the
            // buildings deck.
            Assert.Equal(new[] { "Plank" }, bank.CardsInDeck("Goods").Select(c => c.title));
            Assert.Same(ExampleScene.buildings.cards[1], scene.inn.EntityCard);
        }
    }
}
