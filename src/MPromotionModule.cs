/*
 * Wraps one MLimitPromotion: InitSelf creates it, DoUpdate ticks it, and its show event is relayed
 * through onShowLimitProm. Each public query returns false until _inited is true, so
 * limitPromotion is not touched before then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Dalmevia;

public partial class MPromotionModule : VModule
{
    public Action<bool, string> onShowLimitProm;

    public MLimitPromotion limitPromotion { get; private set; }

    private bool _inited;
    private bool _initing;

    /// <summary>
    /// The null check lets the event fire with no subscriber attached.
    /// </summary>
    protected void OnShowLimitProm(bool isShowing, string timeStr)
    {
        if (onShowLimitProm != null)
        {
            onShowLimitProm(isShowing, timeStr);
        }
    }

    /// <summary>
    /// The handler is attached after Init, so any show event raised during Init is not relayed.
    /// </summary>
    private void InitSelf()
    {
        limitPromotion = new MLimitPromotion();
        limitPromotion.Init();
        limitPromotion.onShowLimitProm += OnShowLimitProm;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (limitPromotion != null)
        {
            limitPromotion.DoUpdate();
        }
    }

    public bool isShowingLimit
    {
        get
        {
            if (_inited == false)
            {
                return false;
            }
            return limitPromotion.isShowingPrePromotion;
        }
    }

    //显示没有过的内置的弹窗
    public bool ShowOverPromotion()
    {
        // Only one waiting id is gathered. Ids of 0 or less, or ids with no promotion row, yield
        // false. Rows are sorted by sortIndex, and the first is shown only if its showType is
        // above 0.
        if (_inited)
        {
            List<int> numList = new List<int>();
            numList.Add(limitPromotion.GetWaitingList2Other());

            List<PromotionRowData> rowDataList = new List<PromotionRowData>();
            for (int i = 0; i < numList.Count; i++)
            {
                if (numList[i] > 0)
                {
                    PromotionRowData rowData = V.SheetData<PromotionSheetData>(string.Empty).GetRowData(numList[i]);
                    if (rowData != null)
                    {
                        rowDataList.Add(rowData);
                    }
                }
            }

            if (rowDataList.Count > 0)
            {
                rowDataList.Sort(delegate(PromotionRowData x, PromotionRowData y)
                {
                    return x.sortIndex.CompareTo(y.sortIndex);
                });

                if (rowDataList[0].showType > 0)
                {
                    limitPromotion.ShowPromotion(rowDataList[0]);
                    return true;
                }
                else
                {
                    Debug.LogWarning("没有符合的");
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when the level is handed to the promotion, whether or not one was added.
    /// </summary>
    public bool Try2AddLevelTypePromotion(int passLevel)
    {
        if (_inited == true)
        {
            limitPromotion.Try2AddFirstPromotion(passLevel);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The arguments are ignored.
    /// </summary>
    private void OnInitModule(object[] args)
    {
        InitModule();
    }
}
