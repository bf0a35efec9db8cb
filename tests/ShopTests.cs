/*
 * Tests the in-app purchase shop list. Each test loads the example scene, opens the product list,
 * reads its row cells and clicks purchase buttons. The static StandInBilling.pays flag decides
 * whether a purchase goes through, and Finance.Cash or FundsChangedEvent shows what was paid. The
 * flag and the event handler are static, so each is reset in a finally block and cannot leak into
 * other tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using ZalneLia.Crafting;
using ZalneLia.Example;
using ZalneLia.IAP.UI;

namespace ZalneLia.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Shows the product list and lets one frame pass before collecting the cells. Calling it
        /// again later rebuilds the rows.
        /// </summary>
        static ProductItemCell[] Rows(ExampleScene scene)
        {
            scene.productList.ShowView(false);
            Town.Frames(1);
            return Town.Cells<ProductItemCell>(scene.productList.content);
        }

        [Fact]
        public void TheShopShowsOneRowPerStoreProduct()
        {
            var rows = Rows(ExampleScene.Load());
            // Titles are compared with the trailing space the rows render.
            Assert.Equal(new[] { "coins_small ", "town_charter " }, rows.Select(r => r.TitleText.text));
            Assert.Equal(ExampleScene.shop.PurchasableItems.Select(i => i.Icon), rows.Select(r => r.ProductImage.sprite));
            Assert.All(rows, r => Assert.Equal("0.00", r.PriceText.text));
        }

        [Fact]
        public void AnUnpaidPurchaseIsRefusedAndAPaidOnePaysItsRewardsInOrder()
        {
            var scene = ExampleScene.Load();
            var charter = Rows(scene)[1];
            // This first click happens while pays is false, so the purchase is refused and cash
            // stays at its starting 1000.
            EngineHost.Click(charter.PurchaseButton);
            Assert.Equal(1000, Finance.Cash);
            Assert.Equal("0.00", charter.PriceText.text);
            var paid = new List<int>();
            FundsChangedHandler log = paid.Add;
            Finance.FundsChangedEvent += log;
            StandInBilling.pays = true;
            try
            {
                EngineHost.Click(charter.PurchaseButton);
            }
            finally
            {
                StandInBilling.pays = false;
                Finance.FundsChangedEvent -= log;
            }
            // The charter's rewards arrive as two separate fund changes, 1000 to 2000 and then to
            // 2200, in that order.
            Assert.Equal(new[] { 2000, 2200 }, paid);
            Assert.Equal("Purchased", charter.PriceText.text);
            Assert.False(charter.PurchaseButton.interactable);
            // The rows are rebuilt to check that the purchased state survives a fresh view.
            charter = Rows(scene)[1];
            Assert.Equal("Purchased", charter.PriceText.text);
            Assert.False(charter.PurchaseButton.interactable);
        }

        [Fact]
        public void AConsumableStaysBuyableAndUnknownProductsAreRefused()
        {
            var scene = ExampleScene.Load();
            var coins = Rows(scene)[0];
            StandInBilling.pays = true;
            try
            {
                EngineHost.Click(coins.PurchaseButton);
                // A consumable can be bought again, so the second click still returns true.
                Assert.True(EngineHost.Click(coins.PurchaseButton));
                Assert.False(scene.iap.PurchaseItem("coins_large"));
            }
            finally
            {
                StandInBilling.pays = false;
            }
            // Two paid coin purchases move cash from 1000 to 2000, so each one adds 500.
            Assert.Equal(2000, Finance.Cash);
            Assert.Equal("0.00", Rows(scene)[0].PriceText.text);
        }
    }
}
