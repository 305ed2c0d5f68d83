/*
 * Asset caching state that reads bundles from the configured pack root with the base retry limit.
 */
namespace Dalmevia
{
    using UnityEngine;
    public sealed class VPackAssetsCacheState : VAssetsCacheState
    {
        public VPackAssetsCacheState(VGameMachine machine) : base(machine)
        {

        }
        protected override string _assets_root
        {
            get
            {
                return VEntry.instance.config.pack_asset_root_path;
            }
        }
    }
}
