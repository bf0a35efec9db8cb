/*
 * Describes a crafting recipe: input and output items given by deck, title and count, and the
 * number of ticks a batch takes. StartRecipe takes all inputs from an inventory at once and arms a
 * RecipeProcess with the required ticks, RecipeProcess.Process counts it down, and EndRecipe adds
 * the outputs and disarms it. A process is one batch slot, and only an active one advances.
 */
using System;
using UnityEngine;

namespace ZalneLia.Crafting
{
    [Serializable]
    public class RecipeItem
    {
        public string deck;
        public string title;
        public int count;
    }

    [Serializable]
    public class RecipeProcess
    {
        public int remainingTicks;
        public bool active = false;

        /// <summary>
        /// While the process is still active, it returns true on every call once the remaining
        /// ticks reach zero or below, so the caller must deactivate it, as EndRecipe does.
        /// </summary>
        public bool Process(int amount)
        {
            if (active)
            {
                remainingTicks -= amount;
                return remainingTicks <= 0;
            }

            return false;
        }
    }

    [Serializable]
    public class Recipe
    {
        public RecipeItem[] inputItems;
        public RecipeItem[] outputItems;

        public int requiredTicks;

        public void StartRecipe(Inventory inventory, RecipeProcess process)
        {

            Commodity[] commodities = new Commodity[inputItems.Length];
            // First make sure we have enough commodities to finish processing this recipe.
            for (int i = 0; i < inputItems.Length; ++i)
            {
                RecipeItem inputItem = inputItems[i];
                Commodity commodity = inventory[inputItem.title];
                if (commodity == null || commodity.count < inputItem.count)
                {
                    // Any shortfall leaves both the inventory and the process unchanged.
                    return;
                }

                commodities[i] = commodity;
            }

            // Take them from the inventory
            for (int i = 0; i < inputItems.Length; ++i)
            {
                RecipeItem inputItem = inputItems[i];
                Commodity commodity = commodities[i];
                commodity.count -= inputItem.count;
            }

            process.active = true;
            process.remainingTicks = requiredTicks;
        }

        public void EndRecipe(Inventory inventory, RecipeProcess process)
        {
            foreach (RecipeItem outputItem in outputItems)
            {
                CommodityCard card = CommodityBank.Shared[outputItem.deck, outputItem.title];
                // Each output becomes a new stack that Add merges into the inventory, with its
                // title taken from the card.
                Commodity commodity = new Commodity(card.title, outputItem.deck, outputItem.count);
                inventory.Add(commodity);
            }

            process.active = false;
        }
    }
}
