/*
 * Scene load module whose constructor always supplies a new MLaunchLoader as the launch loader.
 */
using Dalmevia;

public class MSceneLoaderModule : VSceneLoadModule
{
	public MSceneLoaderModule(VLaunchLoader launchLoader_ = null)
		: base(new MLaunchLoader())
	{
	}
}
