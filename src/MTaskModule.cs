/*
 * Registers five task logics in Initialize and hands them out through typed getters. GetTask runs
 * a task's DoInitTask the first time it is fetched, and each getter caches the instance until it
 * is destroyed.
 */
using UnityEngine;
using Dalmevia;

public class MTaskModule : VModule
{
    MBreakBlockTask _mBreakBlockTask;
    MPassLevelTask _mPassLevelTask;
    MUnlockSkinTask _mUnlockSkinTask;
    MAddStarsTask _mAddStarsTask;
    MUsePropTask _mUsePropTask;


    public MTaskModule()
    {
    }

    public override void Initialize()
    {
        base.Initialize();

        AddLogic<MAddStarsTask>(true);
        AddLogic<MPassLevelTask>(true);
        AddLogic<MUsePropTask>(true);
        AddLogic<MUnlockSkinTask>(true);
        AddLogic<MBreakBlockTask>(true);
    }

    /// <summary>
    /// Only registered logics that are MTask instances get initialized.
    /// </summary>
    public void DoInitAllTask()
    {
        MTask task = null;
        for (int i = 0; i < allLogicList.Count; i++)
        {
            task = allLogicList[i] as MTask;
            if (task != null)
            {
                task.DoInitTask();
            }
        }
    }

    /// <summary>
    /// Does nothing when no logic of that type is registered.
    /// </summary>
    public void DoInitTask<T>() where T : MTask, new()
    {
        MTask task = GetLogic<T>();
        if (task != null)
        {
            task.DoInitTask();
        }
    }

    /// <summary>
    /// 获取任务
    /// </summary>
    public T GetTask<T>() where T : MTask, new()
    {
        // Logs an error and returns null for a task type that was never registered.
        T value = GetLogic<T>();
        if (value != null)
        {
            if (!value.IsInited)
            {
                value.DoInitTask();
            }
            return value;
        }
        Debug.LogError("无法获取未注册的任务类");
        return null;
    }

    /// <summary>
    /// 打破一个方块
    /// </summary>
    public MBreakBlockTask GetBreakBlockTask()
    {
        // The cached instance is fetched again when it is null or marked destroyed. The same holds
        // for each getter below.
        if (_mBreakBlockTask == null || _mBreakBlockTask.isDestroyed)
        {
            _mBreakBlockTask = GetTask<MBreakBlockTask>();
        }
        return _mBreakBlockTask;
    }

    /// <summary>
    /// 通关
    /// </summary>
    public MPassLevelTask GetPassLevelTask()
    {
        if (_mPassLevelTask == null || _mPassLevelTask.isDestroyed)
        {
            _mPassLevelTask = GetTask<MPassLevelTask>();
        }
        return _mPassLevelTask;
    }

    /// <summary>
    /// 解锁皮肤
    /// </summary>
    public MUnlockSkinTask GetUnlockSkinTask()
    {
        if (_mUnlockSkinTask == null || _mUnlockSkinTask.isDestroyed)
        {
            _mUnlockSkinTask = GetTask<MUnlockSkinTask>();
        }
        return _mUnlockSkinTask;
    }
    /// <summary>
    /// 获取星星
    /// </summary>
    public MAddStarsTask GetAddStarsTask()
    {
        if (_mAddStarsTask == null || _mAddStarsTask.isDestroyed)
        {
            _mAddStarsTask = GetTask<MAddStarsTask>();
        }
        return _mAddStarsTask;
    }
    /// <summary>
    /// 使用道具
    /// </summary>
    public MUsePropTask GetUsePropTask()
    {
        if (_mUsePropTask == null || _mUsePropTask.isDestroyed)
        {
            _mUsePropTask = GetTask<MUsePropTask>();
        }
        return _mUsePropTask;
    }
}
