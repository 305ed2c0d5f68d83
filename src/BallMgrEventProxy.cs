/*
 * Relays ball manager events to listeners through four C# events, each raised by a matching Notify
 * method that does nothing when no handler is subscribed. BallMgr holds one instance and calls
 * these methods when ball counts, time scale, shooting state or round end change.
 */
using System;
using UnityEngine;

/// <summary>
/// 小球生成器的事件代理对象
/// </summary>
public class BallMgrEventProxy
{
    #region 球球位置改变时

    /// <summary>
    /// 当前球数量
    /// </summary>
    public event Action<int,int, Vector2> onChangeBallPosition;

    /// <summary>
    /// Arguments are the permanent ball count, the extra ball count and the label position.
    /// </summary>
    public void NotifyChangeBallPositionUI(int ballCount,int extraballCount, Vector2 Position)
    {
        if (onChangeBallPosition != null)
        {
            onChangeBallPosition(ballCount,extraballCount, Position);
        }
    }
    #endregion
    public BallMgrEventProxy()
    {
    }

    /// <summary>
    /// 改变时间流速
    /// </summary>
    public event Action<int> onChangeTimeScale;

    public void NotifyChangeTimeScale(int timeScale)
    {
        if (onChangeTimeScale != null)
        {
            onChangeTimeScale(timeScale);
        }
    }

    /// <summary>
    /// 回收了所有小球
    /// </summary>
    public event Action onRecycledAllBall;

    public void NotifyRecycledAllBall()
    {
        if (onRecycledAllBall != null)
        {
            onRecycledAllBall();
        }
    }

    /// <summary>
    /// 改变射击状态
    /// </summary>
    public event Action<bool, bool> onChangeShootState;

    /// <summary>
    /// BallMgr passes true as the second flag except when temporary balls are active.
    /// </summary>
    public void NotifyChangeShootState(bool isShooting, bool hasExtralBall)
    {
        if (onChangeShootState != null)
        {
            onChangeShootState(isShooting, hasExtralBall);
        }
    }
}
