/*
 * Pooled UI component created for each dequeued reward message and parented under the given
 * RectTransform.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Dalmevia;
using Object = UnityEngine.Object;
using Random = System.Random;

/// <summary>
/// 获得道具奖励组件
/// </summary>
public class MGotRewardComp : VPoolUIComponent {
    public MGotRewardComp(GotReardMSG msg, RectTransform parent) : base(string.Empty, parent)
    {
    }
}
