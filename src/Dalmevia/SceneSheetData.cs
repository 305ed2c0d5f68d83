/*
 * Defines a serializable scene row of int settings, a float gap, a Vector2 size, content limits
 * and a path, plus its sheet type.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    [Serializable]
    public class SceneRowData : VRowData
    {
        public int levelSort;
        public int gameType;
        public float sideGap;
        /// <summary>
        /// Vector2 holds two floats, so both components of this size are floats.
        /// </summary>
        public Vector2 blockSize;
        public int maxContentRow;
        public int maxContentColumn;
        public string scenePath;
        public int music;
    }

    public class SceneSheetData : VSheetData<SceneRowData> { }
}
