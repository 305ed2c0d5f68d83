/*
 * Shows a seven-day login reward grid and lets the player claim today's coins once, plus a bonus
 * through a rewarded video. On first open the panel copies the login-gift sheet into a key-sorted
 * row list and builds one MDailyItemComp per day from it, then refreshes the collect and video
 * buttons from archive flags. DailyLoginTrack picks the current day (1-based) and so the row
 * index, while DailyGiftTrack and DailyGiftAdTrack hold 0 until today's claim or ad bonus is
 * taken, then 1. Each item compares its own day with DailyLoginTrack to show a past, current or
 * future state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MDailyGiftPanel : MPanel
{
    private List<MDailyItemComp> _itemList = new List<MDailyItemComp>();
    /// <summary>
    /// Positions for days 1 to 7 in order; InitItemList uses index i-1 for day i. Day 7 is 240
    /// wide, so x=140 spans 20 to 260 and lines up with the top row's right edge at 210+50=260.
    /// </summary>
    private readonly Vector2[] _itemPositions = {
        new Vector2(-210f,80f), new Vector2(-70f,80f), new Vector2(70f,80f),
        new Vector2(210f,80f), new Vector2(-210f,-85f), new Vector2(-70f,-85f),
        new Vector2(140f,-85f)
    };

    /// <summary>
    /// InitItemList, OnCollect and WatchAdSuccessed all read index n-1 as the row for day n.
    /// </summary>
    private List<LoginFreeGiftRowData> _rowList = new List<LoginFreeGiftRowData>();
    private MDailyPanelView MV;
    private Image _collectImage;

    public MDailyGiftPanel() : base("dailyGift_panel", MPanelType.Middle)
    {
        
    }
    public override List<string> PreLoadComponents(params object[] args)
    {
        var preLoadComponents = base.PreLoadComponents(args);
        // Adds the day cell asset to the preload list so InitItemList can create MDailyItemComp
        // instances.
        var dailyItemStr = V.UIModule().GetUIAssetShortPath("daygift_comp", EUIAsset.Component);
        preLoadComponents.Add(dailyItemStr);
        return preLoadComponents;
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MDailyPanelView>();
        // Cached so UpdateCollectBtnState can recolor the button without a lookup each time.
        _collectImage = MV.collect_button.GetComponent<Image>();
        MV.close_button.onClick.AddListener(OnClose);
        MV.collect_button.onClick.AddListener(OnCollect);
        MV.video_button.onClick.AddListener(OnWatchAds);
        MV.qxtask_button.onClick.AddListener(OnShowTaskListOffer);
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(114001);
        MV.collect_text.text = VTools.GetLanguageText(114003);
        MV.adreward_text.text= VTools.GetLanguageText(114005);
        MV.qxtask_text.text= VTools.GetLanguageText(114006);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        var sheet = V.Pool<VSheetDataPool>().GetSheet<LoginFreeGiftSheetData>();

        // Rows and items are built only on the first open of this instance; later opens reuse them
        // and only refresh the two buttons.
        if (_rowList.Count == 0)
        {
            foreach (var item in sheet.key2RowDataDict.Values)
            {
                _rowList.Add(item);
            }

            // Sorting by key makes list order follow the sheet keys instead of dictionary
            // enumeration order.
            _rowList.Sort((x, y) => x.key.CompareTo(y.key));
        }

        if (_itemList.Count == 0)
        {
            InitItemList();
        }

        UpdateVideoBtnState();
        UpdateCollectBtnState();
    }

    public override void DoDestroy()
    { 
        if (MV != null)
        {
            MV.collect_button.onClick.RemoveListener(OnClose);
        }
        
        for (var index = 0; index < _itemList.Count; index++)
        {
            _itemList[index].DoDestroy();
        }

        _itemList.Clear();
        base.DoDestroy();
    }

    private void InitItemList()
    {
        // Always builds seven items, so _rowList must hold at least seven rows or the indexing
        // throws.
        for (var i = 1; i <= 7; i++)
        {
            var comp = new MDailyItemComp(
                MV.items_recttransform,
                _itemPositions[i - 1],
                _rowList[i-1].reward,
                i);

            _itemList.Add(comp);
        }
    }
    /// <summary>
    /// 点击领取按钮
    /// </summary>
    private void OnCollect()
    {
        var archiveModule = V.ArchiveModule<MArchiveModule>();

        // Coins are granted only while today's claim flag is 0; a second click just refreshes the
        // button.
        if (archiveModule.DailyGiftTrack == 0)
        {
            // DailyLoginTrack is 1-based, so a track of 3 credits _rowList[2].reward; a track of 0
            // returns early without granting or refreshing.
            var index = archiveModule.DailyLoginTrack - 1;
            if (index < 0)
            {
                return;
            }
            archiveModule.GameCoin += _rowList[index].reward;
            archiveModule.DailyGiftTrack = 1;
            
            // Passing true lets the current day's item play its got animation, now that
            // DailyGiftTrack is 1.
            for (var i = 0; i < _itemList.Count; i++)
            {
                _itemList[i].UpdateState(true);
            }
        }

        UpdateCollectBtnState();
    }
    /// <summary>
    /// 更新领取按钮状态
    /// </summary>
    private void UpdateCollectBtnState()
    {
        // Unclaimed gives an enabled green button with text 114003; claimed gives a disabled grey
        // one with 114004.
        if (V.ArchiveModule<MArchiveModule>().DailyGiftTrack == 0)
        {
            MV.collect_button.interactable = true;
            MV.collect_text.text = VTools.GetLanguageText(114003);
            _collectImage.color = new Color32(29,184,132,255);
        }
        else
        {
            MV.collect_button.interactable = false;
            MV.collect_text.text = VTools.GetLanguageText(114004);
            _collectImage.color = new Color32(120, 120, 120, 255);
        }
    }

    private void OnClose()
    {
        V.AudioModule().Play(10003);
        // When MPlayGameTime is still 0, player level 3 is reported through the SDK before the
        // panel closes.
        if (V.ArchiveModule<MArchiveModule>().MPlayGameTime == 0)
        {
            MagicSDKUtil.MagicUMSetPlayerLevel(3);
        }
        V.UIModule().ClosePanel<MDailyGiftPanel>();
    }
    
    
    /// <summary>
    /// 看广告获取额外奖励
    /// </summary>
    private void OnWatchAds()
    {
        int flag = V.ArchiveModule<MArchiveModule>().DailyGiftAdTrack;
        // The ad bonus is offered only while DailyGiftAdTrack is 0; otherwise the click does
        // nothing.
        if(flag == 0)
        {
            // Callbacks are registered before ShowVideo so the SDK can report success or failure
            // to this panel.
            if (MagicSingleton<SDKManager>.Instance.HasRewardAd("gift"))//看广告
            {
                MagicSingleton<SDKManager>.Instance.AddAction("video", WatchAdSuccessed);
                MagicSingleton<SDKManager>.Instance.AddAction("failed", WatchAdFailed);
                MagicSingleton<SDKManager>.Instance.ShowVideo("signin");
            }
            else
            {
                V.UIModule().OpenPanel<MErrorTipPanel>(false,null,
                    new ErrorTipArgs(VTools.GetLanguageText(102009), 
                        V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(),"img_caveat")));
            }
        }
    }

    /// <summary>
    /// 广告播放成功的回调
    /// </summary>
    private void WatchAdSuccessed()
    {
        // Disabled right away so the bonus cannot be requested again while the tips panel opens.
        MV.video_button.interactable = false;
        var ms = V.ArchiveModule<MArchiveModule>();
        // The bonus equals today's reward, e.g. a track of 5 gives _rowList[4].reward; a track of
        // 0 falls back to day 1's row.
        int index = ms.DailyLoginTrack - 1;
        int coinNum = 0;
        if (index>=0)
        {
            coinNum = _rowList[index].reward;
        }
        else
        {
            coinNum = _rowList[0].reward;
        }
        ms.GameCoin = ms.GameCoin + coinNum;
        // Setting the flag to 1 makes OnWatchAds ignore later clicks and moves UpdateVideoBtnState
        // into case 1.
        ms.DailyGiftAdTrack = 1;
        V.UIModule().OpenPanel<MGiftTipsPanel>(true,null,
            new GiftTipsArgs(
                EGiftType.Coin,
                coinNum,
                VTools.GetLanguageText(110001),
                VTools.GetLanguageText(110002)));
        UpdateVideoBtnState();
    }

    /// <summary>
    /// 广告播放失败的回调
    /// </summary>
    private void WatchAdFailed()
    {
        // Re-enabled so the player can try the video again after the error tip.
        MV.video_button.interactable = true;
        V.UIModule().OpenPanel<MErrorTipPanel>(true,null,
            new ErrorTipArgs(VTools.GetLanguageText(102012), 
                V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(),"img_caveat")));
    }
    
    /// <summary>
    /// 更新领取金币按钮的状态
    /// </summary>
    private void UpdateVideoBtnState()
    {
        int flag = V.ArchiveModule<MArchiveModule>().DailyGiftAdTrack;
        Debug.Log("----->MDailyGiftPanel UpdateVideoBtnState state : "+flag);
        // The video button is shown only when a "free" rewarded ad is ready and the "incentive_ad"
        // switch is on.
        bool hasVideo = MagicSingleton<SDKManager>.Instance.HasRewardAd("free") && MagicSingleton<SDKManager>.Instance.SwitchState("incentive_ad") ;
        
        switch (flag)
        {
            // Bonus not taken: the button's visibility and interactivity follow hasVideo, and the
            // teal color is applied only when an ad is available.
            case 0:
                MV.video_button.gameObject.SetActive(hasVideo);
                MV.qxtask_button.gameObject.SetActive(false);
                MV.video_button.interactable = hasVideo;
                MV.adreward_text.text = VTools.GetLanguageText(114005);
                if (hasVideo)
                {
                    MV.video_button.GetComponent<Image>().color = new Color32(37, 182, 197, 255);
                }
                
                break;
            // Bonus taken: the task offer button replaces the video button if an offer exists;
            // otherwise the video button stays greyed out and disabled with text 114004.
            case 1:
                if (MagicSDKUtil.HasTaskOffer())
                {
                    MV.video_button.gameObject.SetActive(false);
                    MV.qxtask_button.gameObject.SetActive(true);
                }
                else
                {
                    MV.video_button.gameObject.SetActive(hasVideo);
                    MV.qxtask_button.gameObject.SetActive(false);
                    MV.video_button.interactable = false;
                    MV.video_button.GetComponent<Image>().color = new Color32(120, 120, 120, 255);
                    MV.adreward_text.text = VTools.GetLanguageText(114004);
                }
                break;
        }
    }

    /// <summary>
    /// 显示任务墙
    /// </summary>
    private void OnShowTaskListOffer()
    {
        // If the offer has gone, refreshing the state swaps the video button back in place of the
        // task button.
        if (MagicSDKUtil.HasTaskOffer())
        {
            MagicSDKUtil.ShowTaskOffer("un_know");
        }
        else
        {
            UpdateVideoBtnState();
        }

        Debug.Log($"每日登录调用ShowTaskOffer");
    }
}

/// <summary>
/// One day cell in the grid, showing a day label, a reward icon and amount, and a got animation
/// that marks claimed days.
/// </summary>
public class MDailyItemComp : VPoolUIComponent
{
    private class DailyCompArgs
    {
        public readonly Sprite sprite;
        public readonly Vector2 vector;
        public DailyCompArgs(Sprite sprite,Vector2 vector)
        {
            this.sprite = sprite;
            this.vector = vector;
        }
    }

    private readonly int _day;
    private MDayCompView MV;
    private readonly DailyCompArgs _args;

    /// <summary>
    /// number is the day's coin reward, shown as "x" plus the amount; day runs from 1 to 7 and
    /// drives the icon, size and state.
    /// </summary>
    public MDailyItemComp(Transform parent, Vector2 position, int number,int day) : base("daygift_comp", parent)
    {
        _args = GetDiamondPic(number,day);
        _day = day;
        MV = GetView<MDayCompView>();
        recttransform.anchoredPosition = position;
        MV.day_text.text = VTools.GetLanguageText(114002, day);
        MV.pic_image.sprite = _args.sprite;
        MV.num_text.text = "x" + number;
        
        // The seventh cell is more than twice as wide as the others, matching its separate slot in
        // the panel's position table.
        if (day == 7)
        {
            recttransform.sizeDelta = new Vector2(240f, 100f);
        }
        else
        {
            recttransform.sizeDelta = new Vector2(100f, 100f);
        }
        // Sets the initial claimed marker without playing the animation.
        UpdateState();
    }

    public override void DoDestroy()
    {
        // Restores the size to 120x130 and hides the marker before base teardown, so a reused
        // instance starts without the previous day's size or state.
        recttransform.sizeDelta = new Vector2(120f, 130f);
        MV.got_animation.gameObject.SetActive(false);
        base.DoDestroy();
    }
    
    /// <summary>
    /// 0 已过去的状态，1 当天的状态，2 未到的状态
    /// </summary>
    /// <param name="isShowEffect"></param>
    public void UpdateState(bool isShowEffect = false)
    {
        // With DailyLoginTrack at 3, days 1 and 2 get state 0, day 3 gets state 1 and days 4 to 7
        // get state 2.
        var state = 0;
        var dayTrack = V.ArchiveModule<MArchiveModule>().DailyLoginTrack;
        if (dayTrack < _day)
        {
            state = 2;
        }
        else if (dayTrack == _day)
        {
            state = 1;
        }
        else
        {
            state = 0;
        }
        
        switch (state)
        {
            case 0:
                MV.got_animation.gameObject.SetActive(true);
                break;
            case 1:
                // The current day shows the marker only once claimed, and plays it only when
                // isShowEffect is set, as OnCollect does.
                if (V.ArchiveModule<MArchiveModule>().DailyGiftTrack == 0)
                {
                    MV.got_animation.gameObject.SetActive(false);
                }
                else
                {
                    MV.got_animation.gameObject.SetActive(true);
                    if (isShowEffect)
                    {
                        MV.got_animation.Play();
                    }
                }

                break;
            case 2:
                MV.got_animation.gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// 展示钻石多少的图片
    /// </summary>
    /// <param name="num"></param>
    /// <param name="day"></param>
    /// <returns></returns>
    private DailyCompArgs GetDiamondPic(int num,int day)
    {
        // Small icon by default, daily_7 for the last day, and daily_4 for rewards above 50, so 60
        // coins on day 3 picks daily_4 while exactly 50 keeps daily_2.
        var vector = new Vector2(50, 53);
        var sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(),"daily_2");
        if (day == 7)
        {
            sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(),"daily_7");
            vector = new Vector2(155, 64);
        }
        else if (num > 50)
        {
            sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(),"daily_4");
            vector = new Vector2(68, 53);
        }

        return new DailyCompArgs(sprite,vector);
    }
}
