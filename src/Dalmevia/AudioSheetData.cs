/*
 * Defines a serializable sound row of a byte type code, string parameters, float timings and int
 * counts, plus its sheet type.
 */
using System;
using System.Collections.Generic;

namespace Dalmevia
{
    [Serializable]
    public class AudioRowData : VRowData
    {
        /// <summary>
        /// Declared as byte, so stored values are limited to 0 through 255.
        /// </summary>
        public byte soundType;
        public List<string> typeParams;
        public float delayTime;
        public float fadeInTime;
        public float fadeOutTime;
        public float volume;
        public int loopCount;
        public float interval;
        public int random;
        public string path;
    }

    public class AudioSheetData : VSheetData<AudioRowData> { }
}
