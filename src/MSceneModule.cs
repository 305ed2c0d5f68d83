/*
 * Registers GamingScene with the scene module after base initialisation.
 */
using Dalmevia;

public class MSceneModule : VSceneModule
{
	public override void Initialize()
	{
		base.Initialize();
		AddLogic<GamingScene>(true);
	}
}
