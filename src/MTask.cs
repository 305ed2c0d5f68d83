/*
 * Base class for tasks. Each subclass passes a type string that keys its saved progress in the
 * archive. The save is a three-int array: progress, sub-task index into _taskList, and a spare
 * slot that MPassLevelTask uses for its level. ReFreshTaskInfo turns the save into _taskInfo, with
 * the row's requirement as the target. AddTaskProcess raises and saves progress, and
 * PlayerGotReward moves the saved sub-task index on. Claim checks compare that saved index with
 * the current row.
 */
using System;
using System.Collections.Generic;
using Dalmevia;

public abstract partial class MTask : VLogic
{
    private bool _isInited;

    protected Dalmevia.TaskRowData _preTaskData;

    protected readonly string _taskType = string.Empty;

    /// <summary>
    /// Placeholder with a target of 10 until the first refresh.
    /// </summary>
    protected MTaskInfo _taskInfo = new MTaskInfo(0, 0, 10, 0);

    /// <summary>
    /// Sub-task rows in order. Saved slot 1 indexes into this list.
    /// </summary>
    protected List<TaskRowData> _taskList = new List<TaskRowData>();

    public MTask(string taskType)
    {
        _taskType = taskType;
    }

    public bool IsInited
    {
        get
        {
            return _isInited;
        }
    }

    public virtual string describe
    {
        get
        {
            // Fills the row's text with the required amount.
            return string.Format(VTools.GetLanguageText(_preTaskData.describe), _taskInfo.animValue);
        }
    }

    public TaskRowData preTaskData
    {
        get
        {
            return _preTaskData;
        }
    }

    protected int[] GetTaskInfo()
    {
        // Any saved array whose length isn't 3 is padded or cut to 3 and saved back. For example,
        // [4,1] becomes [4,1,0]. Callers can then always index 0 to 2.
        int[] preValue = V.ArchiveModule<MArchiveModule>().GetTaskProgress(_taskType, new int[3]);
        if (preValue.Length != 3)
        {
            int[] temValue = new int[3];
            int length = preValue.Length > temValue.Length ? temValue.Length : preValue.Length;
            for (int i = 0; i < length; i++)
            {
                temValue[i] = preValue[i];
            }
            V.ArchiveModule<MArchiveModule>().SaveTaskProgress(_taskType, temValue);
            return temValue;
        }
        else
        {
            return preValue;
        }
    }

    /// <summary>
    /// Applies the same three-int normalization before saving, and always returns true.
    /// </summary>
    protected bool SetTaskInfo(int[] msg)
    {
        if (msg.Length != 3)
        {
            int[] temValue = new int[3];
            int length = msg.Length > temValue.Length ? temValue.Length : msg.Length;
            for (int i = 0; i < length; i++)
            {
                temValue[i] = msg[i];
            }

            V.ArchiveModule<MArchiveModule>().SaveTaskProgress(_taskType, temValue);
        }
        else
        {
            V.ArchiveModule<MArchiveModule>().SaveTaskProgress(_taskType, msg);
        }
        return true;
    }

    /// <summary>
    /// 每一种类型任务都有一套相同的处理操作，但处理方式多数不同
    /// </summary>
    public virtual void GoToAction()
    {
        // Resumes the saved stage when its sortIndex is in range and the level at sortIndex-1 has
        // the saved key. For example, sortIndex 5 with key 1005 matching entry 4 resumes it.
        // Otherwise the game starts at the unlocked stage, which is set to 1 when out of range.
        // The current scene must be a GamingScene, or the cast throws.
        int sortIndex = 0;
        int key = 0;
        var stageMessage = V.ArchiveModule<MArchiveModule>().GetStageMessageFromJsonUtility();
        if (stageMessage != null)
        {
            sortIndex = stageMessage._sortIndex;
            key = stageMessage._key;
        }

        bool isStartAt1 = false;
        //使用任务跳转的时候不会应用手动调到指定关卡这一功能，这是必然的，但是需需要判断一个游戏是在1级还是不在1的情况
        var module = MM.MDataAssetModule();
        if (sortIndex > 0 && sortIndex < module.levelInfoDataList.Count)
        {
            var levelInfo = module.levelInfoDataList[sortIndex - 1];
            if (levelInfo.key != key)
            {
                isStartAt1 = false;
            }
            else
            {
                isStartAt1 = true;
            }
        }
        else
        {
            isStartAt1 = false;
        }

        if (isStartAt1)
        {
            ((GamingScene)V.SceneMudule().currentScene).RestoreGame(BlockMgrType.stageBlockMgr, key);
            V.UIModule().OpenPanel<MGamePanel>();
        }
        else
        {
            int unlockStage = V.ArchiveModule<MArchiveModule>().UnlockedStageCount;
            if (unlockStage < 1 || unlockStage > module.levelInfoDataList.Count)
            {
                unlockStage = 1;
            }
            var unLockLevelInfo = module.levelInfoDataList[unlockStage - 1];
            ((GamingScene)V.SceneMudule().currentScene).StartGame(BlockMgrType.stageBlockMgr, unLockLevelInfo.key);
            V.UIModule().ClosePanel<MTaskPanel>();
            V.UIModule().OpenPanel<MGamePanel>();
        }
    }

