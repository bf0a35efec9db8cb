/*
 * Lists the commodity stacks of one crafting building and acts as its own data source and cell
 * handler. In Buy mode it yields the building's stacks for the recipe inputs and in Sell mode
 * those for the outputs, looking each one up in the inventory by title. With no building assigned
 * it yields nothing. Each cell is initialised with the stack, the building and the list's mode.
 */
using System.Collections;
using System.Collections.Generic;
using ZalneLia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Crafting.UI
{
    public class RecipeItemList : UIListController<Commodity>, IDataHandler<Commodity>, IDataSource<Commodity>
    {
        public enum BuySellMode
        {
            Buy,
            Sell
        }

        public CraftingBuilding craftingBuilding;
        public BuySellMode listMode = BuySellMode.Buy;

        protected override void Awake()
        {
            base.Awake();

            dataHandler = this;
            dataSource = this;
        }

        #region IDataHandler<Commodity>

        public Commodity Preprocess(Commodity data)
        {
            return data;
        }

        public void Handle(Commodity commodity, GameObject go)
        {
            RecipeItemIcon recipeItemIcon = go.GetComponent<RecipeItemIcon>();
            recipeItemIcon.Init(commodity, craftingBuilding, listMode);
        }

        #endregion



        #region IDataSource<Commodity>

        public IEnumerable<Commodity> EnumerableData()
        {
            if (craftingBuilding != null)
            {
                if (listMode == BuySellMode.Buy)
                {
                    foreach (RecipeItem inputItem in craftingBuilding.recipe.inputItems)
                    {
                        // Yields whatever the indexer returns, which is null when the inventory
                        // has no stack of that title; the building's Awake seeds one stack per
                        // recipe item.
                        yield return craftingBuilding.inventory[inputItem.title];
                    }
                }
                else
                {
                    foreach (RecipeItem outputItem in craftingBuilding.recipe.outputItems)
                    {
                        yield return craftingBuilding.inventory[outputItem.title];
                    }
                }
            }
        }

        #endregion
    }
}
