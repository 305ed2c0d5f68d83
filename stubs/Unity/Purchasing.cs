// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security) and the app store behind it (StandInStore): it initialises
// a frame later with the products the game adds and answers every purchase unpaid, unless a test's own call StandInStore.PayNextPurchases(true)
// lets them pay (and DeliverAgain replays a paid order); paid receipts are signed with the store's key (GooglePlayTangle) and
// CrossPlatformValidator checks that signature.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Acts as a local store for Unity IAP. Initialisation and purchase results arrive one update
    /// later through a shared queue of actions. Purchases fail as declined unless a test has turned
    /// paying on. Paid receipts are signed with a generated RSA key, and the validator checks that
    /// signature. Pending paid orders are delivered again at the next initialisation. Fewer enum
    /// members exist here than in Unity IAP.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum AppStore { NotSpecified, GooglePlay }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { ExistingPurchasePending, ProductUnavailable, PaymentDeclined, Unknown }
    public enum InitializationFailureReason { NoProductsAvailable }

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
    }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        /// <summary>
        /// availableToPurchase is always true here, whereas Unity IAP takes it from the store's
        /// product data.
        /// </summary>
        internal Product(ProductDefinition definition) { this.definition = definition; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly Product[] all;
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithStoreSpecificID(string id) { return all.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    /// <summary>Store-specific product IDs: { { "coins_1", GooglePlay.Name } }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) _byStore[s] = id; }
        internal string For(string store) { string id; return _byStore.TryGetValue(store, out id) ? id : null; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>
        /// The androidStore argument is ignored here.
        /// </summary>
        public static StandardPurchasingModule Instance(AppStore androidStore = AppStore.NotSpecified) { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored here; products are simply collected for
        /// StandInStore.Initialize.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, (storeIDs == null ? null : storeIDs.For(GooglePlay.Name)) ?? id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) { StandInStore.Initialize(listener, builder.products.ToArray()); }
    }

    /// <summary>The Google Play store behind Unity IAP. Paid purchases the game leaves Pending are delivered again at the next initialisation.</summary>
    public static class StandInStore
    {
        /// <summary>Store product IDs the game asked to buy, for tests.</summary>
        public static readonly List<string> Purchases = new List<string>();
        static bool _pays;
        static int _orders;
        static RSA _key;
        static readonly List<Action> _next = new List<Action>();
        static readonly Dictionary<string, string> _pending = new Dictionary<string, string>();
        static readonly Dictionary<string, string> _paid = new Dictionary<string, string>();
        static Controller _controller;

        static StandInStore()
        {
            Engine.OnUpdate += () =>
            {
                List<Action> now = _next.ToList();
                _next.Clear();
                foreach (Action a in now)
                    try { a(); } catch (Exception e) { Debug.LogException(e); }
            };
        }

        /// <summary>Only a test's own call lets the next purchases be paid; no setting, variable or start reaches it.</summary>
        public static void PayNextPurchases(bool pay) { _pays = pay; }

        /// <summary>For a test: the last paid order of this product reaches the game again, as a replayed order does.</summary>
        public static void DeliverAgain(string storeSpecificId)
        {
            string receipt = _paid[storeSpecificId];
            _next.Add(() => _controller.Deliver(_controller.products.WithStoreSpecificID(storeSpecificId), receipt));
        }

        internal static RSA Key { get { return _key ?? (_key = RSA.Create(2048)); } }

        internal static void Initialize(IStoreListener listener, ProductDefinition[] definitions)
        {
            _next.Add(() =>
            {
                if (definitions.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                Controller c = _controller = new Controller(listener, new ProductCollection(definitions.Select(d => new Product(d)).ToArray()));
                listener.OnInitialized(c, c);
                foreach (KeyValuePair<string, string> p in _pending.ToList())
                {
                    Product product = c.products.WithStoreSpecificID(p.Key);
                    if (product != null) c.Deliver(product, p.Value);
                }
            });
        }

        static string Receipt(Product p)
        {
            string token = "standin-token-" + (++_orders) + "-" + DateTime.UtcNow.Ticks;
            string json = JsonConvert.SerializeObject(new
            {
                orderId = "GPA.standin-" + _orders + "-" + DateTime.UtcNow.Ticks, packageName = Application.identifier,
                productId = p.definition.storeSpecificId, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), purchaseState = 0, purchaseToken = token
            });
            string signature = Convert.ToBase64String(Key.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            return JsonConvert.SerializeObject(new { Store = GooglePlay.Name, TransactionID = token, Payload = JsonConvert.SerializeObject(new { json, signature }) });
        }

        class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener _listener;
            Product _buying;
            public ProductCollection products { get; private set; }
            public Controller(IStoreListener listener, ProductCollection products) { _listener = listener; this.products = products; }

            public void InitiatePurchase(Product product)
            {
                Purchases.Add(product.definition.storeSpecificId);
                if (_buying != null) { _next.Add(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
                _buying = product;
                _next.Add(() =>
                {
                    _buying = null;
                    if (!products.all.Contains(product) || !product.availableToPurchase) _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    else if (!_pays)
                    {
                        Console.WriteLine("[Store] " + product.definition.storeSpecificId + ": not paid");
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                    else
                    {
                        Console.WriteLine("[Store] " + product.definition.storeSpecificId + ": paid");
                        string receipt = Receipt(product);
                        _pending[product.definition.storeSpecificId] = _paid[product.definition.storeSpecificId] = receipt;
                        Deliver(product, receipt);
                    }
                });
            }

            internal void Deliver(Product product, string receipt)
            {
                product.receipt = receipt;
                if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) _pending.Remove(product.definition.storeSpecificId);
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
            /// <summary>
            /// Always reports success on the next update and delivers no purchases here. Unity
            /// IAP's Apple restore replays earlier purchases through ProcessPurchase.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) { _next.Add(() => callback(true)); }
        }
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
        public GooglePlayReceipt(string productID, string transactionID, DateTime purchaseDate) { this.productID = productID; this.transactionID = transactionID; this.purchaseDate = purchaseDate; }
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
    }

    /// <summary>The store's public key, as Unity's obfuscator would generate it for the game.</summary>
    public static class GooglePlayTangle { public static byte[] Data() { return StandInStore.Key.ExportSubjectPublicKeyInfo(); } }
    /// <summary>No Apple store stands behind this device, so there is no Apple root certificate.</summary>
    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }

    public class CrossPlatformValidator
    {
        readonly byte[] _googleKey;
        readonly string _bundleId;
        /// <summary>
        /// The Apple root certificate is ignored here, so Apple receipts cannot be validated.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { _googleKey = googlePublicKey; _bundleId = appBundleId; }

        /// <summary>Accepts a Google Play receipt whose purchase data carries this key's signature and this app's package name; throws IAPSecurityException for anything else.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            try
            {
                JObject receipt = JObject.Parse(unityIAPReceipt);
                // Every rejection throws the base IAPSecurityException here. Unity IAP uses its
                // subclasses, such as InvalidSignatureException and StoreNotSupportedException.
                if ((string)receipt["Store"] != GooglePlay.Name) throw new IAPSecurityException("Store not supported: " + receipt["Store"]);
                JObject payload = JObject.Parse((string)receipt["Payload"]);
                string json = (string)payload["json"];
                using (RSA rsa = RSA.Create())
                {
                    int read;
                    rsa.ImportSubjectPublicKeyInfo(_googleKey, out read);
                    if (!rsa.VerifyData(Encoding.UTF8.GetBytes(json), Convert.FromBase64String((string)payload["signature"]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                        throw new IAPSecurityException("Invalid signature");
                }
                JObject purchase = JObject.Parse(json);
                if ((string)purchase["packageName"] != _bundleId) throw new IAPSecurityException("Invalid bundle id: " + purchase["packageName"]);
                return new IPurchaseReceipt[] { new GooglePlayReceipt((string)purchase["productId"], (string)purchase["orderId"],
                    DateTimeOffset.FromUnixTimeMilliseconds((long)purchase["purchaseTime"]).UtcDateTime) };
            }
            catch (IAPSecurityException) { throw; }
            catch (Exception e) { throw new IAPSecurityException("Invalid receipt: " + e.Message); }
        }
    }
}
