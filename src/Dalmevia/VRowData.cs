/*
 * Serializable table-row base with an int key; isValidString rejects null, empty and "0".
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    [Serializable]
    public class VRowData
    {
        public int key;

        public static bool isValidString(string str)
        {
            return !string.IsNullOrEmpty(str) && str != "0";
        }
    }
}
