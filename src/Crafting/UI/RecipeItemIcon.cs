/*
 * One row of a building's recipe list: it shows a commodity's title, count and icon, and its
 * button either requests a delivery or sells the whole stack. Update refreshes the count every
 * frame. In Buy mode it also shows the delivery icon and disables the button while a delivery for
 * that title is pending.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Crafting.UI
{
    public class RecipeItemIcon : MonoBehaviour
    {
        public Text titleText;
        public Text counterText;
        public Image commodityIcon;
        public Image deliveryIcon;
        public Button button;

        private Commodity _commodity;
        private CraftingBuilding _craftingBuilding;
        private RecipeItemList.BuySellMode _mode = RecipeItemList.BuySellMode.Buy;

        public void Init(
            Commodity commodity,
            CraftingBuilding craftingBuilding,
            RecipeItemList.BuySellMode mode)
        {
            _commodity = commodity;
            _craftingBuilding = craftingBuilding;
            _mode = mode;

            titleText.text = commodity.title;
            counterText.text = commodity.count.ToString();
            commodityIcon.sprite = CommodityBank.Shared[commodity.deck, commodity.title].icon;
            deliveryIcon.enabled = false;
            if (mode == RecipeItemList.BuySellMode.Buy)
            {
                button.onClick.AddListener(() => { craftingBuilding.RequestDelivery(commodity); });
            }
            else
            {
                // The count is read at click time, so the sale takes everything held at that
                // moment.
                button.onClick.AddListener(() => { commodity.Sell(commodity.count); });
            }
        }

        void Update()
        {
            // Nothing is refreshed until Init has supplied both references.
            if (_commodity == null || _craftingBuilding == null)
            {
                return;
            }

            counterText.text = _commodity.count.ToString();

            if (_mode == RecipeItemList.BuySellMode.Buy)
            {
                bool deliveryPending = _craftingBuilding.DeliveryStatusOfCommodity(_commodity);
                deliveryIcon.enabled = deliveryPending;

                // Disabling the Button component blocks repeated requests while the row stays
                // visible.
                button.enabled = !deliveryPending;
            }
        }
    }
}
