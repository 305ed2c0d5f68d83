/*
 * State machine that runs the base setup on Initialize, then registers the pack cache, server
 * cache and loading states in that order.
 */
namespace Dalmevia
{
    public class VGameMachine : VStateMachine
    {
        public VGameMachine() { }

        public override void Initialize()
        {
            base.Initialize();
            RegistState(new VPackAssetsCacheState(this));
            RegistState(new VCDNAssetsCacheState(this));
            RegistState(new VLoadingState(this));
        }
    }
}
