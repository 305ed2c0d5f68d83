/*
 * Queues coin or diamond reward messages and turns them into reward components one at a time.
 * AddReward only enqueues. DoUpdate updates the live components and drops destroyed ones. It then
 * dequeues at most one message, on frames whose count is a multiple of 30 and only if the delay
 * timer has expired.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

/// <summary>
/// 获得金币或者钻石面板
/// </summary>
public class MGotRewardPanel : VPanel {
    private const float MinDelay = 1f;

    /// <summary>
    /// Timer started with MinDelay, checked before each new component is created.
    /// </summary>
    private VTimer _delayTimer = new VTimer(MinDelay);
    private List<MGotRewardComp> _compList = new List<MGotRewardComp>();
    private Queue<GotReardMSG> _waiting2ShowQueue = new Queue<GotReardMSG>();

    public MGotRewardPanel() : base(string.Empty, 500) {
    }

    public override void DoStart() {
        base.DoStart();
    }

    public override void DoUpdate() {
        base.DoUpdate();

        for (int i = 0; i < _compList.Count; i++) {
            if (_compList[i].isDestroyed) {
                // Removal shifts later items down, so i steps back to revisit the element that
                // moved into this slot.
                _compList.RemoveAt(i);
                i--;
                continue;
            }
            _compList[i].DoUpdate();
        }

        // 每0.5秒去获取有没有新增的信息
        if (Time.frameCount % 30 == 0 && _waiting2ShowQueue.Count > 0 && _delayTimer.IsExpired(true)) {
            _compList.Add(new MGotRewardComp(_waiting2ShowQueue.Dequeue(), rectTransform));
        }
    }

    public void AddReward(EGiftType type, int num) {
        _waiting2ShowQueue.Enqueue(new GotReardMSG(type, num));
    }
}

/// <summary>
/// 获取信息
/// </summary>
public class GotReardMSG {
    /// <summary>
    /// GotReardMSG is immutable: type and amount are set once in the constructor.
    /// </summary>
    public readonly EGiftType type;//获取的道具类型

    public readonly int num;//获取的数量

    public GotReardMSG(EGiftType type, int num) {
        this.type = type;
        this.num = num;
    }
}
