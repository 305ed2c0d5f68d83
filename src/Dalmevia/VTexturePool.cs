/*
 * Pool derived from VNoneInstancePool, registered under the name "Texture", adding nothing else.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VTexturePool : VNoneInstancePool
    {
        public VTexturePool()
            : base("Texture")
        {
            
        }
    }
}
