/*
 * Defines a serializable row of int counts, limits and a best score, with two config strings, plus
 * the sheet type that holds such rows.
 */
using System;

namespace Dalmevia
{
    [Serializable]
    public class LevelInfoRowData : VRowData
    {
        public int sortIndex;
        public int maxRows;
        public int blockCount;
        public int ballCount;
        public string typeConfig;
        public string numberConfig;
        public int bestScore;
    }

    public class LevelInfoSheetData : VSheetData<LevelInfoRowData> { }
}
