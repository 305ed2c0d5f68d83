/*
 * Defines a serializable row of three int fields and a string tasktype, plus its sheet type.
 */
using System;

namespace Dalmevia
{
    [Serializable]
    public class TaskRowData : VRowData
    {
        public int describe;
        public string tasktype;
        public int reward;
        public int requirement;
    }

    public class TaskSheetData : VSheetData<TaskRowData> { }
}
