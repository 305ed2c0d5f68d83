/*
 * Defines a serializable row of two int fields and the sheet type for it.
 */
using System;

namespace Dalmevia
{
    [Serializable]
    public class LoginFreeGiftRowData : VRowData
    {
        public int model;
        public int reward;
    }

    public class LoginFreeGiftSheetData : VSheetData<LoginFreeGiftRowData> { }
}
