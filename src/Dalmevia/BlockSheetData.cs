/*
 * Defines a serializable row of one resource path and three int fields, and the sheet type for
 * such rows.
 */
using System;

namespace Dalmevia
{
    [Serializable]
    public class BlockRowData : VRowData
    {
        public string resPath;
        public int hiteffect;
        public int hitaudio;
        public int deadLine;
    }

    public class BlockSheetData : VSheetData<BlockRowData> { }
}
