/*
 * Defines a serializable row pairing an int range with a Color32, plus its sheet type.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    [Serializable]
    public class ColorRowData : VRowData
    {
        public int range;
        /// <summary>
        /// Color32 keeps each channel as a byte from 0 to 255.
        /// </summary>
        public Color32 color;
    }

    public class ColorSheetData : VSheetData<ColorRowData> { }
}
