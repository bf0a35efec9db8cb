/*
 * Holds the UI references that a product list row fills in: title, price label, icon and purchase
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using ZalneLia.Objectives;

namespace ZalneLia.IAP.UI
{
    public class ProductItemCell : MonoBehaviour
    {
        public Text TitleText;
        public Text PriceText;
        public Image ProductImage;
        public Button PurchaseButton;
    }
}
