/*
 * Defines a serializable row with two string fields per entry, plus its sheet type.
 */
using System;

namespace Dalmevia
{
    [Serializable]
    public class TextRowData : VRowData
    {
        public string chinese;
        public string english;
    }

    public class TextSheetData : VSheetData<TextRowData> { }
}
