using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace Dalmevia
{
    public partial class VUnityIAP
    {
        /// <summary>
        /// Starts Unity IAP once at a time: every row of the product sheet becomes a product whose
        /// id is the row key, with the store id of the current store (googleplay on Google Play,
        /// appleappstore otherwise); OnInitialized or OnInitializeFailed ends it.
        /// </summary>
        public void RequestInit()
        {
            if (_inited || _initing)
            {
                return;
            }
            _initing = true;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(_currentAppStore));
            foreach (ProductRowData rowData in V.SheetData<ProductSheetData>().rows)
            {
                ProductType type = (ProductType)rowData.productType;
                string storeID = _currentAppStore == AppStore.GooglePlay ? rowData.googleplay : rowData.appleappstore;
                ProductDefinition productDef = new ProductDefinition(rowData.key.ToString(), storeID, type);

                _key2ProductDefinitionDict[rowData.key] = productDef;
                _nativeAppStoreID2ProductDefinitionDict[storeID] = productDef;
                if (!_productType2Key2ProductDefDict.ContainsKey(type))
                {
                    _productType2Key2ProductDefDict.Add(type, new Dictionary<int, ProductDefinition>());
                }
                _productType2Key2ProductDefDict[type][rowData.key] = productDef;

                builder.AddProduct(productDef.id, type, new IDs { { storeID, _currentAppStore.ToString() } });
            }
            UnityPurchasing.Initialize(this, builder);
        }
    }
}
