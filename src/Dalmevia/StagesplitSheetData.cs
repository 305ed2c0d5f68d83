/*
 * Defines a serializable row holding a begin index and an end index, plus its sheet type.
 */
using System;

namespace Dalmevia
{
    [Serializable]
    public class StagesplitRowData : VRowData
    {
        public int beginIndex;
        public int endIndex;
    }

    public class StagesplitSheetData : VSheetData<StagesplitRowData> { }
}
