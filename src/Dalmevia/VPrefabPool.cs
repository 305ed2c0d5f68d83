/*
 * Pool derived from VMultInstancePool, registered under the name "Prefab", adding nothing else.
 */
using UnityEngine;
namespace Dalmevia
{
    public class VPrefabPool : VMultInstancePool
    {
        public VPrefabPool()
            : base("Prefab")
        {
            
        }
    }
}
