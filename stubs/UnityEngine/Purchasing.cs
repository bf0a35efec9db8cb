// Stands in for the engine's purchasing service: it answers every purchase unpaid unless a test's own call makes it pay (StandInBilling.pays).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    /// <summary>Only a test sets pays; while false every purchase is declined.</summary>
    public static class StandInBilling { public static bool pays; }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string title, string price) { localizedTitle = title; localizedPriceString = price; }
        public string localizedTitle { get; }
        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // The stand-in store has no prices.
            metadata = new ProductMetadata(definition.id + " (stand-in store)", "0.00");
        }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool hasReceipt { get; internal set; }
        public bool availableToPurchase { get; internal set; } = true;
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }

        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here; in Unity IAP they choose the store that the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!products.Exists(d => d.id == id)) { products.Add(new ProductDefinition(id, type)); }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Product[] all = builder.products.ConvertAll(d => new Product(d)).ToArray();
            listener.OnInitialized(new StandInStoreController(listener, new ProductCollection(all)), new StandInExtensions());
        }
    }

    class StandInExtensions : IExtensionProvider { }

    class StandInStoreController : IStoreController
    {
        readonly IStoreListener listener;

        internal StandInStoreController(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }

        public void InitiatePurchase(Product product)
        {
            if (product == null || Array.IndexOf(products.all, product) < 0)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
            else if (!StandInBilling.pays)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
            else
            {
                product.hasReceipt = true;
                // The returned PurchaseProcessingResult is ignored, so Pending keeps nothing
                // waiting; Unity IAP holds a pending purchase and delivers it again until it is
                // confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
