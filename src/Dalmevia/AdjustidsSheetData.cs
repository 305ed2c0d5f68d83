/*
 * Defines a serializable row of an int, an int list and two strings, plus the sheet type built on
 * that row.
 */
using System;
using System.Collections.Generic;

namespace Dalmevia
{
    [Serializable]
    public class AdjustidsRowData : VRowData
    {
        public int type;
        public List<int> data;
        public string ids;
        public string id_ios;
    }

    public class AdjustidsSheetData : VSheetData<AdjustidsRowData> { }
}