    /// <summary>
    /// Zeroing the save and refreshing puts the task back on its first row with progress 0.
    /// </summary>
    public virtual void ClearTaskInfo()
    {
        V.ArchiveModule<MArchiveModule>().SaveTaskProgress(_taskType, new int[3]);
        ReFreshTaskInfo();
    }

    /// <summary>
    /// A saved index past the list falls back to the last row. An empty _taskList throws here.
    /// </summary>
    protected virtual void ReFreshTaskInfo()
    {
        int[] preValue = GetTaskInfo();
        int currentProgress = preValue[0];
        int currentTaskType = preValue[1];

        int allTaskCount = _taskList.Count;
        if (currentTaskType < allTaskCount)
        {
            _preTaskData = _taskList[currentTaskType];
        }
        else if (currentTaskType >= allTaskCount)
        {
            _preTaskData = _taskList[allTaskCount - 1];
        }
        _taskInfo = new MTaskInfo(_preTaskData.key, V.ArchiveModule<MArchiveModule>().UnlockedStageCount, _preTaskData.requirement, currentProgress);
    }
    /// <summary>
    /// 避免不稳定 任务增加参数
    /// </summary>
    public virtual bool AutoChangeTaskInfo()
    {
        if (_taskList.Count == 1)
        {
            return false;
        }
        int index = _taskList.IndexOf(_preTaskData);
        if (index < 0 || index == _taskList.Count - 1)
        {
            return false;
        }
        _preTaskData = _taskList[index + 1];
        //更新任务进度为当前任务进度 不清空
        _taskInfo = new MTaskInfo(_preTaskData.key, V.ArchiveModule<MArchiveModule>().UnlockedStageCount, _preTaskData.requirement, this._taskInfo.preValue);

        return true;
    }


    /// <summary>
    /// 此方法为服务于一些游戏中的消耗进度的处理
    /// 如果只是完成领取，应该是修改更大一级子任务类型的步骤，如果子任务为1次，可以传预订要完成的量
    /// </summary>
    public void ChangeTaskInfoProcess(int num)
    {
        // Only the saved progress changes. _taskInfo keeps its value until the next refresh.
        int[] preValue = GetTaskInfo();
        preValue[0] = num;
        SetTaskInfo(preValue);
    }

    public void PlayerGotReward()
    {
        // Saves the current progress and moves the saved index past this row. _taskInfo stays on
        // the old row until AutoChangeTaskInfo or a refresh.
        int[] preValue = GetTaskInfo();
        preValue[0] = _taskInfo.preValue;
        preValue[1] = preValue[1] + 1;
        SetTaskInfo(preValue);
    }

    public bool IsCanGetReward()
    {
        int[] savedProBack = GetTaskInfo();
        // Claimable only while the saved index hasn't passed this row. For example, at row 2 with
        // saved index 2 the reward is claimable, and after PlayerGotReward saves 3 it isn't.
        if (_taskInfo.IsCompleted() && (savedProBack[1] <= _taskList.IndexOf(_preTaskData)))
        {
            return true;
        }
        return false;
    }

    public bool IsAllFinished()
    {
        int[] savedProBack = GetTaskInfo();
        // True once the reward for the last row has been taken, because the saved index then
        // equals the row count.
        if (savedProBack[1] == _taskList.Count)
        {
            return true;
        }
        return false;
    }

    public MTaskInfo GetReadOnlyTaskInfo()
    {
        // A fresh instance, so edits by the caller do not change this task's state.
        return new MTaskInfo(_taskInfo.key, _taskInfo.level, _taskInfo.animValue, _taskInfo.preValue);
    }

    public bool AddTaskProcess(int num)
    {
        // For example, progress 8 plus 3 gives 11, which is saved and returns true against a
        // target of 10.
        _taskInfo.preValue += num;
        ChangeTaskInfoProcess(_taskInfo.preValue);
        return _taskInfo.IsCompleted();
    }

    public float GetPreTaskProcess()
    {
        // Not clamped, so 11 of 10 gives 1.1. A target of 0 gives infinity, or NaN when progress
        // is also 0.
        return (float)_taskInfo.preValue / _taskInfo.animValue;
    }
}

/// <summary>
/// animValue is the target, preValue the current progress and level the stage tied to the task.
/// </summary>
public class MTaskInfo
{
    public int key;

    public int animValue; //预期值

    public int preValue;  //实际值

    public int level;     //解锁关卡

    public MTaskInfo(int key, int level, int animValue, int preValue)
    {
        this.key = key;
        this.animValue = animValue;
        this.preValue = preValue;
        this.level = level;
    }
    //任务是否完成
    public bool IsCompleted()
    {
        // Progress at or above the target counts as done.
        return preValue >= animValue;
    }
}
