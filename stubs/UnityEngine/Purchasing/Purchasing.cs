// Stand-in for Unity IAP, UnityEngine.Purchasing (the billing service is not reached here). It
// ANSWERS UNPAID: initialization succeeds with the products the builder defined (available, with no
// price), and every purchase fails with PaymentDeclined, unless a test's own call to
// StandInBilling.SetPaid(productId) marks that product paid: its next purchase then goes to
// ProcessPurchase with a Google Play-shaped receipt. Callbacks come at once, inside the call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(string.Empty, definition.id, string.Empty, string.Empty, 0m);
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly Product[] m_Products;

        internal ProductCollection(Product[] products) { m_Products = products; }

        public Product[] all { get { return (Product[])m_Products.Clone(); } }

        public Product WithID(string id) { return m_Products.FirstOrDefault(p => p.definition.id == id); }

        public Product WithStoreSpecificID(string id) { return m_Products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    /// <summary>Apple's restore: there is nothing to restore here, so the callback gets false.</summary>
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return s_Instance; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) { m_Ids[store] = id; }
        }

        internal string IdFor(string store) { return m_Ids.TryGetValue(store, out string id) ? id : null; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Ids.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored here; Unity uses them to choose the store, while this
            // builder always acts as a Google Play store.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

        /// <summary>The Google Play id of storeIDs, if any, is the store-specific id (this stand-in is an Android store).</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Definitions.RemoveAll(d => d.id == id);
            Definitions.Add(new ProductDefinition(id, storeIDs?.IdFor(GooglePlay.Name) ?? id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.Definitions);
            // This always succeeds, even with no products defined; Unity IAP calls
            // OnInitializeFailed with NoProductsAvailable when no products can be retrieved.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>Stand-in setting for tests: which products the next purchase of pays for.</summary>
    public static class StandInBilling
    {
        static readonly HashSet<string> s_Paid = new HashSet<string>();

        /// <summary>Marks a product (by id or store-specific id) paid or unpaid for its next purchases.</summary>
        public static void SetPaid(string productId, bool paid = true)
        {
            if (paid) { s_Paid.Add(productId); }
            else { s_Paid.Remove(productId); }
        }

        public static void Reset() { s_Paid.Clear(); }

        internal static bool IsPaid(Product product)
        {
            return s_Paid.Contains(product.definition.id) || s_Paid.Contains(product.definition.storeSpecificId);
        }
    }

    sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener m_Listener;
        readonly List<Product> m_Pending = new List<Product>();

        public StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            m_Listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d)).ToArray());
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                Debug.LogWarning("Unity IAP: unknown product " + productId);
                return;
            }
            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null) { return; }
            if (m_Pending.Contains(product))
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            // A paid mark stays until SetPaid(id, false) or Reset, so every later purchase of that
            // product also goes through, each with a new transaction id and token.
            if (!StandInBilling.IsPaid(product))
            {
                Debug.Log("Unity IAP (stand-in): purchase of " + product.definition.id + " not paid.");
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            string transaction = "GPA.standin-" + Guid.NewGuid().ToString("N");
            string token = Guid.NewGuid().ToString("N");
            string json = "{\"orderId\":\"" + transaction + "\",\"productId\":\"" + product.definition.storeSpecificId + "\",\"purchaseToken\":\"" + token + "\"}";
            // The signature is empty, unlike a Google Play receipt, whose payload carries the
            // store's signature over the json.
            string payload = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", json }, { "signature", string.Empty } });
            product.transactionID = transaction;
            product.receipt = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Store", GooglePlay.Name }, { "TransactionID", transaction }, { "Payload", payload }
            });
            if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
            {
                m_Pending.Add(product);
            }
        }

        public void ConfirmPendingPurchase(Product product) { m_Pending.Remove(product); }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

        public void RestoreTransactions(Action<bool> callback) { callback?.Invoke(false); }
    }
}
