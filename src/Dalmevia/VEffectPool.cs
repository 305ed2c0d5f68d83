/*
 * An "Effect" pool with only the base multi-instance behaviour.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VEffectPool : VMultInstancePool
    {
       
        public VEffectPool()
            : base("Effect")
        { 
        }
    }

}
