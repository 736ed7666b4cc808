// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Initialization succeeds, listing each
// product the game adds with a price by its type; a purchase fails with PaymentDeclined and a restore finds nothing.
// Only a test may make purchases succeed, by setting UnityPurchasing.PaidForTests; a paid non-consumable is then owned
// (it has a receipt from the next initialization on, and buying it again is a DuplicateTransaction).
// Every answer reaches the listener on a later frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored and each call gives a new, empty builder, whereas Unity's
        /// builder takes its store from the module passed in.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Only tests set this: purchases then succeed. Nothing else (no setting, no command) reads or sets it.
        public static bool PaidForTests;

        // The store's price for each type of product, in euros.
        static readonly Dictionary<ProductType, decimal> prices = new Dictionary<ProductType, decimal>
            { { ProductType.Consumable, 0.99m }, { ProductType.NonConsumable, 1.99m }, { ProductType.Subscription, 4.99m } };

        // Non-consumables paid for in this process (only ever when PaidForTests was set).
        static readonly HashSet<string> owned = new HashSet<string>();
        static int transactions;


        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (ProductDefinition d in builder.products)
            {
                decimal price = prices[d.type];
                // Every listed product is marked available here, while a real store marks a
                // product unavailable when it does not know it.
                store.products.all.Add(new Product
                {
                    definition = d,
                    availableToPurchase = true,
                    receipt = owned.Contains(d.id) ? Receipt(d.id, "restored") : null,
                    metadata = new ProductMetadata { localizedPrice = price, isoCurrencyCode = "EUR", localizedPriceString = price.ToString("0.00", CultureInfo.InvariantCulture) + " €" }
                });
            }
            Console.WriteLine("[Store] initialized with " + store.products.all.Count + " products");
            Engine.Later(1, () => listener.OnInitialized(store, store));
        }

        static string Receipt(string id, string transaction)
        {
            return "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + transaction + "\",\"Payload\":\"" + id + "\"}";
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public Store(IStoreListener listener) { this.listener = listener; }

            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                PurchaseFailureReason? failure = !PaidForTests ? PurchaseFailureReason.PaymentDeclined
                    : product.definition.type == ProductType.NonConsumable && owned.Contains(product.definition.id) ? PurchaseFailureReason.DuplicateTransaction
                    : (PurchaseFailureReason?)null;
                Console.WriteLine("[Store] purchase " + product.definition.id + ": " + (failure == null ? "paid" : failure.ToString()));
                if (failure != null)
                {
                    Engine.Later(1, () => listener.OnPurchaseFailed(product, failure.Value));
                    return;
                }
                product.receipt = Receipt(product.definition.id, "T" + (++transactions));
                if (product.definition.type == ProductType.NonConsumable) owned.Add(product.definition.id);
                Engine.Later(1, () => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

            // Succeeds (true) and hands back what the account owns: unpaid, that is nothing, so no purchase follows.
            public void RestoreTransactions(Action<bool> callback)
            {
                Console.WriteLine("[Store] restore: " + products.all.Count(p => p.hasReceipt) + " owned");
                Engine.Later(1, () =>
                {
                    callback?.Invoke(true);
                    foreach (Product p in products.all.Where(p => p.hasReceipt && p.definition.type == ProductType.NonConsumable))
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                });
            }
        }
    }
}
