/*
 * Pool derived from VMultInstancePool, registered under the name "UIEffect", adding nothing else.
 */
using UnityEngine;
namespace Dalmevia
{
    public class VUIEffectPool : VMultInstancePool
    {
        public VUIEffectPool()
            : base("UIEffect")
        {
            
        }
    }
}
