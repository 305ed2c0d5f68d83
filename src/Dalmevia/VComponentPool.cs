/*
 * A "Component" pool with only the base multi-instance behaviour.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VComponentPool : VMultInstancePool
    {
       
        public VComponentPool()
            : base("Component")
        { 
        }
    }

}
