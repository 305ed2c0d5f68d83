/*
 * Drives the home screen. A play button either restores a saved stage or starts the highest
 * unlocked one, and other buttons open the stage list, shop, settings, player, task, daily gift,
 * free-video and rate panels. DoStart caches sprites, images and the settings animator and wires
 * most button listeners once. Each Open refreshes server time, audio icons, the play button's
 * action, red-dot badges and button visibility from the archive module and SDK manager, then
 * closes other panels outside ignoreTypes. Opened shows the promotion icon and the limited sale
 * component when their modules call for them.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MHomePanel : MPanel
{
    /// <summary>
    /// Created lazily in Opened and rebuilt if it has been destroyed. It is hidden on Close and
    /// destroyed together with the panel.
    /// </summary>
    private MItemIconComponent _itemIcon = null;

    private Sprite _sound_on;
    private Sprite _sound_off;

    private Sprite _music_on;
    private Sprite _music_off;

    private Sprite _loginedSp;
    private Sprite _loginOutSp;

    private Image _image_music;
    private Image _image_sound;
    private Image _img_setting;
    private Image _img_player;

    private Animator _setting_anim;

    private MHomePanelView MV;

    /// <summary>
    /// OnHideSetting plays the SetBack animation only while this is true. Closed resets it to
    /// false.
    /// </summary>
    private bool _isShowedSet = false;

    /// <summary>
    /// Created by Try2ShowLimitPromotion when no live instance exists, and destroyed together with
    /// the panel.
    /// </summary>
    private MLimitSaleComp _limitSaleComp = null;

    //首页不会收到关卡的影响
    public Type[] ignoreTypes = new Type[] { typeof(MHomePanel), typeof(MOldToNewPanel), typeof(MDataErrorPanel) };

    public MHomePanel() : base("home_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();

        MV = GetView<MHomePanelView>();

        var _pool = V.Pool<VAtlasPool>();
        // Fetches each sprite from the game atlas pool once, here. The audio toggles and
        // UpdateAudioButtonState swap them in later.
        _sound_on = _pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_sound_on");
        _sound_off = _pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_sound_off");
        _music_on = _pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_music_on");
        _music_off = _pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_music_off");
        _loginedSp = _pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_id_a");
        _loginOutSp = _pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_id_b");

        _image_music = MV.music_button.GetComponent<Image>();
        _image_sound = MV.sound_button.GetComponent<Image>();

        _setting_anim = MV.set_recttransform.GetComponent<Animator>();
        _img_setting = MV.setting_button.GetComponent<Image>();
        _img_player = MV.player_button.GetComponent<Image>();

        // These listeners are added once for the panel's lifetime. play_button is not wired here
        // because its handler depends on the save state and is reset on every Open.
        MV.stage_button.onClick.AddListener(OnOpenChallengePanel);
        MV.shop_button.onClick.AddListener(OnShop);
        MV.rate_button.onClick.AddListener(OnRate);
        // The rate, vip and fbp elements start hidden. Each Open decides separately whether
        // rate_market_button is visible.
        MV.rate_button.gameObject.SetActive(false);
        MV.music_button.onClick.AddListener(OnMusic);
        MV.sound_button.onClick.AddListener(OnSound);
        MV.setting_button.onClick.AddListener(OnShowSetting);
        MV.empty_button.onClick.AddListener(OnHideSetting);
        MV.player_button.onClick.AddListener(OnOpenPlayer);
        MV.task_button.onClick.AddListener(OnOpenTask);
        MV.daily_button.onClick.AddListener(OnOpenDailyPanel);

        MV.vip_button.gameObject.SetActive(false);

        MV.qxtask_button.onClick.AddListener(OnShowTaskList);
        MV.video_button.onClick.AddListener(OnShowVideoPanel);

        MV.fbp_recttransform.gameObject.SetActive(false);
        MV.rate_market_button.onClick.AddListener(OnGotoRate);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
    }

    public override void UpdateLanguage()
    {
        MV.continue_text.text = VTools.GetLanguageText(100005);
        MV.stage_text.text = VTools.GetLanguageText(100002);

    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        //Awake之后每次Open都会重置本地时间为服务器时间
        //只有首次请求成功时回调可以为空
        MagicSingleton<MGetServerTime>.Instance.GetServerTime(null);

        UpdateUserInfo();

        UpdateAudioButtonState();

        UpdateFBGiftButtonState();

        // Must run on every Open: it clears the play button's listener and adds the one that
        // matches the current save.
        CheckAndUpdateHasSaveMSG();

        V.ArchiveModule<MArchiveModule>().RefleshDailyLogin();

        UpdateUIRedPoint();

        UpdateSDKTaskBtnState();

        UpdateVideoBtnState();

        // Closes the other open panels, except the types listed in ignoreTypes, which include this
        // panel's own type.
        V.UIModule().ClosePanel(ignoreTypes, true);

        MArchiveModule _archiveModule = V.ArchiveModule<MArchiveModule>();
        // The rate button appears only when both the SDK manager and the archive allow rating.
        bool isShowRate = MagicSingleton<SDKManager>.Instance.CanRate() && _archiveModule.CanGotoRate();
        Debug.Log("----->MHomePanel,isShowRateBtn : " + isShowRate);
        MV.rate_market_button.gameObject.SetActive(isShowRate);
    }

    public override void Opened()
    {
        base.Opened();
        if (MM.MObvevanModule().IsNeed2ShowIcon())
        {
            // The icon component is reused across openings and rebuilt only when it is missing or
            // destroyed.
            if (_itemIcon == null || _itemIcon.isDestroyed)
            {
                _itemIcon = new MItemIconComponent(this, MV.icon_recttransform,MIconType.homeIcon);
            }
            // ShowIconTrack goes up on every show. The style number from GetInfo2HomeIcon tells
            // ShowOtherGameIcon which animation and effects to use.
            V.ArchiveModule<MArchiveModule>().ShowIconTrack++;
            _itemIcon.ShowOtherGameIcon(MagicSDKUtil.GetInfo2HomeIcon());
        }

        Try2ShowLimitPromotion();

        MagicSDKUtil.MagicHideNative();
        
    }

    public override void Close(bool direct = false)
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.HideIcon();
        }

        // Clears the play button so no stale handler stays attached while the panel is closed.
        // CheckAndUpdateHasSaveMSG adds one back on the next Open.
        MV.play_button.onClick.RemoveAllListeners();

        base.Close(direct);
    }

    public override void Closed()
    {
        base.Closed();

        // Resets the settings container position, the flag and the button tint, so the next Open
        // starts with settings collapsed.
        MV.set_recttransform.anchoredPosition = new Vector2(-200, 0);
        _isShowedSet = false;
        _img_setting.color = Color.white;
    }

    public override void DoDestroy()
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.DoDestroy();
        }

        if (_limitSaleComp != null && !_limitSaleComp.isDestroyed)
        {
            _limitSaleComp.DoDestroy();
        }


        base.DoDestroy();
    }

    public override void OnPressBack()
    {
        base.OnPressBack();

        // On the home screen the back key calls the SDK manager's ShowExit instead of returning to
        // another panel.
        MagicSingleton<SDKManager>.Instance.ShowExit();
    }

    #region 按钮回调
    //经典游戏
    private void OnPlayClassic()
    {
        V.AudioModule().Play(10003);


        MArchiveModule _archiveModule = V.ArchiveModule<MArchiveModule>();

        int classicLevelkey = _archiveModule.UnlockedStageCount;
        // An unlocked count below one, such as 0 in a fresh archive, is raised to the first stage.
        if (classicLevelkey < 1)
        {
            classicLevelkey = 1;
        }
        // Past the last level the last level is played again.
        classicLevelkey = Mathf.Min(classicLevelkey, MM.MDataAssetModule().levelInfoDataList.Count);

        // The clamped count is a 1-based position, so 5 reads list index 4. The game starts only
        // when that entry's sortIndex does not exceed the count.
        LevelInfoRowData levelInfoData = MM.MDataAssetModule().levelInfoDataList[classicLevelkey - 1];

        if (levelInfoData.sortIndex <= classicLevelkey)
        {
            ((GamingScene)V.SceneMudule().currentScene).StartGame(BlockMgrType.stageBlockMgr, levelInfoData.key);
            V.UIModule().OpenPanel<MGamePanel>();
        }

        //AD
        _archiveModule.MADStartLevel++;
        // MADStartLevel goes up on every call, even when no game was started above. The
        // start-level ad check runs only for players with neither ad removal nor a subscription.
        if (!_archiveModule.IsRemovedAd() && !_archiveModule.IsInSubscriptionState())
        {
            MObvevanADModule.ADplayerStyle playerStyle = MObvevanADModule.GetPlayerStyle(classicLevelkey);
            if (MADStartLevelModule.AutoShowStartLevelAD(playerStyle, _archiveModule.MADStartLevel))
            {
            }
        }

        OnHideSetting();
    }

    //恢复游戏
    private void OnPlayRestoreGame()
    {
        V.AudioModule().Play(10003);

        // stageKey stays 0 when the archive holds no stage message, and RestoreGame is then called
        // with 0.
        int stageKey = 0;

        StageBlocksMessage _stageMessage = V.ArchiveModule<MArchiveModule>().GetStageMessageFromJsonUtility();
        if (_stageMessage != null)
        {
            stageKey = _stageMessage._key;
        }

        ((GamingScene)V.SceneMudule().currentScene).RestoreGame(BlockMgrType.stageBlockMgr, stageKey);
        V.UIModule().OpenPanel<MGamePanel>();

        OnHideSetting();
    }

    //打开关卡面板
    private void OnOpenChallengePanel()
    {
        V.AudioModule().Play(10003);

        // This panel closes first, and the stage panel opens from the close callback.
        V.UIModule().ClosePanel(GetType(), false, (wPanel) => {
            V.UIModule().OpenPanel<MStagePanel>();
        });

        OnHideSetting();
    }

    //商店
    private void OnShop()
    {
        V.AudioModule().Play(10003);

        V.UIModule().OpenPanel<MShopPanel>();

        // Opening the shop hides its red dot until UpdateUIRedPoint recomputes it on the next
        // Open.
        MV.shopredpoint_recttransform.gameObject.SetActive(false);

        OnHideSetting();
    }

    //评级暂时屏蔽
    private void OnRate()
    {
        V.AudioModule().Play(10003);

        V.UIModule().OpenPanel<MGotoMarketPanel>();

        OnHideSetting();
    }

    #endregion

    #region 设置
    //打开设置界面
    private void OnShowSetting()
    {
        V.AudioModule().Play(10003);

        V.UIModule().OpenPanel<MSettingPanel>();
    }

    //隐藏设置界面
    private void OnHideSetting()
    {
        if (!_isShowedSet)
        {
            return;
        }

        _isShowedSet = false;

        _setting_anim.Play("SetBack");
        _img_setting.color = Color.white;
    }

    //设置音效
    private void OnSound()
    {
        V.AudioModule().Play(10003);

        // Toggles between muted and full volume: any level above zero becomes 0, zero becomes 1,
        // and the sprite changes to match the new state.
        if (V.AudioModule().effect_volume > 0.0)
        {
            _image_sound.sprite = _sound_off;
            V.AudioModule().effect_volume = 0;
        }
        else
        {
            _image_sound.sprite = _sound_on;
            V.AudioModule().effect_volume = 1;
        }
    }

    //设置音乐
    private void OnMusic()
    {
        V.AudioModule().Play(10003);

        // Uses the same on/off rule as OnSound, applied to the music volume and the music sprite.
        if (V.AudioModule().music_volume > 0.0)
        {
            _image_music.sprite = _music_off;
            V.AudioModule().music_volume = 0;
        }
        else
        {
            _image_music.sprite = _music_on;
            V.AudioModule().music_volume = 1;
        }
    }
    #endregion

    //开启个人信息界面
    private void OnOpenPlayer()
    {
        V.AudioModule().Play(10003);

        V.UIModule().OpenPanel<MPlayerPanel>();

        OnHideSetting();
    }

    //开启任务界面
    private void OnOpenTask()
    {
        V.AudioModule().Play(10003);

        V.UIModule().OpenPanel<MTaskPanel>();
        MV.taskredpoint_recttransform.gameObject.SetActive(false);

        OnHideSetting();
    }

    private void OnOpenDailyPanel()
    {
        V.UIModule().OpenPanel<MDailyGiftPanel>();
        MV.dailyredpoint_recttransform.gameObject.SetActive(false);

        OnHideSetting();
    }

    private void OnOpenVipFullPanel()
    {
        MArchiveModule _archiveModule = V.ArchiveModule<MArchiveModule>();
        // Players with a subscription get the tip panel, and all other players get the full panel.
        if (_archiveModule.IsInSubscriptionState())
        {
            V.UIModule().OpenPanel<MVipTipPanel>(true);
        }
        else
        {
            V.UIModule().OpenPanel<MVipFullPanel>(true);
        }

        OnHideSetting();
    }


    //原分享预留给iOS fbBonus
    private void OnShareFacebook()
    {
        V.AudioModule().Play(10003);

        MArchiveModule _archiveModule = V.ArchiveModule<MArchiveModule>();
        // The first use grants a one-time reward through a reward panel. Later uses only store and
        // open the event URL and log the event.
        if (!_archiveModule.IsClickFacebook)
        {
            int _reward = 0;
            EGiftType _tempType = EGiftType.Ball;
            // Easy2VerifyReward fills in the reward type and amount, which start as Ball and 0.
            MM.MDataAssetModule().Easy2VerifyReward(10015, out _reward, out _tempType);

            ButtonStyle style = new ButtonStyle(
              VTools.GetLanguageText(111003),
              new Color(45 / 255f, 168 / 255f, 1),
              V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_f")
             );

            V.UIModule().OpenPanel<MGotFBRewardPanel>(false, null, new RewardPanelArgs(_tempType, _reward, VTools.GetLanguageText(111001), VTools.GetLanguageText(111002),
           style, delegate
           {
               // The reward is marked as claimed only when this callback runs, not when the panel
               // opens.
               _archiveModule.IsClickFacebook = true;

               V.UIModule().OpenPanel<MGiftTipsPanel>(true, null, new GiftTipsArgs(_tempType, _reward, VTools.GetLanguageText(110001), VTools.GetLanguageText(110002)));

               // Ball rewards go to Try2UnlockBall and coin rewards are added to GameCoin. Any
               // other type grants nothing here.
               switch (_tempType)
               {
                   case EGiftType.Ball:
                       _archiveModule.Try2UnlockBall(_reward);
                       break;
                   case EGiftType.Coin:
                       _archiveModule.GameCoin += _reward;
                       break;
                   default:
                       break;
               }

               string reubrl = MM.MObvevanModule().GetFacebookEventURL();
               _archiveModule.FacebookEventURL = reubrl;
               MagicSDKUtil.OpenFaceboolURL(reubrl);
               MagicSDKUtil.MagicOnEvent("Facebook_btn");

               MV.fbp_recttransform.gameObject.SetActive(false);
           }));

        }
        else
        {
            string reubrl = MM.MObvevanModule().GetFacebookEventURL();
            _archiveModule.FacebookEventURL = reubrl;
            MagicSDKUtil.OpenFaceboolURL(reubrl);
            MagicSDKUtil.MagicOnEvent("Facebook_btn");
        }

        OnHideSetting();
    }

    public void OnRateBack()
    {
        // Registered as the "rate" action in OnGotoRate. It hides the button, adds 500 coins, sets
        // IsGetCoinsFromRate to 1 and shows the gift tip.
        HideRateMarketButton();
        MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();
        archiveModule.GameCoin += 500;
        archiveModule.IsGetCoinsFromRate = 1;

        Debug.Log("----->gotomarket, rate,add coins: " + 500);

        V.UIModule().OpenPanel<MGiftTipsPanel>(true, null, new GiftTipsArgs(EGiftType.Coin, 500, VTools.GetLanguageText(110001), VTools.GetLanguageText(110002)));
    }

    public void HideRateMarketButton()
    {
        MV.rate_market_button.gameObject.SetActive(false);
    }

    //打开视频页面
    private void OnShowVideoPanel()
    {
        V.AudioModule().Play(10003);

        V.UIModule().OpenPanel<MFreegemPanel>();

        OnHideSetting();
    }

    #region Update首页UI
    //根据存档数据判断Play按钮的状态并更新UI
    private void CheckAndUpdateHasSaveMSG()
    {
        //检查游戏archive中的关卡信息
        int _stageSortIndex = 0;
        int _stageKey = 0;
        StageBlocksMessage _archiveStageMessageJsonUtility = V.ArchiveModule<MArchiveModule>().GetStageMessageFromJsonUtility();
        if (_archiveStageMessageJsonUtility != null)
        {
            _stageSortIndex = _archiveStageMessageJsonUtility._sortIndex;
            _stageKey = _archiveStageMessageJsonUtility._key;
        }

        MV.play_button.onClick.RemoveAllListeners();
        // A stored sortIndex counts only within 1 to the level count. The stored key must then
        // equal the key of the level at that 1-based position; if it does not, Play starts a new
        // stage instead of restoring. For example, sortIndex 3 with list[2].key of 12 restores
        // only when the saved key is 12.
        if (_stageSortIndex > 0 && _stageSortIndex <= MM.MDataAssetModule().levelInfoDataList.Count)//存档过关了
        {
            int luckyStageKey = MM.MDataAssetModule().levelInfoDataList[_stageSortIndex - 1].key;

            MV.level_text.text = VTools.GetLanguageText(100006) + _stageSortIndex;

            if (luckyStageKey != _stageKey)
            {
                MV.play_button.onClick.AddListener(OnPlayClassic);
                MV.continue_text.text = VTools.GetLanguageText(100005);

                Debug.Log("存档信息顺序与key值错乱，重新打开关卡，清楚存档，打开游戏界面。");
            }
            else
            {
                MV.play_button.onClick.AddListener(OnPlayRestoreGame);
                MV.continue_text.text = VTools.GetLanguageText(100007);

                Debug.Log("存档信息顺序与key值正确，从存档打开，打开游戏界面。");
            }
        }
        else//存档没有过关或解锁第一个关卡
        {
            MV.continue_text.text = VTools.GetLanguageText(100005);

            // Without a usable save, the level label shows the unlocked count capped at the number
            // of levels.
            MV.level_text.text = VTools.GetLanguageText(100006) + Mathf.Min(V.ArchiveModule<MArchiveModule>().UnlockedStageCount, MM.MDataAssetModule().levelInfoDataList.Count);
            MV.play_button.onClick.AddListener(OnPlayClassic);
        }
    }

    //更新升级、任务菜单栏等的小红圈
    private void UpdateUIRedPoint()
    {
        // Each dot is recomputed on every Open. The shop dot shows when IsFreeVideoReady is 0, the
        // daily dot when either daily track is 0, and the task dot when any of the five task
        // groups is not all finished.
        if (MM.MTimeModule().IsFreeVideoReady == 0)
        {
            MV.shopredpoint_recttransform.gameObject.SetActive(true);
        }
        else
        {
            MV.shopredpoint_recttransform.gameObject.SetActive(false);
        }

        MArchiveModule _archiveModule = V.ArchiveModule<MArchiveModule>();
        if (_archiveModule.DailyGiftAdTrack == 0 || _archiveModule.DailyGiftTrack == 0)
        {
            MV.dailyredpoint_recttransform.gameObject.SetActive(true);
        }
        else
        {
            MV.dailyredpoint_recttransform.gameObject.SetActive(false);
        }

        bool isShowTaskAlert = false;
        MTaskModule _taskModule = MM.MTaskModule();
        if (!_taskModule.GetUsePropTask().IsAllFinished() || 
            !_taskModule.GetAddStarsTask().IsAllFinished() ||
            !_taskModule.GetBreakBlockTask().IsAllFinished() || 
            !_taskModule.GetPassLevelTask().IsAllFinished() || 
            !_taskModule.GetUnlockSkinTask().IsAllFinished())
        {
            isShowTaskAlert = true;
        }
        MV.taskredpoint_recttransform.gameObject.SetActive(isShowTaskAlert);
    }

    //根据存档数据更新音乐音效图标
    private void UpdateAudioButtonState()
    {
        if (V.AudioModule().music_volume > 0.0)
        {
            _image_music.sprite = _music_on;
        }
        else
        {
            _image_music.sprite = _music_off;
        }

        if (V.AudioModule().effect_volume > 0.0)
        {
            _image_sound.sprite = _sound_on;
        }
        else
        {
            _image_sound.sprite = _sound_off;
        }
    }

    //更新只领取一次礼物按钮按钮的状态
    private void UpdateFBGiftButtonState()
    {
    }

    //更新免广告按钮显示
    private void UpdateVideoBtnState()
    {
        MArchiveModule _archiveModule = V.ArchiveModule<MArchiveModule>();
        int count = _archiveModule.MADVideoCount;
        // Once MADVideoCount reaches 15, the button stays hidden without asking the SDK. Below
        // that, it needs both a "free" reward ad and the incentive_ad switch.
        if (count >= 15)
        {
            MV.video_button.gameObject.SetActive(false);
            return;
        }

        bool isShowFreeVideoBtn = MagicSingleton<SDKManager>.Instance.HasRewardAd("free")
            && MagicSingleton<SDKManager>.Instance.SwitchState("incentive_ad");
        Debug.Log("----->MHomePanel,isShowFreeVideoBtn : " + isShowFreeVideoBtn);
        MV.video_button.gameObject.SetActive(isShowFreeVideoBtn);
    }
    #endregion
    #region 首次进入游戏需要弹出的游戏窗口
    private bool Try2ShowLimitPromotion()
    {
        // Returns true only when a new sale component is created. A live existing one is left as
        // it is, and the method returns false.
        if (MM.MPromotionModule().isShowingLimit)
        {
            if (_limitSaleComp == null || _limitSaleComp.isDestroyed)
            {
                _limitSaleComp = new MLimitSaleComp(this.rectTransform);
                // Anchors the component to the bottom-left corner of this panel, 75 units right
                // and 130 units up.
                _limitSaleComp.recttransform.anchorMax = new Vector2(0, 0);
                _limitSaleComp.recttransform.anchorMin = new Vector2(0, 0);
                _limitSaleComp.recttransform.anchoredPosition = new Vector2(75, 130);

                return true;
            }
        }

        return false;
    }
    #endregion

    private void OnLoginFacebook()
    {
    }

    private void UpdateUserInfo()
    {
    }

    private void UpdateSDKTaskBtnState()
    {
        // Shows the task offer button only while the SDK reports an offer.
        if (MagicSDKUtil.HasTaskOffer())
        {
            MV.qxtask_button.gameObject.SetActive(true);
        }
        else
        {
            MV.qxtask_button.gameObject.SetActive(false);
        }
    }

    private void OnShowTaskList()
    {
        // Checks again at click time. If the offer is gone, the button is hidden instead of
        // showing anything.
        if (MagicSDKUtil.HasTaskOffer())
        {
            MagicSDKUtil.ShowTaskOffer("gamestart");
        }
        else
        {
            MV.qxtask_button.gameObject.SetActive(false);
        }

        Debug.Log("首页调用ShowTaskOffer");
    }

    private void OnGotoRate()
    {
        V.AudioModule().Play(10003);
        //添加回调
        MagicSingleton<SDKManager>.Instance.AddAction("rate",OnRateBack);
        V.UIModule().OpenPanel<MGotoMarketPanel>();
    }
}
