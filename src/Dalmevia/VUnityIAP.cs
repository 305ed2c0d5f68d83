/*
 * Wraps Unity IAP as an IStoreListener that queues purchase requests by integer product key and
 * runs them one at a time. RequestPurchasing(int) queues a key, and if the store is not ready it
 * calls RequestInit, after which OnInitialized drains the queue. One product at a time is held in
 * _inPurchasingProductDef while the store works. ProcessPurchase or OnPurchaseFailed clears it and
 * removes the key from the queue. ProcessPurchase validates the receipt locally and hands it to
 * the overridable DoConsumeProduct. It reports Complete only when that returns true and Pending
 * otherwise. Product definition IDs must be numeric strings equal to their keys, because keys are
 * recovered with int.Parse.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

using System;

using UnityEngine.Purchasing.Security;

using Dalmevia;

namespace Dalmevia
{
    public partial class VUnityIAP : IStoreListener
    {
        /// <summary>
        /// Assigned in OnInitialized and set back to null in OnInitializeFailed, so read these only
        /// while inited is true.
        /// </summary>
        protected IStoreController _storeController;
        protected IExtensionProvider _extensionProvider;

        public event Action<bool> onInitialized;

        /// <summary>
        /// Arguments are success, product key, and failure reason; a successful purchase passes
        /// PurchaseFailureReason.Unknown.
        /// </summary>
        public event Action<bool, int, PurchaseFailureReason> onPurchaseResult;

        public event Action<bool> onRestoreTransactions;

        private AppStore _currentAppStore;
        public AppStore currentAppStore { get { return _currentAppStore; } }

        private bool _inited = false;
        public bool inited { get { return _inited; } }

        /// <summary>
        /// Both callbacks clear this flag; the delayed retry in OnInitializeFailed runs RequestInit
        /// only while inited and initing are both false.
        /// </summary>
        private bool _initing = false;
        public bool initing { get { return _initing; } }

        /// <summary>
        /// Two-level lookup: product type, then product key, then definition.
        /// </summary>
        private Dictionary<ProductType, Dictionary<int, ProductDefinition>> _productType2Key2ProductDefDict = new Dictionary<ProductType, Dictionary<int, ProductDefinition>>();

        /// <summary>
        /// Maps integer product keys to definitions; RequestPurchasing and GetStoreProduct resolve
        /// keys here before asking the store controller by storeSpecificId.
        /// </summary>
        private Dictionary<int, ProductDefinition> _key2ProductDefinitionDict = new Dictionary<int, ProductDefinition>();

        /// <summary>
        /// Maps the productID found in validated receipts back to a definition, which
        /// ProcessPurchase uses to reject unknown products and to detect consumables.
        /// </summary>
        private Dictionary<string, ProductDefinition> _nativeAppStoreID2ProductDefinitionDict = new Dictionary<string, ProductDefinition>();

        /// <summary>
        /// Non-null while a purchase started by InitiatePurchase is waiting for a store callback,
        /// and this makes purchases run one at a time.
        /// </summary>
        private ProductDefinition _inPurchasingProductDef = null;

        /// <summary>
        /// Pending requests in order; index 0 is the next one tried, and it stays in the list while
        /// in flight.
        /// </summary>
        private List<int> _waitingPurchaseProductkeyList = new List<int>();

        public VUnityIAP(AppStore targetAppStore = AppStore.NotSpecified)
        {
            _currentAppStore = targetAppStore;

            // NotSpecified only logs an error; the instance is still built.
            if (_currentAppStore == AppStore.NotSpecified)
            {
                Debug.LogError("无法确定面向的应用商店,IAP 无法使用……");
            }
        }

        public Product GetStoreProduct(int key)
        {
            Product product = null;

            // Returns null before initialization or for a key with no definition.
            if (_inited)
            {
                ProductDefinition productDef = null;
                if (_key2ProductDefinitionDict.TryGetValue(key, out productDef))
                {
                    product = _storeController.products.WithStoreSpecificID(productDef.storeSpecificId);
                }
            }

            return product;
        }

        /// <summary>
        /// 请求购买,判断状态,不允许购买中途更改状态
        /// </summary>
        /// <param name="productKey"></param>
        public void RequestPurchasing(int productKey)
        {
            if (!_inited)
            {
                // Before initialization a key is queued only once, so repeated taps while the
                // store starts do not multiply the request.
                if (!_waitingPurchaseProductkeyList.Contains(productKey))
                {
                    _waitingPurchaseProductkeyList.Add(productKey);
                }
                RequestInit();
            }
            else
            {
                // After initialization the key is added even if it is already queued, so the same
                // key can appear more than once.
                _waitingPurchaseProductkeyList.Add(productKey);
                RequestPurchasing();
            }
        }

        /// <summary>
        /// 消耗产品,发放奖励
        /// </summary>
        /// <param name="productKey"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        protected virtual bool DoConsumeProduct(int productKey, PurchaseEventArgs e)
        {
            // The base returns false, which leaves every validated purchase Pending; a subclass
            // grants the reward and returns true to complete it.
            return false;
        }

        /// <summary>
        /// 商品购买操作接口
        /// </summary>
        private void RequestPurchasing()
        {
            if (_inPurchasingProductDef == null)
            {
                if (_waitingPurchaseProductkeyList.Count > 0)
                {
                    // The head is read, not removed; ProcessPurchase or OnPurchaseFailed removes
                    // it once the store answers.
                    int productKey = _waitingPurchaseProductkeyList[0];

                    ProductDefinition productDef = null;

                    Product product = null;
                    if (_key2ProductDefinitionDict.TryGetValue(productKey, out productDef))
                    {
                        product = _storeController.products.WithStoreSpecificID(productDef.storeSpecificId);
                    }
                    else
                    {
                        Debug.LogError("无法找到 " + productKey + " 的可购买商品配置!");
                    }

                    // A key missing from the dictionary also leaves product null and falls into
                    // the else branch, which logs again and drops the entry.
                    if (product != null)
                    {
                        if (product.availableToPurchase)
                        {
                            _inPurchasingProductDef = productDef;
                            _storeController.InitiatePurchase(product);
                        }
                        else
                        {
                            Debug.LogError("商品 " + productDef.id + " 当前处于" + "不可购买状态!");
                            _waitingPurchaseProductkeyList.RemoveAt(0);
                            // The recursion skips unusable heads until one purchase starts or the
                            // queue is empty.
                            RequestPurchasing();
                        }
                    }
                    else
                    {
                        Debug.LogError("无法找到 " + productKey + " 的可购买商品配置!");
                        _waitingPurchaseProductkeyList.RemoveAt(0);
                        RequestPurchasing();
                    }
                }
            }
            else
            {
                // The request stays queued, and the next call after the in-flight purchase clears
                // will pick it up.
                Debug.LogError("上一笔订单正在进行,本次请求进入排队……");
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _extensionProvider = extensions;
            _inited = true;
            _initing = false;
            if (onInitialized != null)
            {
                onInitialized(true);
            }
            if (V.logEnable) Debug.Log("Unity IAP初始化成功!");
            // Starts the requests that were queued before the store was ready.
            RequestPurchasing();
        }


        /// <summary>
        /// ios特有的 请求恢复该笔购买交易
        /// </summary>
        public void RequestRestoreTransactions()
        {
            if (_inited)
            {
                // Uses the Apple extension; the result arrives through RestoreTransactionsCallBack
                // and the onRestoreTransactions event.
                _extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(RestoreTransactionsCallBack);
            }
        }

        /// <summary>
        /// ios特有的 恢复交易回调
        /// </summary>
        /// <param name="success"></param>
        private void RestoreTransactionsCallBack(bool success)
        {
            if (onRestoreTransactions != null)
            {
                onRestoreTransactions(success);
            }
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _storeController = null;
            _extensionProvider = null;
            _inited = false;
            _initing = false;
            if (onInitialized != null)
            {
                onInitialized(false);
            }
            Debug.LogError("Unity IAP初始化失败 " + error + ", 将在1秒后自动尝试再次初始化……");
            // Schedules a deferred retry through the callback module; the queue is kept, so queued
            // keys run once a later initialization succeeds.
            V.CallBackModule().AddCallBack(1, delegate (object[] args)
             {
                 // Skips the retry if another request has already finished or started
                 // initialization meanwhile.
                 if ((!_inited) && (!_initing))
                 {
                     RequestInit();
                 }
             });
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            if (_inPurchasingProductDef != null)
            {
                // Only a failure for the in-flight product releases the lock; a failure for
                // another product leaves it set.
                if (_inPurchasingProductDef.id == i.definition.id)
                {
                    Debug.LogError("商品 " + i.definition.id + " 购买失败,error " + p);
                    int key = 0;
                    // Recovers the key from the definition ID, for example "1001" gives 1001;
                    // List.Remove drops only the first matching entry.
                    if (int.TryParse(_inPurchasingProductDef.id, out key))
                    {
                        _waitingPurchaseProductkeyList.Remove(key);
                    }
                    else
                    {
                        Debug.LogError("异常,无法解析的商品ID " + _inPurchasingProductDef.id);
                    }

                    _inPurchasingProductDef = null;
                }
                else
                {
                    Debug.LogError("商品 " + i.definition.id + " 购买失败,没有请求的交易哦! error " + p);
                }

                // Raised whenever something is in flight, even for a mismatched product; the key
                // again comes from int.Parse of the failed product's ID.
                if (onPurchaseResult != null)
                {
                    onPurchaseResult(false, int.Parse(i.definition.id), p);
                }
                // Moves on to the next queued key; after a mismatch the lock is still held, so
                // this call only logs.
                RequestPurchasing();
            }
            else
            {
                Debug.LogError("商品 " + i.definition.id + " 购买失败,没有请求的交易哦! error " + p);
            }
        }

        /// <summary>
        /// Returns Complete only when the receipt validates, every product in it is known, and
        /// DoConsumeProduct succeeds; a null event, an unknown product or a failed consume all
        /// return Pending.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            if (e != null)
            {
                bool result = true;

                List<string> g_TransactionIDs = new List<string>();
                List<string> g_PurchasedDates = new List<string>();

                // Builds a validator on each call from the Google Play and Apple tangle data and
                // the running app's identifier.
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
                try
                {
                    // On Google Play, result has a single product ID.
                    // On Apple stores, receipts contain multiple products.
                    var results = validator.Validate(e.purchasedProduct.receipt);
                    ProductDefinition productDef = null;
                    foreach (IPurchaseReceipt productReceipt in results)
                    {
                        if (_nativeAppStoreID2ProductDefinitionDict.TryGetValue(productReceipt.productID, out productDef))
                        {
                            if (productDef.type == ProductType.Consumable)
                            {
                                // A consumable whose transaction ID already exists as a
                                // PlayerPrefs key is rejected by throwing; only
                                // IAPSecurityException is caught, so this exception leaves the
                                // method without returning a result.
                                if (PlayerPrefs.HasKey(productReceipt.transactionID))
                                {
                                    result = false;
                                    throw new Exception("疑似重复订单,作弊……");
                                }
                            }
                        }
                        else
                        {
                            // One unknown product stops the loop and makes the whole purchase
                            // Pending.
                            result = false;
                            Debug.LogError("不存在的商品ID," + productReceipt.productID);
                            break;
                        }

                        g_PurchasedDates.Add(productReceipt.purchaseDate.ToShortDateString());
                        g_TransactionIDs.Add(productReceipt.transactionID);
                    }
                }
                catch (IAPSecurityException)
                {
                    result = false;
                    // A failed signature check is rethrown as a plain Exception, so
                    // ProcessPurchase returns no result.
                    throw new Exception("Unity支付验证失败,作弊……");
                }

                if (result)
                {
                    // Releases the lock only when the delivered product is the one requested, so
                    // restored or late transactions for other products leave it set.
                    if (_inPurchasingProductDef != null)
                    {
                        if (_inPurchasingProductDef.id == e.purchasedProduct.definition.id)
                            _inPurchasingProductDef = null;
                    }

                    //说明通过了安全认证,在付款完成前,ProcessPurchase会被一直调用,知道返回消耗及完成交易PurchaseProcessingResult.Complete
                    int productKey = int.Parse(e.purchasedProduct.definition.id);
                    // Drops the key from the queue on validation alone, before consuming, so a
                    // failed consume is not requested again.
                    _waitingPurchaseProductkeyList.Remove(productKey);

                    if (V.logEnable) Debug.Log("商品 " + productKey + " 购买成功,请求处理……");
                    if (DoConsumeProduct(productKey, e))
                    {
                        if (V.logEnable) Debug.Log("商品 " + productKey + " 购买成功,处理成功,订单顺利完成.");
                        if (onPurchaseResult != null)
                        {
                            onPurchaseResult(true, productKey, PurchaseFailureReason.Unknown);
                        }
                        return PurchaseProcessingResult.Complete;
                    }
                    else
                    {
                        // The method falls through to Pending, so the store keeps the transaction
                        // and delivers it again later.
                        if (V.logEnable) Debug.Log("商品 " + productKey + " 购买成功,处理失败,下一次游戏启动将会执行处理请求……");
                    }
                }
            }

            return PurchaseProcessingResult.Pending;
        }
    }
}
