/*
 * Extends the game scene loader's preloading. After the base step it warms the pools for every
 * block type and then for a fixed set of effect keys.
 */
using Dalmevia;

public class GamingSceneLoader : GameSceneLoader
{
	protected override void LoadOtherAssets()
	{
		// The base step runs first, so panels and shared audio are queued before block assets.
		base.LoadOtherAssets();
		BlockSheetData blockSheetData = V.Pool<VSheetDataPool>().GetSheet<BlockSheetData>();
		// Each block row gets ten prefab instances, plus one instance of its hit effect and its
		// hit audio when those sheet rows exist. Missing rows are skipped.
		foreach (BlockRowData value in blockSheetData.key2RowDataDict.Values)
		{
			V.Pool<VPrefabPool>().PreInstances(value.resPath, 10u, null);
			EffectRowData rowData = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(value.hiteffect);
			if (rowData != null)
			{
				V.Pool<VEffectPool>().PreInstances(rowData.resPath, 1u, null);
			}
			AudioRowData rowData2 = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(value.hitaudio);
			if (rowData2 != null)
			{
				V.Pool<VAudioPool>().LoadAsset(rowData2.path, null, new object[0]);
			}
		}
		// Each listed effect key is preinstanced once, and only if its row is found.
		EffectRowData rowData3 = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(10009);
		if (rowData3 != null)
		{
			V.Pool<VEffectPool>().PreInstances(rowData3.resPath, 1u, null);
		}
		rowData3 = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(10008);
		if (rowData3 != null)
		{
			V.Pool<VEffectPool>().PreInstances(rowData3.resPath, 1u, null);
		}
		rowData3 = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(10007);
		if (rowData3 != null)
		{
			V.Pool<VEffectPool>().PreInstances(rowData3.resPath, 1u, null);
		}
		rowData3 = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(10006);
		if (rowData3 != null)
		{
			V.Pool<VEffectPool>().PreInstances(rowData3.resPath, 1u, null);
		}
		rowData3 = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(10005);
		if (rowData3 != null)
		{
			V.Pool<VEffectPool>().PreInstances(rowData3.resPath, 1u, null);
		}
		rowData3 = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(10003);
		if (rowData3 != null)
		{
			V.Pool<VEffectPool>().PreInstances(rowData3.resPath, 1u, null);
		}
		rowData3 = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(10010);
		if (rowData3 != null)
		{
			V.Pool<VEffectPool>().PreInstances(rowData3.resPath, 1u, null);
		}
		rowData3 = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(10010);
		if (rowData3 != null)
		{
			V.Pool<VEffectPool>().PreInstances(rowData3.resPath, 1u, null);
		}
	}
}
