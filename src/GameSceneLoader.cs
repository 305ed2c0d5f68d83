/// <summary>
/// Queues preloads for six game UI panels and, when audio sheet row 10003 exists, loads that audio
/// asset before the base loader's own asset step; GamingSceneLoader builds on this.
/// </summary>
public class GameSceneLoader : Dalmevia.VSceneLoader
{
	protected override void LoadOtherAssets()
	{
		V.UIModule().GetPanel<MHomePanel>().PreLoad(null, new object[0]);
		V.UIModule().GetPanel<MGamePanel>().PreLoad(null, new object[0]);
		V.UIModule().GetPanel<MShopPanel>().PreLoad(null, new object[0]);
		V.UIModule().GetPanel<MStagePanel>().PreLoad(null, new object[0]);
		V.UIModule().GetPanel<MChallengePanel>().PreLoad(null, new object[0]);
		V.UIModule().GetPanel<MGameStartPanel>().PreLoad(null, new object[0]);
		Dalmevia.AudioRowData rowData = V.Pool<Dalmevia.VSheetDataPool>().GetSheet<Dalmevia.AudioSheetData>().GetRowData(10003);
		if (rowData != null)
		{
			V.Pool<Dalmevia.VAudioPool>().LoadAsset(rowData.path, null, new object[0]);
		}
		base.LoadOtherAssets();
	}
}
