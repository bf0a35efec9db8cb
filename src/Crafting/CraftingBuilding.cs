/*
 * A building that turns recipe inputs into outputs on each game tick once it is built. Each
 * process slot is paired with the worker at the same index. On each tick a slot is started when
 * the inputs suffice, otherwise deliveries are requested from Economy, and a worker inside the
 * building advances the slot by its skill. Pending deliveries are tracked per commodity title
 * together with their transport, so a title has at most one open request until DeliverCommodity
 * clears it. Inventory, recipe, processes and deliveries are saved as serialized aspects, and
 * transports are restored by identifier from the serializer's entity cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalneLia.Buildings;
using ZalneLia.Character;
using ZalneLia.Crafting.UI;
using ZalneLia.SerialEssence;
using ZalneLia.Timing;
using UnityEngine;

namespace ZalneLia.Crafting
{
    [RequireComponent(typeof(BoxCollider))]
    public class CraftingBuilding : BuildingEntity, ISelectable
    {
        public Recipe recipe;
        public RecipeProcess[] processes;
        public Inventory inventory = new Inventory();
        /// <summary>
        /// Maps a commodity title to the transport bringing it. While a key is present a delivery
        /// is on its way, and further requests for that title are ignored.
        /// </summary>
        private Dictionary<string, CharacterEntity> _deliveries = new Dictionary<string, CharacterEntity>();

        internal override void OnTick(TickEventArgs e)
        {
            base.OnTick(e);

            if (placement == Placement.Built)
            {
                Process();
            }
        }

        /// <summary>
        /// Seeds zero-count stacks for every input and output, so inventory lookups and the UI
        /// lists find an entry before anything arrives.
        /// </summary>
        void Awake()
        {
            foreach (RecipeItem recipeItem in recipe.inputItems)
            {                
                Commodity commodity = new Commodity(recipeItem.title, recipeItem.deck, 0);
                inventory.Add(commodity);
            }

            foreach (RecipeItem recipeItem in recipe.outputItems)
            {                
                Commodity commodity = new Commodity(recipeItem.title, recipeItem.deck, 0);
                inventory.Add(commodity);
            }
        }

        public bool DeliveryStatusOfCommodity(Commodity commodity)
        {
            return _deliveries.ContainsKey(commodity.title);
        }

        private void RequestDelivery(string title, string deck, int amount)
        {
            if (_deliveries.ContainsKey(title))
            {
                return;
            }

            CharacterEntity transport;
            // The first request is amount * processes.Length * 2. For example, 3 per batch with
            // 2 processes requests 12, then 6.
            int batches = processes.Length * 2;
            // Makes up to processes.Length attempts, each two batches smaller, and records only the
            // first transport that received goods.
            for (int i = batches; i > 0; i -= 2)
            {
                // When nothing is received, neither imports nor storage could supply the goods,
                // and no entry is recorded, so a later call can ask again.
                int amountReceived = Economy.shared.RequestCommodity(title, deck, amount * i, this, out transport);
                if (amountReceived > 0)
                {
                    _deliveries.Add(title, transport);
                    break;
                }
            }
        }

        /// <summary>
        /// Entry point for the Buy button. It asks for the recipe's per-batch count of the matching
        /// input and does nothing for a commodity that is not among the inputs.
        /// </summary>
        public void RequestDelivery(Commodity commodity)
        {
            foreach (RecipeItem inputItem in recipe.inputItems)
            {
                if (commodity.title != inputItem.title)
                {
                    continue;
                }

                RequestDelivery(commodity.title, commodity.deck, inputItem.count);
                return;
            }
        }

        /// <summary>
        /// The pending entry is cleared before the goods are added, so the next shortfall can
        /// trigger a new request. Goods that arrive without a request are still added.
        /// </summary>
        public void DeliverCommodity(Commodity commodity)
        {
            if (_deliveries.ContainsKey(commodity.title))
            {
                _deliveries.Remove(commodity.title);
            }

            inventory.Add(commodity);
        }

        /// <summary>
        /// Runs once per tick while the building is built. StartProcess is tried for every slot
        /// even when it has no worker, so inputs are consumed and deliveries requested regardless
        /// of staffing.
        /// </summary>
        void Process()
        {
            for (int i = 0; i < processes.Length; ++i)
            {
                RecipeProcess recipeProcess = processes[i];
                // workers is indexed by process slot, so it needs at least as many entries as
                // processes.
                Actor actor = workers[i];
                StartProcess(recipeProcess);

                if (actor == null)
                {
                    continue;
                }

                if (actor.insideBuilding != this)
                {
                    continue;
                }

                // Process lowers the remaining ticks by the worker's skill. For example, 10
                // required ticks at skill 3 go 7, 4, 1, -2 and finish on the fourth tick, when
                // EndRecipe adds the outputs and frees the slot.
                if (recipeProcess.Process(actor.processSkill))
                {
                    recipe.EndRecipe(inventory, recipeProcess);
                }

                // Experience is granted on every tick the worker is inside, at twice the skill,
                // whether or not the slot is active.
                actor.RecalculateExp(actor.processSkill * 2);
            }
        }

        /// <summary>
        /// Skips slots that are already running. Every input is checked, not just the first one
        /// that is short, so one tick can request several missing commodities.
        /// </summary>
        void StartProcess(RecipeProcess process)
        {
            if (process.active)
            {
                return;
            }
            

            bool startProcess = true;
            foreach (RecipeItem inputItem in recipe.inputItems)
            {
                Commodity commodity = inventory[inputItem.title];
                if (commodity == null || commodity.count < inputItem.count) // We don't have enough commodities to start.
                {
                    RequestDelivery(inputItem.title, inputItem.deck, inputItem.count);
                    startProcess = false;
                }
            }

            if (startProcess)
            {
                // StartRecipe checks the counts again and takes the inputs only when all of them
                // are present.
                recipe.StartRecipe(inventory, process);
            }
        }

        #region Data serialization
        
        public override Dictionary<string, string> ToAspectDictionary()
        {
            // An unplaced (Open) building produces no aspects.
            if (placement == Placement.Open)
            {
                return null;
            }

            Dictionary<string, string> aspects = base.ToAspectDictionary();
            aspects["inventory"] = SerialEssence.Serializer.SerializeObject(inventory);
            aspects["recipe"] = SerialEssence.Serializer.SerializeObject(recipe);
            string[] deliveryKeys = _deliveries.Keys.ToArray();
            // The identifiers follow the same key order as deliveryKeys, so the two arrays pair up
            // by index on load.
            string[] deliveryIdentifiers = _deliveries.Keys.Select(x => _deliveries[x].Identifier().ToString()).ToArray();
            aspects["deliveryKeys"] = SerialEssence.Serializer.SerializeObject(deliveryKeys);
            aspects["deliveryIdentifiers"] = SerialEssence.Serializer.SerializeObject(deliveryIdentifiers);
            aspects["processes"] = SerialEssence.Serializer.SerializeObject(processes);
            return aspects;
        }

        public override void FromAspectDictionary(Dictionary<string, string> aspectDictionary)
        {
            inventory = (Inventory)Serializer.DeserializeObject(aspectDictionary["inventory"]);
            recipe = (Recipe)Serializer.DeserializeObject(aspectDictionary["recipe"]);
            string[] deliveryKeys = (string[])Serializer.DeserializeObject(aspectDictionary["deliveryKeys"]);
            string[] deliveryIdentifiers = (string[])Serializer.DeserializeObject(aspectDictionary["deliveryIdentifiers"]);
            for (int i = 0; i < deliveryKeys.Length; ++i)
            {
                // Each transport must already be in the serializer's entity cache under the Guid
                // string saved with it.
                _deliveries[deliveryKeys[i]] = (CharacterEntity)SerialEssence.Serializer.entityCache[new System.Guid(deliveryIdentifiers[i])];
            }
            processes = (RecipeProcess[])Serializer.DeserializeObject(aspectDictionary["processes"]);
            base.FromAspectDictionary(aspectDictionary);
        }

        #endregion

        public override void Select(Vector3 point)
        {
            UICraftingBuildingController.shared.ShowView(true, this);
        }

        public override void Deselect(Vector3 point)
        {
            
        }

        /// <summary>
        /// Every transport still bound for this building is destroyed before the sale, so none of
        /// them delivers to it afterwards.
        /// </summary>
        public override void SellBuilding()
        {
            foreach (CharacterEntity transport in _deliveries.Values)
            {
                Destroy(transport.gameObject);
            }

            base.SellBuilding();
        }
    }
}
