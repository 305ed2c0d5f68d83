/*
 * Runs a time-limited purchase promotion whose state survives restarts through MArchiveModule.
 * Try2AddFirstPromotion queues key 10001 when the player reaches its configured level without
 * progress there. GetWaitingList2Other tells the promotion module which key to show next.
 * ShowPromotion stamps an end time, saves the key and end time, and opens the panel through
 * PopUIPanel; DoUpdate then reports the countdown through onShowLimitProm until the end time
 * passes. Init has to run first, because it loads the waiting list and restores an unfinished
 * countdown.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 限时促销活动
/// </summary>
public partial class MLimitPromotion : MBasePromotion
{
    private bool _inited;

    /// <summary>
    /// -1 means no promotion is counting down.
    /// </summary>
    private int _preShowKey = -1;

    private bool _isNeed2RePopUIPanel;

    /// <summary>
    /// Init replaces this with the archived list. Changes are written back through SaveWatingList.
    /// </summary>
    private List<int> _waiting2ShowKeyList = new List<int>();

    /// <summary>
    /// End time of the running promotion; DateTime.MinValue means there is none.
    /// </summary>
    private DateTime _preLimitPromoTime = DateTime.MinValue;

    /// <summary>
    /// Receives whether the promotion is still running, and the remaining time formatted as
    /// hh:mm:ss.
    /// </summary>
    public Action<bool, string> onShowLimitProm;

    public int preShowKey
    {
        get { return _preShowKey; }
    }

    public bool isShowingPrePromotion { get; private set; }


    public void DoUpdate()
    {
        // Runs only every 40th frame. Once the end time has passed, it sends (false, "00:00:00") a
        // single time and clears isShowingPrePromotion, which stops further checks.
        if (isShowingPrePromotion && Time.frameCount % 40 == 0)
        {
            //是否存在还未更新状态
            if (_preLimitPromoTime != DateTime.MinValue)
            {
                if (DateTime.Compare(_preLimitPromoTime, DateTime.Now) < 0)
                {
                    //时间到了，可以普通循环
                    if (onShowLimitProm != null)
                    {
                        onShowLimitProm(false,
                            string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0));
                    }


                    isShowingPrePromotion = false;
                }
                else
                {
                    // Example: 1 h 5 min 3 s left gives "01:05:03". Only the Hours, Minutes and
                    // Seconds components of the span are formatted.
                    TimeSpan span = this._preLimitPromoTime - DateTime.Now;
                    if (onShowLimitProm != null)
                    {
                        onShowLimitProm(true,
                          string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds));
                    }

                }
            }

        }
    }

    //内购专用初始化方法
    public override void Init()
    {
        if (!_inited)
        {
            this._waiting2ShowKeyList = GetWatingList();

            this._preShowKey = V.ArchiveModule<MArchiveModule>().preLimitPromoTrack;
            _preLimitPromoTime = V.ArchiveModule<MArchiveModule>().preLimitPromoTime;

            // A countdown is restored only when a positive key was saved and its end time hasn't
            // passed. Otherwise the key and time go back to their "none" values in memory.
            if (_preShowKey > 0 && DateTime.Compare(_preLimitPromoTime, DateTime.Now) >= 0)
            {
                isShowingPrePromotion = true;
            }
            else
            {
                isShowingPrePromotion = false;
                _preShowKey = -1;
                _preLimitPromoTime = DateTime.MinValue;
            }

            this._inited = true;
            Debug.Log(string.Format("<color=green>{0}</color>", "限时促销初始化成功"));
        }
    }

    public override int GetWaitingList2Other()
    {
        // While a promotion runs, -2 is returned instead of a key. The running key is returned
        // only when the panel has to be reopened.
        if (isShowingPrePromotion)
        {
            if (_isNeed2RePopUIPanel)
            {
                return _preShowKey;
            }
            else
            {
                //特殊状态，可以重复调用ShowPrameotion方法
                return -2;
            }

        }
        else
        {
            //遍历Key值，看待展示的内购项列表是否为空
            return CheckListAndReturnNextKey();
        }
    }

    public override void ShowPromotion(Dalmevia.PromotionRowData data)
    {
       
        if (isShowingPrePromotion)
        {
            if (_isNeed2RePopUIPanel)
            {
                Debug.Log("特殊情况下，再弹出一次当前促销内容的弹窗");
                _isNeed2RePopUIPanel = false;
                this.PopUIPanel(data);
            }
            else
            {
                Debug.LogError("什么情况为什么会再调用显示？？");
            }
        }
        else
        {
            _isNeed2RePopUIPanel = false;

            if (data != null)
            {
                this._preShowKey = data.key;
                // showType is used as a duration in seconds: a value of 3600 ends the promotion
                // one hour from now.
                _preLimitPromoTime = DateTime.Now.AddSeconds(data.showType);

                // The key and end time are saved before the panel opens, so Init can restore the
                // countdown after a restart.
                SavePreShowingKey(_preShowKey);
                SavePrePromotionTime(_preLimitPromoTime);

                PopUIPanel(data);

            }
            else
            {
                Debug.LogError("错误的Key");
            }
        }
    }

    private void PopUIPanel(Dalmevia.PromotionRowData pData)
    {
        // Only key 10001 has a panel. For any other key, ShowPromotion has already saved the key
        // and time, but isShowingPrePromotion is not set here, so DoUpdate runs no countdown.
        switch (pData.key)
        {
            case 10001:
                {
                    V.UIModule().OpenPanel<MPromotionPanel>(false, null, pData);


                    isShowingPrePromotion = true;

                    Debug.Log("显示10001的促销弹窗");
                    // Removing the key once it is shown keeps it from being offered again.
                    _waiting2ShowKeyList.Remove(10001);
                    SaveWatingList(_waiting2ShowKeyList);
                }
                break;
            default:
                Debug.LogWarning(string.Format("Key值 = {0}未设置对应的打开Panel", pData.key));
                break;
        }
    }


    public override void SaveWatingList(List<int> list)
    {
        // A null list is ignored, and the archived list stays as it is.
        if (list != null)
        {
            V.ArchiveModule<MArchiveModule>().LimitWaitingList = list;
        }
    }

    protected override List<int> GetWatingList()
    {
        return V.ArchiveModule<MArchiveModule>().LimitWaitingList;
    }

    protected void SavePreShowingKey(int key)
    {
        // Keys of 0 or below are not stored, so the archive keeps its previous key.
        if (key > 0)
        {
            V.ArchiveModule<MArchiveModule>().preLimitPromoTrack = key;
        }
    }

    protected int GetPreShowingKey()
    {
        return V.ArchiveModule<MArchiveModule>().preLimitPromoTrack;
    }

    protected void SavePrePromotionTime(DateTime dateTime)
    {
        V.ArchiveModule<MArchiveModule>().preLimitPromoTime = dateTime;
    }

    protected DateTime GetProPromotionTime()
    {
        return V.ArchiveModule<MArchiveModule>().preLimitPromoTime;
    }

    /// <summary>
    /// Add history key for 10001
    /// </summary>
    /// <param name="key"></param>
    protected void AddShowingTrack(int key)
    {
        // Keys already in the history are skipped, and the list is assigned back to the archive
        // only when a key was added.
        var track = V.ArchiveModule<MArchiveModule>().HadShowTrack;
        if (!track.Contains(key))
        {
            track.Add(key);
            V.ArchiveModule<MArchiveModule>().HadShowTrack = track;
        }
    }


    public void Try2AddFirstPromotion(int level)
    {
        if (this._inited)//没初始化的时候，此方法没有任何意义
        {
            Dalmevia.PromotionRowData iapProm = V.SheetData<Dalmevia.PromotionSheetData>(string.Empty).GetRowData(10001);
            // Only the first entry of showCParams is compared with the level.
            if (iapProm.showCParams[0] == level)//符合首款10001内购商城促销条件
            {
                MArchiveModule record = V.ArchiveModule<MArchiveModule>();
                var track = record.HadShowTrack;
                if (!track.Contains(10001))
                {
                    //历史记录中没出现过10001
                    int stageScore = record.GetStageScoreByIndexFormJson(level);
                    //当前关卡的进度为0，表示没有打完第一关，这很重要啊
                    if (stageScore <= 0 && !_waiting2ShowKeyList.Contains(10001))//没有买过第一款内购款,到时候popUI的时候，该list需要移除这个10001
                    {
                        // Reached only when this level's stage score is 0 or less and 10001 is not
                        // already queued.
                        Debug.Log("这个内购项还没有买过，添加进待展示列表");

                        if (V.GameConfig().show_log)
                        {
                            MagicSingleton<MagicSdk>.Instance.ShowAndroidToast("添加 10001 成功");
                        }

                        // The history entry is recorded when the key is queued, not when the panel
                        // opens. Later calls at the same level therefore skip it, even if the
                        // panel never opened.
                        _waiting2ShowKeyList.Add(10001);
                        SaveWatingList(_waiting2ShowKeyList);

                        //历史记录添加10001
                        AddShowingTrack(10001);
                    }
                }
                else
                {
                    Debug.Log("这个内购项已经买过了，不要再弹出来了");
                }
            }
        }
    }
}
