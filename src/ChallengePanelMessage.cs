/*
 * Copies the level rows covered by one stage split from the data module into a list that
 * LevelInfoDataList exposes.
 */
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

public class ChallengePanelMessage
{
    // --- Fields ---
    List<LevelInfoRowData> _levelInfoDataList; 

    // --- Methods ---

    public ChallengePanelMessage(StagesplitRowData stageSplit)
    {
        // beginIndex and endIndex are one-based and inclusive, so begin 8 and end 14 copy list
        // entries 7 to 13.
        _levelInfoDataList = new List<LevelInfoRowData>();
        MDataAssetModule dataModule = MM.MDataAssetModule();

        //Create level info for component using
        for (int i = stageSplit.beginIndex - 1; i < stageSplit.endIndex; i++)
        {
            _levelInfoDataList.Add(dataModule.levelInfoDataList[i]);
        }
    }

    // --- Propertys ---
    public List<LevelInfoRowData> LevelInfoDataList { get { return _levelInfoDataList; } }
}
