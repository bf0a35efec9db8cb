/*
 * Builds the example game's assets and scene objects in code and wires them to each other. Load
 * runs the steps in a fixed order. MakeAssets first creates the decks, prefabs, UI cell prefabs,
 * the purchasable-item store and the banks, once per process. Build then creates each scene object
 * inactive, fills in its fields, and activates the objects in one list. The static asset fields
 * are shared by every scene this class loads. The instance fields point at the objects of the
 * scene built most recently.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using ZalneLia.AStar;
using ZalneLia.Buildings;
using ZalneLia.Buildings.UI;
using ZalneLia.Character;
using ZalneLia.Character.UI;
using ZalneLia.Crafting;
using ZalneLia.Crafting.UI;
using ZalneLia.Game;
using ZalneLia.IAP;
using ZalneLia.IAP.UI;
using ZalneLia.Localization;
using ZalneLia.Objectives;
using ZalneLia.SerialEssence;
using ZalneLia.Timing;
using ZalneLia.UI;

namespace ZalneLia.Example
{
    /// <summary>
    /// What the game's scene holds, made in code because no scene file is written: the assets
    /// (decks, prefabs, texts), the banks (kept across scenes), and the scene's objects joined as the
    /// game joins them. The camera looks straight down, so screen point (x, y) is world (x, 0, y).
    /// </summary>
    public class ExampleScene
    {
        /// <summary>
        /// Amount passed to NewVacancies each time the new-vacancies button is clicked.
        /// </summary>
        public const int VacancyCost = 50;

        // Assets, made once.
        static bool _assetsMade;
        /// <summary>
        /// Each deck's asset name ("Imports", "Goods") is the key the banks look it up by, so it
        /// must match the deck strings in the workshop recipe.
        /// </summary>
        public static CommodityDeck imports, goods;
        /// <summary>
        /// Each card's prefab carries a CharacterEntity whose cardName and cardDeck point back at
        /// that card.
        /// </summary>
        public static CharacterDeck staff, carriers;
        public static BuildingDeck buildings;
        /// <summary>
        /// Prefabs built in memory by Character and Building; the building cards hand them out, and
        /// Build instantiates the inn from innPrefab.
        /// </summary>
        public static GameObject actorPrefab, transportPrefab, workshopPrefab, innPrefab, parkPrefab, fountainPrefab;
        /// <summary>
        /// Cell prefabs from MakeCells, given to the list controllers as their cellPrefab.
        /// </summary>
        public static GameObject buildItemPrefab, actorIconPrefab, personnelCellPrefab, actorCellPrefab, recipeItemPrefab, productCellPrefab;
        public static PurchasableItemsStore shop;

        // Scene objects.
        public Finance finance;
        /// <summary>
        /// Filled in by Build; Program reads these fields to click, tap and print.
        /// </summary>
        public CastController cast;
        public PersonnelFiles personnelFiles;
        public AStarFinder finder;
        public GameTick gameTick;
        public Economy economy;
        public SaveLoadBehavior saveLoad;
        public IAPController iap;
        public HUDController hud;
        public UIBuildingListController buildList;
        public UIBuildingController buildingPanel;
        public UICraftingBuildingController craftingPanel;
        public UIPersonnelHireController hireList;
        /// <summary>
        /// A child of the hire list's view, so it shows and hides with that view.
        /// </summary>
        public Button newVacanciesButton;
        public UIPersonnelManagementController personnelList;
        public ProductListController productList;
        /// <summary>
        /// The inn placed by Build: its node sits at cell (14, 14) under the building root.
        /// </summary>
        public RestBuilding inn;

        /// <summary>
        /// Clears the last scene and loads this one, as the engine does on a scene load.
        /// </summary>
        public static ExampleScene Load(string saveName = "example.dat")
        {
            EngineHost.NewScene();
            // Runs before Build, because Build hands the decks and prefabs it creates to the scene
            // objects.
            MakeAssets();
            var scene = new ExampleScene();
            scene.Build(saveName);
            EngineHost.LoadScene();
            // One frame runs before the scene is returned, after every object has been activated.
            EngineHost.RunFrame();
            return scene;
        }

        static void MakeAssets()
        {
            // Later loads reuse the same decks and prefabs, and the banks already kept across
            // loads, so none of them are made twice.
            if (_assetsMade)
            {
                return;
            }
            _assetsMade = true;

            // Each commodity deck holds one card, which the recipe names by deck and title
            // ("Imports"/"Wood", "Goods"/"Plank").
            imports = Deck<CommodityDeck, CommodityCard>("Imports", new CommodityCard { title = "Wood", value = 5, icon = new Sprite() });
            goods = Deck<CommodityDeck, CommodityCard>("Goods", new CommodityCard { title = "Plank", value = 30, icon = new Sprite() });

            actorPrefab = Character<Actor>("Worker", "Staff");
            var actor = actorPrefab.GetComponent<Actor>();
            // Set on the prefab, so every worker instantiated from it starts with these trackers.
            actor.experience = new ExpTracking();
            actor.stamina = new Stats { stat = StatTypes.Stamina };
            actor.happyness = new Stats { stat = StatTypes.Happyness };
            transportPrefab = Character<Transporter>("Carrier", "Carriers");
            staff = Deck<CharacterDeck, CharacterCard>("Staff", new CharacterCard { title = "Worker", prefab = actorPrefab, icon = new Sprite() });
            carriers = Deck<CharacterDeck, CharacterCard>("Carriers", new CharacterCard { title = "Carrier", prefab = transportPrefab, icon = new Sprite(), shouldCount = false });

            // One worker slot. The recipe takes 2 Wood and gives 1 Plank, with requiredTicks of 3.
            workshopPrefab = Building<CraftingBuilding>("Workshop", 1);
            var workshop = workshopPrefab.GetComponent<CraftingBuilding>();
            workshop.recipe = new Recipe
            {
                inputItems = new[] { new RecipeItem { deck = "Imports", title = "Wood", count = 2 } },
                outputItems = new[] { new RecipeItem { deck = "Goods", title = "Plank", count = 1 } },
                requiredTicks = 3
            };
            workshop.processes = new[] { new RecipeProcess() };
            // Both rest buildings have two worker slots. Only the park changes regenStat, to
            // Happyness, and BuildingController.BuildingWithStat picks a rest building by that
            // field.
            innPrefab = Building<RestBuilding>("Inn", 2);
            parkPrefab = Building<RestBuilding>("Park", 2);
            parkPrefab.GetComponent<RestBuilding>().regenStat = StatTypes.Happyness;
            // Zero worker slots, so BuildingController's vacancy check (Any over an empty array)
            // is always false for the fountain.
            fountainPrefab = Building<SceneryBuilding>("Fountain", 0);
            // Card titles match the cardName set on each prefab by Building; the description
            // strings are keys into the LanguageTable set up in Build.
            buildings = Deck<BuildingDeck, BuildingCard>("Buildings",
                new BuildingCard { title = "Workshop", description = "WorkshopText", cost = 100, prefab = workshopPrefab, icon = new Sprite() },
                new BuildingCard { title = "Inn", description = "InnText", cost = 80, prefab = innPrefab, icon = new Sprite() },
                new BuildingCard { title = "Park", description = "ParkText", cost = 60, prefab = parkPrefab, icon = new Sprite(), requiredActors = 5 },
                new BuildingCard { title = "Fountain", description = "FountainText", cost = 20, prefab = fountainPrefab, icon = new Sprite(), playerBuildable = false });

            MakeCells();

            shop = ScriptableObject.CreateInstance<PurchasableItemsStore>();
            shop.PurchasableItems = new[]
            {
                new PurchasableItem { Identifier = "coins_small", ProductType = ProductType.Consumable, Icon = new Sprite(), Rewards = new[] { new Reward { cash = 500 } } },
                new PurchasableItem { Identifier = "town_charter", ProductType = ProductType.NonConsumable, Icon = new Sprite(), Rewards = new[] { new Reward { cash = 1000 }, new Reward { cash = 200 } } }
            };

            // The banks outlive scene loads, like the save code's list of banks.
            var banks = new GameObject("Banks");
            // The object is inactive while the decks are assigned, so each bank's Awake, which
            // sets its Shared, runs only after its decks are in place.
            banks.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(banks);
            // The BuildingCard array itself is passed as params (array covariance), so this deck
            // shares the same array and cards as buildings rather than a copy.
            var entityDeck = Deck<EntityDeck, EntityCard>("Buildings", buildings.cards);
            banks.AddComponent<EntityBank>().decks = new[] { entityDeck };
            banks.AddComponent<CharacterBank>().decks = new[] { staff, carriers };
            banks.AddComponent<CommodityBank>().decks = new[] { imports, goods };
            banks.SetActive(true);
        }

        /// <summary>
        /// The asset name is the key CardBank uses to find a deck; the cards array is stored as
        /// given, not copied.
        /// </summary>
        static TDeck Deck<TDeck, TCard>(string name, params TCard[] cards) where TDeck : Deck<TCard> where TCard : Card
        {
            var deck = ScriptableObject.CreateInstance<TDeck>();
            deck.name = name;
            deck.cards = cards;
            return deck;
        }

        static GameObject Character<T>(string card, string deck) where T : CharacterEntity
        {
            var prefab = EngineHost.Prefab(card);
            // cardName and cardDeck must name a card that exists in that deck, or bank lookups
            // throw UnknownCardException.
            var character = prefab.AddComponent<T>();
            character.cardName = card;
            character.cardDeck = deck;
            // The Animator goes on a "Body" child that has a Renderer, not on the prefab root.
            var body = Child<Renderer>(prefab, "Body");
            body.gameObject.AddComponent<Animator>();
            return prefab;
        }

        static GameObject Building<T>(string card, int workers) where T : BuildingEntity
        {
            var prefab = EngineHost.Prefab(card);
            var building = prefab.AddComponent<T>();
            building.cardName = card;
            building.cardDeck = "Buildings";
            // One null slot per worker: a building with at least one slot counts as having a
            // vacancy until every slot is filled.
            building.workers = new Actor[workers];
            // Every building is 2x2 cells; the box collider below has the same 2 by 2 footprint on
            // x/z, with cellSize 1.
            building.node = new BuildingNode(0, 0, 2, 2);
            var box = prefab.GetComponent<BoxCollider>() ?? prefab.AddComponent<BoxCollider>();
            box.size = new Vector3(2, 1, 2);
            return prefab;
        }

        /// <summary>
        /// Every cell prefab gets its controller component, plus named children for each text,
        /// image and overlay that the controller's fields point at.
        /// </summary>
        static void MakeCells()
        {
            buildItemPrefab = EngineHost.Prefab("BuildItem");
            var item = buildItemPrefab.AddComponent<UIBuildingListItem>();
            buildItemPrefab.AddComponent<Button>();
            item.locTitleText = Localized(buildItemPrefab, "Title");
            // The localized title and its Text are the same child object: LocalizationText is
            // added alongside Text by Localized.
            item.titleText = item.locTitleText.GetComponent<Text>();
            item.locDescriptionText = Localized(buildItemPrefab, "Description");
            item.descriptionText = item.locDescriptionText.GetComponent<Text>();
            item.previewImage = Child<Image>(buildItemPrefab, "Preview");
            item.priceText = Child<Text>(buildItemPrefab, "Price");
            item.greyout = Overlay(buildItemPrefab, "Greyout");

            actorIconPrefab = EngineHost.Prefab("ActorIcon");
            var icon = actorIconPrefab.AddComponent<UIActorIcon>();
            icon.icon = Child<Image>(actorIconPrefab, "Icon");
            icon.HP = Child<Image>(actorIconPrefab, "HP");
            icon.MP = Child<Image>(actorIconPrefab, "MP");
            icon.TP = Child<Image>(actorIconPrefab, "TP");
            // The TP bar is turned off on the prefab, so every actor icon shows only HP and MP.
            icon.TP.enabled = false;

            personnelCellPrefab = EngineHost.Prefab("PersonnelCell");
            var personnel = personnelCellPrefab.AddComponent<UIPersonnelCell>();
            personnel.button = personnelCellPrefab.AddComponent<Button>();
            personnel.icon = Child<Image>(personnelCellPrefab, "Icon");
            personnel.nameText = Child<Text>(personnelCellPrefab, "Name");
            personnel.hiredOverlay = Overlay(personnelCellPrefab, "Hired");

            actorCellPrefab = EngineHost.Prefab("ActorCell");
            var actorCell = actorCellPrefab.AddComponent<UIActorCell>();
            actorCell.button = actorCellPrefab.AddComponent<Button>();
            actorCell.icon = Child<Image>(actorCellPrefab, "Icon");
            actorCell.nameText = Child<Text>(actorCellPrefab, "Name");
            actorCell.LocLocationText = Localized(actorCellPrefab, "Location");
            actorCell.locationText = actorCell.LocLocationText.GetComponent<Text>();
            actorCell.fireOverlay = Overlay(actorCellPrefab, "Fired");

            recipeItemPrefab = EngineHost.Prefab("RecipeItem");
            var recipeItem = recipeItemPrefab.AddComponent<RecipeItemIcon>();
            recipeItem.button = recipeItemPrefab.AddComponent<Button>();
            recipeItem.titleText = Child<Text>(recipeItemPrefab, "Title");
            recipeItem.counterText = Child<Text>(recipeItemPrefab, "Counter");
            recipeItem.commodityIcon = Child<Image>(recipeItemPrefab, "Icon");
            recipeItem.deliveryIcon = Child<Image>(recipeItemPrefab, "Delivery");

            productCellPrefab = EngineHost.Prefab("ProductCell");
            var product = productCellPrefab.AddComponent<ProductItemCell>();
            product.PurchaseButton = productCellPrefab.AddComponent<Button>();
            product.TitleText = Child<Text>(productCellPrefab, "Title");
            product.PriceText = Child<Text>(productCellPrefab, "Price");
            product.ProductImage = Child<Image>(productCellPrefab, "Image");
        }

        /// <summary>
        /// Creates a new child under parent and returns the component added to it; the child takes
        /// the parent's active state.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        static LocalizationText Localized(GameObject parent, string name)
        {
            return Child<Text>(parent, name).gameObject.AddComponent<LocalizationText>();
        }

        static GameObject Overlay(GameObject parent, string name)
        {
            // Overlays start hidden; the owning cell turns them on.
            var overlay = Child<Image>(parent, name).gameObject;
            overlay.SetActive(false);
            return overlay;
        }

        /// <summary>
        /// A scene object made inactive, so its fields are set before Awake, as a scene load does.
        /// </summary>
        static T Inactive<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A panel whose view is a child, so the panel hears taps while its view is hidden.
        /// </summary>
        static T Panel<T>(string name) where T : UIController
        {
            var panel = Inactive<T>(name);
            // The view starts as an empty object; List uses its transform as the content parent
            // for cells.
            panel.view = new GameObject(name + "View");
            panel.view.transform.SetParent(panel.transform);
            return panel;
        }

        static T List<T, TItem>(string name, GameObject cellPrefab, Transform parent = null) where T : UIListController<TItem>
        {
            var list = Panel<T>(name);
            // Cells are created under the view, so hiding the view hides every cell.
            list.content = list.view.transform;
            list.cellPrefab = cellPrefab;
            // Lists with no parent stay inactive until Build's activation loop reaches them. The
            // others are set active here but stay asleep until the inactive panel above them is
            // activated.
            if (parent != null)
            {
                // Part of a panel: it wakes with the panel.
                list.transform.SetParent(parent);
                list.gameObject.SetActive(true);
            }
            return list;
        }

        static T Singleton<T>(string name, string identifier) where T : Eidolon
        {
            var eidolon = Inactive<T>(name);
            // Each singleton gets a fixed identifier string, so every build of the scene gives it
            // the same one.
            eidolon.remainOnLoad = true;
            eidolon.identifier = identifier;
            return eidolon;
        }

        void Build(string saveName)
        {
            var camera = Inactive<Camera>("Camera");
            // With the camera overhead, a tap at screen (x, y) lands on world (x, 0, y).
            camera.transform.position = new Vector3(0, 20, 0);
            var ground = Inactive<BoxCollider>("Ground");
            // The ground spans x and z from 0 to 20, with its top at y = 0. This covers the 20 by
            // 20 grid exactly, since the grid has cellSize 1 and origin zero.
            ground.center = new Vector3(10, -0.5f, 10);
            ground.size = new Vector3(20, 1, 20);

            finder = Inactive<AStarFinder>("Grid");
            finder.grid = new AStarGrid { size = new Vector2Int(20, 20) };
            // The tick, touch input, theme, language table and economy share the grid's object, so
            // they all wake when it is activated.
            gameTick = finder.gameObject.AddComponent<GameTick>();
            finder.gameObject.AddComponent<TouchScreenController>();
            var theme = finder.gameObject.AddComponent<Theme>();
            var language = finder.gameObject.AddComponent<LanguageTable>();
            language.table = new TextAsset("Workshop=Workshop\nWorkshopText=Turns wood into planks\nInn=Inn\nInnText=Restores stamina\nPark=Park\nParkText=Restores happiness\nWalking=On the road\n");
            economy = finder.gameObject.AddComponent<Economy>();
            economy.transportPrefab = transportPrefab;
            // Cell (0, 10) lies on the grid's left edge, halfway up.
            economy.deliveryPosition = new Vector2Int(0, 10);
            // It keeps itself across scene loads; a later scene's copy gives way to it.
            var saveLoader = Inactive<SaveLoadBehavior>("SaveLoad");
            saveLoader.saveName = saveName;

            finance = Singleton<Finance>("Finance", "6c0c64a5-3c0a-4f61-9a3c-9d3f3f1b2a01");
            finance.startingCash = 1000;
            cast = Singleton<CastController>("Cast", "6c0c64a5-3c0a-4f61-9a3c-9d3f3f1b2a02");
            cast.spawnLocation = new Vector2Int(2, 2);
            personnelFiles = Singleton<PersonnelFiles>("Personnel", "6c0c64a5-3c0a-4f61-9a3c-9d3f3f1b2a03");
            personnelFiles.firstNames = new TextAsset("Ada Bela Cyril Dana Emil Flora Gus Hana Ivo Jana Kai Lena");
            personnelFiles.personnelDeck = staff;
            var buildingRoot = Singleton<Eidolon>("Buildings", "6c0c64a5-3c0a-4f61-9a3c-9d3f3f1b2a04");
            // Added while the object is inactive, so BuildingController.Shared is set only when
            // buildingRoot is activated.
            buildingRoot.gameObject.AddComponent<BuildingController>();

            // Instantiated under the inactive root, so the inn does not wake until buildingRoot
            // does.
            inn = UnityEngine.Object.Instantiate(innPrefab, buildingRoot.transform).GetComponent<RestBuilding>();
            inn.node.position = new Vector2Int(14, 14);
            // Position (14, 14) with size (2, 2) gives world (15, 0, 15), the centre of cells 14
            // to 15 on both axes.
            inn.transform.position = finder.grid.GlobalPosition(inn.node.position, inn.node.size);

            hud = Inactive<HUDController>("HUD");
            hud.cashText = Child<Text>(hud.gameObject, "Cash");
            hud.actorsText = Child<Text>(hud.gameObject, "Actors");
            hud.noFundsNotice = Overlay(hud.gameObject, "NoFunds");

            buildList = List<UIBuildingListController, BuildingCard>("BuildList", buildItemPrefab);
            buildList.buildingDeck = buildings;

            buildingPanel = Panel<UIBuildingController>("BuildingPanel");
            buildingPanel.titleText = Localized(buildingPanel.view, "Title").GetComponent<Text>();
            buildingPanel.sellButton = Child<Button>(buildingPanel.view, "Sell");
            buildingPanel.actorList = List<UIActorList, int>("Workers", actorIconPrefab, buildingPanel.view.transform);

            craftingPanel = Panel<UICraftingBuildingController>("CraftingPanel");
            craftingPanel.titleText = Localized(craftingPanel.view, "Title").GetComponent<Text>();
            craftingPanel.sellButton = Child<Button>(craftingPanel.view, "Sell");
            craftingPanel.inputItemList = List<RecipeItemList, Commodity>("Inputs", recipeItemPrefab, craftingPanel.view.transform);
            craftingPanel.outputItemList = List<RecipeItemList, Commodity>("Outputs", recipeItemPrefab, craftingPanel.view.transform);
            // Only the output list is switched to Sell mode; the input list keeps its default
            // mode.
            craftingPanel.outputItemList.listMode = RecipeItemList.BuySellMode.Sell;
            craftingPanel.actorList = List<UIActorList, int>("Workers", actorIconPrefab, craftingPanel.view.transform);

            hireList = List<UIPersonnelHireController, Personnel>("HireList", personnelCellPrefab);
            newVacanciesButton = Child<Button>(hireList.view, "NewVacancies");
            // The lambda captures this local rather than the field, so a later change to hireList
            // does not change which list the button calls.
            var hire = hireList;
            newVacanciesButton.onClick.AddListener(() => hire.NewVacancies(VacancyCost));
            personnelList = List<UIPersonnelManagementController, Actor>("PersonnelList", actorCellPrefab);

            iap = Inactive<IAPController>("Store");
            iap.PurchasableItemsStore = shop;
            productList = List<ProductListController, Product>("Shop", productCellPrefab);

            // Activated in the scene's order: the game's singletons wake before the panels that
            // read them.
            foreach (Component component in new Component[] { camera, ground, finder, saveLoader, finance, cast, personnelFiles, buildingRoot, hud,
                buildList, buildingPanel, craftingPanel, hireList, personnelList, iap, productList })
            {
                // Objects missing from this list (the inn and the lists inside panels) wake when
                // their parent in the list is activated.
                component.gameObject.SetActive(true);
            }
            // SaveLoadBehavior.shared may be a copy kept from an earlier load rather than
            // saveLoader, so the save name is set again on whichever one is shared.
            saveLoad = SaveLoadBehavior.shared;
            saveLoad.saveName = saveName;
        }
    }
}
