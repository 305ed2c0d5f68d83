/*
 * Holds one due callback with its arguments and a fired flag.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VCallBackEvent
    {
        public RegisterEvent eventFunc;
        public object[] eventArgs;
        public bool isComplete;
    }
}
