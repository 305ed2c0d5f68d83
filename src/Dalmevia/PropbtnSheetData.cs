/*
 * Defines a serializable row with a Vector2 field, int price fields and a string picname, plus its
 * sheet type.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    [Serializable]
    public class PropbtnRowData : VRowData
    {
        public Vector2 anrposition;
        public int price;
        public int property;
        public string picname;
        public int picdecr;
    }

    public class PropbtnSheetData : VSheetData<PropbtnRowData> { }
}
