/*
 * Defines a serializable product row of int shop fields and string token and store fields, plus
 * its sheet type. The token strings come in pairs, one ending in _ios and one without that suffix.
 */
using System;

namespace Dalmevia
{
    [Serializable]
    public class ProductRowData : VRowData
    {
        /// <summary>
        /// nameInShop is an int, unlike the string fields at the end of the row.
        /// </summary>
        public int nameInShop;
        public string adjustClickToken_ios;
        public string adjusttoken_ios;
        public string adjustClickToken;
        public string adjusttoken;
        public int productGameType;
        public int productSort;
        public int productNMoney;
        public int productCount;
        public int productTag;
        public int productSale;
        public int productType;
        public string googleplay;
        public string appleappstore;
    }

    public class ProductSheetData : VSheetData<ProductRowData> { }
}
