/*
 * Defines a serializable row of a resource path and three float time values, plus its sheet type.
 */
using System;

namespace Dalmevia
{
    [Serializable]
    public class EffectRowData : VRowData
    {
        public string resPath;
        public float delayTime;
        public float lastTime;
        public float originTime;
    }

    public class EffectSheetData : VSheetData<EffectRowData> { }
}
