/*
 * Pool derived from VMultInstancePool, registered under the name "Panel", adding nothing else.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VPanelPool : VMultInstancePool
    {
        public VPanelPool()
            : base("Panel")
        {

        }
    }
}
