/*
 * Runs a timed trial of the gold aim state. The end time comes from the archive at game start or
 * from SetBeginTryGoldAim. While the trial runs, DoUpdate pushes the remaining mm:ss text every 45
 * frames and ends the state once the time passes. onGoldAimState receives 0 while the trial runs
 * and 1 when it is over.
 */
using System;
using UnityEngine;
using Dalmevia;

public class MTimeModule : VModule
{
    /// <summary>
    /// 视频时间回调，-1未知 1可用 0不可用
    /// </summary>
    public Action<int> onFreeVideoState;
    /// <summary>
    /// 视频状态
    /// </summary>
    int _isFreeVideoReady;

    /// <summary>
    /// 金瞄时间Txt
    /// </summary>
    public Action<string> onGoldAimTimeTxT;
    /// <summary>
    /// 金瞄时间状态回调 1 可用 0 不可用
    /// </summary>
    public Action<int> onGoldAimState;
    bool _isInGoldAimState = false;

    DateTime _goldAimEndTryTime = DateTime.MinValue;

    int _lastPopTrack = -999;

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Every 45th frame, which is about 0.75 seconds at 60 fps.
        if (Time.frameCount % 45 == 0)
        {
            UpdateGoldAimTimeTxT();
        }
    }

    public override void DoDestroy()
    {
        // Clears the UI callbacks so listeners are not invoked after the module is destroyed.
        onGoldAimTimeTxT = null;
        onGoldAimState = null;
        base.DoDestroy();
    }

    #region 公有属性

    public int IsFreeVideoReady
    {
        get
        {
            return _isFreeVideoReady;
        }
    }

    public bool isInSuperAimState
    {
        get
        {
            return _isInGoldAimState;
        }
    }

    #endregion
    //开局初始化/检查试用金瞄道具
    public void InitTryGoldAimState()
    {
        _goldAimEndTryTime = V.ArchiveModule<MArchiveModule>().MGoldAimTryEnd;
        // Compares local time with the stored end. The trial stays active only while now is before
        // it.
        if (DateTime.Now.CompareTo(_goldAimEndTryTime) < 0)
        {
            _isInGoldAimState = true;
        }
        else
        {
            _isInGoldAimState = false;
        }

        RefreshGoldAimState();
    }

    public void SetBeginTryGoldAim(DateTime endTime)
    {
        //开启试用
        _goldAimEndTryTime = endTime;
        _isInGoldAimState = true;
        RefreshGoldAimState();
    }

    private void UpdateGoldAimTimeTxT()
    {
        if (_isInGoldAimState)
        {
            if (DateTime.Now.CompareTo(_goldAimEndTryTime) < 0)
            {
                TimeSpan sub = _goldAimEndTryTime - DateTime.Now;
                // Only the Minutes and Seconds parts are shown, so 1h05m30s left displays as
                // "05:30".
                string useTime = string.Format("{0:00}:{1:00}", sub.Minutes, sub.Seconds);
                if (onGoldAimTimeTxT != null)
                {
                    onGoldAimTimeTxT(useTime);
                }
            }
            else
            {
                // Once the end time passes, the state ends and listeners are told once. Later
                // ticks skip the check.
                _isInGoldAimState = false;
                RefreshGoldAimState();
            }
        }
    }

    private void RefreshGoldAimState()
    {
        if (_isInGoldAimState)
        {

            if (onGoldAimState != null)
            {
                onGoldAimState(0);
            }
        }
        else
        {
            if (onGoldAimState != null)
            {
                onGoldAimState(1);
            }
        }
    }

    public bool Try2ShowVipPop(string scene)
    {
        // Always returns false, and the scene argument is ignored.
        return false;
    }
}
