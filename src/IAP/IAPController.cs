using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace ZalneLia.IAP
{
    /// <summary>
    /// Listens to the purchasing API for the items of PurchasableItemsStore and grants their
    /// rewards once a purchase is processed.
    /// </summary>
    public class IAPController : MonoBehaviour, IStoreListener
    {
        public static IAPController Shared;

        public PurchasableItemsStore PurchasableItemsStore;

        IStoreController _storeController;
        // The product PurchaseItem is waiting for, and whether the store processed it.
        string _pendingId;
        bool _pendingProcessed;

        void Awake()
        {
            Shared = this;
        }

        void Start()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (PurchasableItem item in PurchasableItemsStore.PurchasableItems)
            {
                builder.AddProduct(item.Identifier, item.ProductType);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// The store's products; none before initialization.
        /// </summary>
        public IEnumerable<Product> AllProducts()
        {
            if (_storeController == null)
            {
                return new Product[0];
            }
            return _storeController.products.all;
        }

        /// <summary>
        /// True only where the store processed the purchase at once (its rewards are then
        /// activated); false before initialization, for an unknown product or a failed purchase.
        /// </summary>
        public bool PurchaseItem(string id)
        {
            if (_storeController == null)
            {
                return false;
            }

            Product product = _storeController.products.WithID(id);
            if (product == null || !product.availableToPurchase)
            {
                return false;
            }

            _pendingId = id;
            _pendingProcessed = false;
            _storeController.InitiatePurchase(product);
            _pendingId = null;
            return _pendingProcessed;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("In-app purchasing unavailable: " + error);
        }

        /// <summary>
        /// Also called for purchases completed outside PurchaseItem, so their rewards arrive too.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string id = e.purchasedProduct.definition.id;
            PurchasableItem item = PurchasableItemsStore[id];
            if (item != null)
            {
                item.ActivateRewards();
            }
            else
            {
                Debug.LogWarning("Purchased product not in the store asset: " + id);
            }

            if (id == _pendingId)
            {
                _pendingProcessed = true;
            }
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            string id = product != null ? product.definition.id : "unknown product";
            Debug.Log("Purchase of " + id + " failed: " + reason);
        }
    }
}
