/*
 * Asset caching state that reads bundles from the configured server root. In Force_Update mode it
 * raises the retry limit to 999999999, so failed bundles keep being requeued; otherwise it keeps
 * the base limit of 3.
 */
namespace Dalmevia
{
    using UnityEngine;

    public sealed class VCDNAssetsCacheState : VAssetsCacheState
    {
        public VCDNAssetsCacheState(VGameMachine machine) : base(machine)
        {

        }
        protected override string _assets_root
        {
            get
            {
                return VEntry.instance.config.server_asset_root_path;
            }
        }

        protected override int _retry_max_count
        {
            get
            {
                if (VEntry.instance.config.assets_update_mode == EUpdateMode.Force_Update)
                {
                    return 999999999;
                }

                return base._retry_max_count;
            }
        }
    }
}
