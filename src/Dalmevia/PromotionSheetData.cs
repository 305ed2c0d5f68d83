/*
 * Defines a serializable promotion row of int settings, three int lists and two price strings,
 * plus its sheet type.
 */
using System;
using System.Collections.Generic;

namespace Dalmevia
{
    [Serializable]
    public class PromotionRowData : VRowData
    {
        public int title;
        public int priceType;
        public int showChance;
        public List<int> showCParams;
        public int showType;
        public int sortIndex;
        public int pruductID;
        /// <summary>
        /// goods and goodsnum are separate lists, and nothing in this class keeps their lengths
        /// equal, so code that walks them together should check both counts.
        /// </summary>
        public List<int> goods;
        public List<int> goodsnum;
        public int mainGood;
        /// <summary>
        /// Both prices are strings here, while saleStr is an int.
        /// </summary>
        public string normalPrice;
        public string payPrice;
        public int saleStr;
    }

    public class PromotionSheetData : VSheetData<PromotionRowData> { }
}
