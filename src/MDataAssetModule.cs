/*
 * Builds and caches lookup data from config sheets. This covers stage segments sorted by key,
 * level rows up to sort index 2000, a level-data version string, ball rewards, block-manager
 * attributes and block colors. It also keeps per-level failure counts in the archive's RepeatTime
 * array. Each list or dictionary is filled on first use and kept for the module's life, so sheet
 * rows are read only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

public class MDataAssetModule :VModule
{

    /// <summary>
    /// Keys of ball rows whose rewardType is 1. The list is filled on the first Easy2VerifyReward
    /// call.
    /// </summary>
    private List<int> ohterGifts = new List<int>();

    public string _levelRowDataVerson = string.Empty;

    List<StagesplitRowData> _stageSplitList;

    /// <summary>
    /// Sorted ascending by key. The segment lookup below compares beginIndex and endIndex in this
    /// order, so segments sorted by key must also run in ascending index ranges.
    /// </summary>
    public List<StagesplitRowData> StageSplitList
    {
        get
        {
            if (_stageSplitList == null)
            {
                _stageSplitList = new List<StagesplitRowData>();
                StagesplitSheetData splitSheetData = V.SheetData<StagesplitSheetData>(string.Empty);
                foreach (var rowData in splitSheetData.key2RowDataDict.Values)
                {
                    _stageSplitList.Add(rowData);
                }

                _stageSplitList.Sort(delegate (StagesplitRowData x, StagesplitRowData y)
                {
                    return x.key.CompareTo(y.key);
                });
            }

            return _stageSplitList;
        }
    }
    
    /// <summary>
    /// 获取关卡分段RowData，通过关卡的SortIndex
    /// </summary>
    public int GetStageSplitRowDataByIndex(int index, out StagesplitRowData result)
    {
        // The first segment and index 0 are the defaults, and they are returned when no segment
        // holds the index. At least five segments are needed, since positions 4 and Count-5 are
        // read directly.
        result = StageSplitList[0];
        int returnIndex = 0;
        // Indices inside the first five or the last five segments are found by a short linear
        // scan.
        if (index <= StageSplitList[4].endIndex)
        {
            for (int i = 0; i <= 4; i++)
            {
                if (index >= StageSplitList[i].beginIndex && index <= StageSplitList[i].endIndex)
                {
                    result = StageSplitList[i];
                    returnIndex = i;
                    break;
                }
            }
        }
        else if (index >= StageSplitList[StageSplitList.Count - 5].beginIndex)
        {
            for (int i = StageSplitList.Count - 5; i <= StageSplitList.Count - 1; i++)
            {
                if (index >= StageSplitList[i].beginIndex && index <= StageSplitList[i].endIndex)
                {
                    result = StageSplitList[i];
                    returnIndex = i;
                    break;
                }
            }
        }
        else
        {
            // Indices between the two ends narrow a start/end window by comparing against segment
            // end indices. forSafe counts the passes taken.
            int start = 0;
            int end = StageSplitList.Count;

            int middle = (end - start) / 2;
            //防止意外出现的情况 对数次的计算
            int forSafe = StageSplitList.Count;
            do
            {
                if (index > StageSplitList[middle].endIndex)
                {
                    start = middle;
                    middle = (end - start) / 2;
                }
                else
                {
                    end = middle;
                    middle = (end - start) / 2;
                }
                forSafe -= 1;
            } while (end - start < 3 || forSafe <= 0);

            // Scans the window for the segment whose begin and end bound the index.
            for (int i = start; i <= end; i++)
            {
                if (index >= StageSplitList[i].beginIndex && index <= StageSplitList[i].endIndex)
                {
                    result = StageSplitList[i];
                    returnIndex = i;
                    break;
                }
            }

            Debug.Log("计算次数 = " + (StageSplitList.Count - forSafe));
        }

        return returnIndex;
    }


    /// <summary>
    /// Read once from level-sheet row 9999, with every "V" removed from typeConfig, so "V12"
    /// becomes "12". An empty typeConfig yields "fail2Update", and a missing row yields "0".
    /// </summary>
    public string levelRowDataVerson
    {
        get
        {
            if (_levelRowDataVerson == string.Empty)
            {
                LevelInfoSheetData levelInfoSheetData = V.Pool<VSheetDataPool>().GetSheet<LevelInfoSheetData>(string.Empty);
                LevelInfoRowData rowData;
                if (levelInfoSheetData.key2RowDataDict.TryGetValue(9999, out rowData))
                {
                    if (string.IsNullOrEmpty(rowData.typeConfig) == false)
                    {
                        _levelRowDataVerson = rowData.typeConfig.Replace("V", string.Empty);
                    }
                    else
                    {
                        _levelRowDataVerson = "fail2Update";
                    }
                    Debug.Log("<color=red>_levelRowDataVerson = " + _levelRowDataVerson + "</color>");
                }
                else
                {
                    _levelRowDataVerson = "0";
                }
            }
            return _levelRowDataVerson;
        }
    }

    #region 关卡列表初始化

    List<LevelInfoRowData> _levelInfoDataList;

    /// <summary>
    /// Collects non-null rows with sortIndex up to 2000, stops after 2000 are taken, then sorts
    /// them by sortIndex. MTask.GoToAction reads entry sortIndex-1, which matches the row only when
    /// sort indices run from 1 without gaps.
    /// </summary>
    public List<LevelInfoRowData> levelInfoDataList
    {
        get
        {
            if (_levelInfoDataList == null)
            {
                _levelInfoDataList = new List<LevelInfoRowData>();
                int realCount = 0;

                LevelInfoSheetData levelInfoSheetData = V.Pool<VSheetDataPool>().GetSheet<LevelInfoSheetData>(string.Empty);

                foreach (LevelInfoRowData rowData in levelInfoSheetData.key2RowDataDict.Values)
                {
                    if (rowData != null)
                    {
                        if (rowData.sortIndex <= 2000)
                        {
                            _levelInfoDataList.Add(rowData);
                            realCount++;
                        }

                        if (realCount == 2000)
                        {
                            Debug.Log(string.Format("<color=green>{0}</color>", "关卡初始化成功"));

                            break;
                        }
                    }
                }
                //排序
                _levelInfoDataList.Sort(delegate (LevelInfoRowData x, LevelInfoRowData y)
                {
                    return x.sortIndex.CompareTo(y.sortIndex);
                });
            }

            return _levelInfoDataList;
        }
    }

    #endregion

    /// <summary>
    /// RepeatTime holds pairs of [level + 10000, failure count]. A level with no pair takes the
    /// even slot with the smallest marker, such as a cleared 0 pair. For example, failing level 7
    /// writes 10007 and then 1; failing it again raises the count to 2.
    /// </summary>
    public void Deal2RepeatCheckForFailed(int failIndex)
    {
        var repeatTime = V.Module<MArchiveModule>().RepeatTime;
        int index = Array.IndexOf(repeatTime, failIndex + 10000);
        if (index == -1)
        {
            int minIndex = GetMinIndexInArray(repeatTime);
            repeatTime[minIndex] = failIndex + 10000;
            repeatTime[minIndex + 1] = 1;
            Debug.Log("当前关卡并没有失败的记录,增加失败记录");
        }
        else
        {
            repeatTime[index + 1]++;
            Debug.Log("当前关卡存在失败的记录,失败记录加一");
        }
        V.Module<MArchiveModule>().RepeatTime = repeatTime;
    }

    /// <summary>
    /// Zeroing both slots frees the pair. GetMinIndexInArray then picks it first, because 0 is
    /// below every marker.
    /// </summary>
    public void Deal2RepeatCheckForFinished(int finishIndex)
    {
        var repeatTime = V.Module<MArchiveModule>().RepeatTime;
        int index = Array.IndexOf(repeatTime, finishIndex + 10000);
        if (index == -1)
        {
            Debug.Log("当前关卡并没有失败的记录。");


        }
        else
        {
            Debug.Log("当前关卡成功通关，清除失败的记录。");
            repeatTime[index] = 0;
            repeatTime[index + 1] = 0;
        }
        V.Module<MArchiveModule>().RepeatTime = repeatTime;

    }

    /// <summary>
    /// Returns the stored failure count for the level, or -1 when it has no pair.
    /// </summary>
    public int PlayerRepeatSameKeyTrack(int presentIndex)
    {
        var repeatTime = V.Module<MArchiveModule>().RepeatTime;
        int index = Array.IndexOf(repeatTime, presentIndex + 10000);
        if (index != -1)
        {
            return repeatTime[index + 1];
        }
        else
        {
            Debug.Log("当前关卡失败次数未超过预期，不进行处理。");
            return -1;
        }
    }

    /// <summary>
    /// Only even positions, which hold the markers, are compared, and ties keep the earliest pair.
    /// For example, [10003,2,0,0,10005,1] gives 2. An empty array throws on the first read.
    /// </summary>
    private int GetMinIndexInArray(int[] intArray)
    {
        int index = 0;

        int tempValue = intArray[0];
        for (int i = 0; i < intArray.Length; i += 2)
        {
            if (intArray[i] < tempValue)
            {
                tempValue = intArray[i];
                index = i;
            }
        }
        return index;
    }

    /// <summary>
    /// The reward is the requested ball while it is still locked. If it is unlocked, the reward is
    /// the first rewardType-1 ball that is still locked. If all of those are unlocked, the reward
    /// becomes coins equal to the last checked ball's price. The method always returns true.
    /// </summary>
    public bool Easy2VerifyReward(int key, out int reward, out EGiftType type)
    {
        if (ohterGifts.Count == 0)
        {
            var sheetData = V.Pool<VSheetDataPool>().GetSheet<BallSheetData>(string.Empty);
            foreach (var rowData in sheetData.key2RowDataDict.Values)
            {
                if (rowData.rewardType == 1)
                {
                    ohterGifts.Add(rowData.key);
                }
            }
        }

        bool isPurhcase = true;
        if (!V.ArchiveModule<MArchiveModule>().IsUnlockedBall(key))
        {
            isPurhcase = false;
        }

        if (isPurhcase)
        {
            for (int i = 0, imax = ohterGifts.Count; i < imax; i++)
            {
                key = ohterGifts[i];

                if (!V.ArchiveModule<MArchiveModule>().IsUnlockedBall(key))
                {
                    isPurhcase = false;
                    break;
                }
            }
        }
        if (isPurhcase)
        {
            // A negative value marks a coin reward. For example, a price of 200 gives -200, which
            // below becomes Coin with a reward of 200.
            key = -V.Pool<VSheetDataPool>().GetSheet<BallSheetData>(string.Empty).GetRowData(key).price;
        }
        reward = key;
        if (reward > 0)
        {
            type = EGiftType.Ball;
        }
        else
        {
            type = EGiftType.Coin;
            reward = Mathf.Abs(reward);
        }

        return true;
    }
    #region 服务于sceneBlockMgr的数据初始化

    /// <summary>
    /// Attributes are stored per block-manager type, so a later add for the same type replaces the
    /// earlier entry.
    /// </summary>
    Dictionary<BlockMgrType, StageMgrArrtibute> _blockMgrAttrDic = new Dictionary<BlockMgrType, StageMgrArrtibute>();

    /// <summary>
    /// 将一个blockMgr的实例的所有属性按BlockMgrType存在字典中，用于初始化
    /// </summary>
    public void AddBlockMgrAttrInDic(BlockMgrType t, StageMgrArrtibute arrtibute)
    {
        if (_blockMgrAttrDic.ContainsKey(t))
        {
            Debug.LogWarning("已经存在属性，将覆盖旧属性，使用新属性");
            _blockMgrAttrDic[t] = arrtibute;
        }
        else
        {
            _blockMgrAttrDic.Add(t, arrtibute);
        }
    }

    /// <summary>
    /// Returns false both when the type is missing and when a null was stored for it.
    /// </summary>
    public bool Try2GetAttrInDic(BlockMgrType t, out StageMgrArrtibute arrtibute)
    {
        if (_blockMgrAttrDic.ContainsKey(t))
        {
            if (_blockMgrAttrDic[t] == null)
            {
                arrtibute = null;
                return false;
            }

            arrtibute = _blockMgrAttrDic[t];
            return true;
        }
        arrtibute = null;
        return false;
    }

    #endregion

    Dictionary<int, Color> _range2ColorDict = new Dictionary<int, Color>();
    List<int> _rangeList = new List<int>();
    List<int> _contentList = new List<int>();

    /// <summary>
    /// A block's color by its number against the highest number on the board: each color sheet
    /// row's range is an upper bound on the scale of the largest range (ranges 10 to 100 read as
    /// percent), and the smallest range reached gives the color.
    /// </summary>
    public Color GetColor(int number, int highestNum)
    {
        // The sheet is loaded once. When rows repeat a range, the last row's color wins, while the
        // range is listed only once.
        if (_rangeList.Count == 0)
        {
            foreach (ColorRowData rowData in V.SheetData<ColorSheetData>(string.Empty).rows)
            {
                _range2ColorDict[rowData.range] = rowData.color;
                if (!_rangeList.Contains(rowData.range))
                {
                    _rangeList.Add(rowData.range);
                }
            }
            _rangeList.Sort();
        }

        int maxRange = _rangeList[_rangeList.Count - 1];
        // Integer scaling. With ranges 10, 50 and 100 and highestNum 40, number 15 gives 15*100/40
        // = 37, so range 50's color is chosen. A highestNum of 0 or less maps straight to the top
        // range.
        int value = highestNum > 0 ? number * maxRange / highestNum : maxRange;
        for (int i = 0; i < _rangeList.Count; i++)
        {
            if (value <= _rangeList[i])
            {
                return _range2ColorDict[_rangeList[i]];
            }
        }
        // Reached when number is above highestNum, so the value exceeds every range.
        return _range2ColorDict[maxRange];
    }
}
