// Stand-in for Unity In-App Purchasing (store, products, purchase flow, receipt validator). The store
// answers unpaid: a purchase fails unless a test's own call has paid the product (StandIn.Store.Pay).
// The receipt validator holds no keys and decodes nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace StandIn
{
    /// <summary>The stand-in store's accounts: products paid by a test's own call, and restores.</summary>
    public static class Store
    {
        internal static readonly HashSet<string> Paid = new HashSet<string>();
        static Store() { StandInHooks.OnReset += () => Paid.Clear(); }
        /// <summary>Makes the product paid: its next purchase succeeds and it holds a receipt.</summary>
        public static void Pay(string productId) => Paid.Add(productId);
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum AppStore { NotSpecified, GooglePlay, AmazonAppStore, UDP, MacAppStore, AppleAppStore, WinRT, fake }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
    }
    public class ProductMetadata
    {
        /// <summary>
        /// Price and currency are fixed in this stub (4.99, USD) for every product, unlike Unity,
        /// where they come from the store's product data after initialization.
        /// </summary>
        public decimal localizedPrice { get; } = 4.99m;
        public string isoCurrencyCode { get; } = "USD";
        public string localizedPriceString => "$" + localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }
    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool, string> callback); }
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitializeFailed(InitializationFailureReason error, string message);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }
    public interface IDetailedStoreListener : IStoreListener
    {
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
        /// <summary>No real store here (as in the editor): the validator is not used.</summary>
        public AppStore appStore => AppStore.NotSpecified;
    }
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    /// <summary>Initializes on the next frame; a purchase answers on the next frame: paid products are
    /// processed with a receipt, all others fail as declined.</summary>
    public static class UnityPurchasing
    {
        class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IDetailedStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            /// <summary>
            /// Any extension type other than IAppleExtensions or IStoreExtension throws
            /// InvalidCastException in this stub, whereas Unity returns the extension its
            /// configured store provides.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            public void InitiatePurchase(string productId)
            {
                Product p = products.WithID(productId);
                Later(() =>
                {
                    if (p != null && StandIn.Store.Paid.Contains(productId))
                    {
                        p.transactionID = Guid.NewGuid().ToString("N");
                        p.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + p.transactionID + "\",\"Payload\":\"" + productId + "\"}";
                        // The listener's returned PurchaseProcessingResult is ignored here, so
                        // returning Pending changes nothing, unlike Unity, which keeps a pending
                        // purchase and delivers it again until it is confirmed.
                        listener.ProcessPurchase(new PurchaseEventArgs(p));
                    }
                    else listener.OnPurchaseFailed(p ?? new Product(new ProductDefinition(productId, ProductType.NonConsumable)),
                        new PurchaseFailureDescription(productId, PurchaseFailureReason.PaymentDeclined, "The stand-in store has no payment for this product."));
                });
            }
            public void RestoreTransactions(Action<bool, string> callback)
            {
                Later(() =>
                {
                    // Restored products only gain a receipt in this stub and ProcessPurchase is
                    // not called for them, unlike Unity, which delivers each restored purchase
                    // through ProcessPurchase; the callback always reports success.
                    foreach (var p in products.all.Where(p => StandIn.Store.Paid.Contains(p.definition.id) && !p.hasReceipt))
                        p.receipt = "{\"Store\":\"StandIn\",\"Payload\":\"" + p.definition.id + "\"}";
                    callback(true, "restored");
                });
            }
        }
        static void Later(Action a) => StandIn.Engine.WhenDone(System.Threading.Tasks.Task.CompletedTask, a);

        public static void Initialize(IDetailedStoreListener listener, ConfigurationBuilder builder)
        {
            var c = new Controller { listener = listener };
            foreach (var d in builder.products) c.products.all.Add(new Product(d));
            // Initialization never fails in this stub: OnInitialized is called even with no
            // products, where Unity would call OnInitializeFailed with NoProductsAvailable.
            Later(() => listener.OnInitialized(c, c));
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public class PurchaseFailureDescription
    {
        public string productId { get; }
        public PurchaseFailureReason reason { get; }
        public string message { get; }
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message) { this.productId = productId; this.reason = reason; this.message = message; }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { public IAPSecurityException(string message) : base(message) { } }
    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
        DateTime purchaseDate { get; }
    }
    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public string transactionID { get; }
        public DateTime purchaseDate { get; }
        public int purchaseState { get; }
        public string purchaseToken { get; }
    }
    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public string transactionID { get; }
        public DateTime purchaseDate { get; }
        public string originalTransactionIdentifier { get; }
        public DateTime subscriptionExpirationDate { get; }
        public DateTime cancellationDate { get; }
        public int quantity { get; }
    }
    /// <summary>Holds no store keys: every receipt is refused.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("The stand-in validator holds no store keys.");
    }
    /// <summary>Decodes nothing: the generated receipt-key data stays obfuscated.</summary>
    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key) => throw new IAPSecurityException("The stand-in does not de-obfuscate receipt keys.");
    }
}
