/*
 * Shows store products in a UI list by acting as its own data source and row handler. Products
 * come from the shared IAP controller. Each row gets a title and the icon of the purchasable entry
 * with the same identifier. It then shows either a price with a working purchase button, or a
 * purchased state for non-consumables that have a receipt.
 */
using UnityEngine;
using System.Collections;
using ZalneLia.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;

namespace ZalneLia.IAP.UI
{
    public class ProductListController : UIListController<Product>, IDataHandler<Product>, IDataSource<Product>
    {
        protected override void Awake()
        {
            base.Awake();

            // Set after base.Awake so that both list roles point at this instance's methods below.
            dataHandler = this;
            dataSource = this;
        }

        public Product Preprocess(Product data)
        {
            return data;
        }

        public void Handle(Product data, GameObject go)
        {
            ProductItemCell cell = go.GetComponent<ProductItemCell>();
            string identifier = data.definition.id;
            if (cell != null)
            {
                var title = data.metadata.localizedTitle; 
                // Keeps only the text before the first '(': "Gold Pack (My Game)" becomes "Gold
                // Pack ", and a title without '(' stays whole.
                cell.TitleText.text = title.Split('(')[0];
                cell.ProductImage.sprite = IAPController.Shared.PurchasableItemsStore[identifier].Icon;
                if (data.hasReceipt && data.definition.type == ProductType.NonConsumable)
                {
                    cell.PriceText.text = "Purchased";
                    cell.PurchaseButton.interactable = false;
                }
                else 
                {
                    cell.PriceText.text = data.metadata.localizedPriceString;

                    // The handler captures this row's cell, identifier and product. After a
                    // successful purchase, a non-consumable row switches to the purchased state
                    // and drops its listeners, while consumables stay buyable.
                    cell.PurchaseButton.onClick.AddListener(delegate {
                        var iap = IAPController.Shared;
                        if (iap.PurchaseItem(identifier))
                        {
                            if (data.definition.type == ProductType.NonConsumable)
                            {
                                cell.PriceText.text = "Purchased";
                                cell.PurchaseButton.interactable = false;
                                cell.PurchaseButton.onClick.RemoveAllListeners();
                            }
                        }
                    });
                }
            }

        }

        /// <summary>
        /// Yields each product the shared controller reports, and none from it when no controller
        /// exists.
        /// </summary>
        public IEnumerable<Product> EnumerableData()
        {
            IAPController iap = IAPController.Shared;
            if (iap != null)
            {
                foreach (Product product in iap.AllProducts())
                {
                    yield return product;
                }
            }

            yield return null;
        }
    }
}
