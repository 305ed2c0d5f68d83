using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

public partial class BaseStageBlockMgr
{
    /// <summary>
    /// Sends Adjust the event of each adjust sheet row whose data lists the unlocked level count
    /// (token ids, id_ios on iOS), once per level: the levels sent are kept under
    /// AdjustEventRecord.
    /// </summary>
    private void AdjustUnLockLevel()
    {
        MArchiveModule archive = V.ArchiveModule<MArchiveModule>();
        int level = archive.UnlockedStageCount;
        List<int> record = archive.GetData<List<int>>(new List<int>(), MTag.AdjustEventRecord);
        if (record.Contains(level))
        {
            return;
        }
        foreach (AdjustidsRowData rowData in adjustidsSheetData.rows)
        {
            if (rowData.data.Contains(level))
            {
                LorrofenSDK.Instance.AdjustEvent(Application.platform == RuntimePlatform.IPhonePlayer ? rowData.id_ios : rowData.ids);
            }
        }
        record.Add(level);
        archive.SaveData<List<int>>(record, MTag.AdjustEventRecord);
    }
}
