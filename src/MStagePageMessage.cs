/*
 * Wraps the fixed array of stage splits for one stage page, null slots included.
 */
using UnityEngine;
using Dalmevia;

public class MStagePageMessage
{
    StagesplitRowData[] _stagesplitRowDatas;

    public MStagePageMessage(StagesplitRowData[] datas)
    {
        _stagesplitRowDatas = datas;
    }

    public StagesplitRowData[] SplitDatas {get { return _stagesplitRowDatas; } }
}
