/*
 * Adds launch-time preloads after the base launch step: four UGUI atlases named by their
 * EAtlasType values, pooled UI component instances, and then the setup of all tasks in
 * MTaskModule.
 */
using Dalmevia;

public class MLaunchLoader : VLaunchLoader
{
	protected override void LoadOtherAssets()
	{
		base.LoadOtherAssets();
		V.Pool<VAtlasPool>().PreloadUGUIAtlas(EAtlasType.Ball_Atlas.ToString());
		V.Pool<VAtlasPool>().PreloadUGUIAtlas(EAtlasType.Game_Atlas.ToString());
		V.Pool<VAtlasPool>().PreloadUGUIAtlas(EAtlasType.BgBox_Atlas.ToString());
		V.Pool<VAtlasPool>().PreloadUGUIAtlas(EAtlasType.OhterUI_Atlas.ToString());
		// Counts are how many instances are prepared: ten block info components, five task
		// components and one of each other kind.
		V.Pool<VComponentPool>().PreInstances(V.UIModule().GetUIAssetShortPath("block_info_component", EUIAsset.Component), 10u, null);
		V.Pool<VComponentPool>().PreInstances(V.UIModule().GetUIAssetShortPath("costcoins_component", EUIAsset.Component), 1u, null);
		V.Pool<VComponentPool>().PreInstances(V.UIModule().GetUIAssetShortPath("score_component", EUIAsset.Component), 1u, null);
		V.Pool<VComponentPool>().PreInstances(V.UIModule().GetUIAssetShortPath("item_icon_component", EUIAsset.Component), 1u, null);
		V.Pool<VComponentPool>().PreInstances(V.UIModule().GetUIAssetShortPath("task_comp", EUIAsset.Component), 5u, null);
		V.Pool<VComponentPool>().PreInstances(V.UIModule().GetUIAssetShortPath("limitsale_comp", EUIAsset.Component), 1u, null);
		VEntry.instance.GetModule<MTaskModule>().DoInitAllTask();
	}
}
