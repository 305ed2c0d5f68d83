/*
 * An "Audio" pool that inherits all of its single-asset caching unchanged.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VAudioPool : VNoneInstancePool
    {

        public VAudioPool()
            : base("Audio")
        { 
        }

    }
}
