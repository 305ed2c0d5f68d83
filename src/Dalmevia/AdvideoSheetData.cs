/*
 * Defines a serializable row of int limits and lists of BaseIntList, plus the sheet type that
 * holds such rows.
 */
using System;
using System.Collections.Generic;

namespace Dalmevia
{
    [Serializable]
    public class AdvideoRowData : VRowData
    {
        public int Top4All;
        public int Top4Max;
        /// <summary>
        /// Entries here are BaseIntList objects, not plain ints, so these fields are lists of
        /// objects.
        /// </summary>
        public List<BaseIntList> Top4MaxProbList;
        public List<BaseIntList> After5ProbList;
        public int After5Max;
        public List<BaseIntList> SpecialMaxProbList;
    }

    public class AdvideoSheetData : VSheetData<AdvideoRowData> { }
}
