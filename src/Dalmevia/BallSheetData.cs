/*
 * Defines a serializable row of string fields, int indexes, prices and ids, and one float size,
 * plus the sheet type built on that row.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    [Serializable]
    public class BallRowData : VRowData
    {
        public string resPath;
        public string newCol;
        public string ReboundCol;
        public string copyCol;
        public int specialIndex;
        public int shopIndex;
        public int rewardType;
        /// <summary>
        /// The only float field; every other numeric field in this row is an int.
        /// </summary>
        public float standSize;
        public int price;
        public int speed;
        public int hiteffect;
        public int shootsound;
        public int buysound;
    }

    public class BallSheetData : VSheetData<BallRowData> { }
}
