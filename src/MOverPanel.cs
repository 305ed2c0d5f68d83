/*
 * Runs the end-of-level panel. Open takes an MOverPanelArgs as its first argument and uses it to
 * set the title and to lay out the replay and next buttons by star count. Opened then either shows
 * a rating panel or tries promotions, the native ad and ad counters, and in both cases plays the
 * timed star reveal. Close and Closed undo this: they hide the icon and the native ad, unsubscribe
 * from panel state changes, hide the stars and cancel pending reveal callbacks. While the panel is
 * open, the native ad follows whether this panel is on top, and each button handler updates ad
 * counters before closing the panel and moving on.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Module;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Dalmevia;


public class MOverPanel : MPanel
{
    /// <summary>
    /// Filled from the view in DoStart. Deal2ShowDiamondReward turns on the first one to three
    /// images, and Closed hides them all so the next opening starts blank.
    /// </summary>
    private Image[] _img_stars = new Image[3];

    /// <summary>
    /// Created lazily in Opened and created again if the previous instance was destroyed.
    /// </summary>
    private MItemIconComponent _itemIcon;

    /// <summary>
    /// Captured in Open, so the replay and next callbacks can reach the scene after this panel has
    /// closed.
    /// </summary>
    private GamingScene _currentGamingScene;
    /// <summary>
    /// Assigned only when Open receives a non-empty args array, so an Open without args keeps the
    /// previous value. A first argument of another type sets it to null.
    /// </summary>
    private MOverPanelArgs _openArgs;
    /// <summary>
    /// Cached once in DoStart, so UpdateUIButtonsByArgs can move and resize both buttons on every
    /// Open.
    /// </summary>
    private RectTransform _LeftBtRect;
    private RectTransform _RightBtRect;

    private MOverPanelView MV;

    /// <summary>
    /// Created by Try2ShowLimitPromotion and destroyed in DoDestroy.
    /// </summary>
    private MLimitSaleComp _limitSaleComp;

    /// <summary>
    /// Ids of the delayed star-reveal callbacks. Deal2ShowDiamondReward writes slots 0 to 2, and
    /// Closed passes every slot to RemoveCallBack so a reveal cannot fire after the panel has
    /// closed.
    /// </summary>
    private uint[] _callback = new uint[5];
    
    // native 位置BaseScreenHeight 设计高度 1280
    public const int BaseNWidth = 580;
    /// <summary>
    /// Native ad size in the 720x1280 design space. CheckAndSetNativePosition scales it to the real
    /// screen.
    /// </summary>
    public const int BaseNHeight = 550;
    public const int BaseScreenHeight = 1280;
    public const int BaseScreenWidth = 720;
    /// <summary>
    /// Pixel size and position of the native ad. The initial 100s are overwritten by
    /// CheckAndSetNativePosition in DoStart, before any ShowNativeAD call.
    /// </summary>
    public int NWidth = 100;
    public int NHeight = 100;
    public int NXpos = 100;
    public int NYpos = 100;

    // native已展示
    private bool _adShowState = false;

    /// <summary>
    /// Passes the panel's name key to the base panel.
    /// </summary>
    public MOverPanel() : base("over_panel")
    {

    }

    /// <summary>
    /// One-time setup: caches the view and the button rects, wires every button listener and fills
    /// the star array. The remove-ad button starts hidden, and later code here only ever hides it
    /// again.
    /// </summary>
    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MOverPanelView>();
        _LeftBtRect = MV.left_button.GetComponent<RectTransform>();
        _RightBtRect = MV.right_button.GetComponent<RectTransform>();
        MV.back_button.onClick.AddListener(OnHomeAction);
        MV.shop_button.onClick.AddListener(OnOpenShop);
        MV.removead_button.onClick.AddListener(OnBuyRemoveADs);
        MV.superaim_button.onClick.AddListener(OnBuySuperAim);
        MV.qxtask_button.onClick.AddListener(OnShowTaskList);
        MV.left_button.onClick.AddListener(OnReplayAction);
        MV.right_button.onClick.AddListener(OnNextAction);
        _img_stars[0] = MV.star1_image;
        _img_stars[1] = MV.star2_image;
        _img_stars[2] = MV.star3_image;

        MV.video_button.onClick.AddListener(OnShowVideoPanel);
        MV.reward_recttransform.gameObject.SetActive(false);
        // Runs before any native ad request, so the ad geometry is ready when Opened first needs
        // it.
        CheckAndSetNativePosition();

        // Keeps the coin label current while the panel exists; OnUpdateCoins skips the update
        // until MV is set.
        V.ArchiveModule<MArchiveModule>().onUpdateCoinText += OnUpdateCoins;
        MV.removead_button.gameObject.SetActive(false);
    }


    public override void UpdateLanguage()
    {
        // 移除广告
        MV.removead_text.text = VTools.GetLanguageText(102005);
        // 超级瞄准
        MV.superaim_text.text = VTools.GetLanguageText(102019);
        // Product row 6 stores its price in hundredths. For example, 199 gives 1.99f and the label
        // "$1.99", and 500 gives "$5".
        ProductSheetData PSD = V.SheetData<ProductSheetData>();
        int money = PSD.GetRowData(6).productNMoney;
        MV.supermoney_text.text = "$" + (money / 100f);
    }

    /// <summary>
    /// Order matters here. Args and the scene are captured before the title and the button layout
    /// read them, and the panel-state subscription comes last; Close removes it again.
    /// </summary>
    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        // Requests the server time with no callback.
        MagicSingleton<MGetServerTime>.Instance.GetServerTime(null);

        if (args!=null && args.Length > 0)
        {
            _openArgs = args[0] as MOverPanelArgs;
        }
        _currentGamingScene = V.SceneMudule().currentScene as GamingScene;
        MV.shop_text.text = V.ArchiveModule<MArchiveModule>().GameCoin.ToString();



        // Reads _openArgs without a null check, so the first Open must pass an MOverPanelArgs.
        MV.title_text.text = VTools.GetLanguageText(106001) + _openArgs.sortIndex;
        UpdateUIButtonsByArgs();
        UpdateOwnerBannerState();
        UpdateTaskBtnState();
        UpdateVideoBtnState();

        V.UIModule().onPanelStateChange += OnPanelStateChange;
    }

    /// <summary>
    /// Runs after the panel has opened. The rating board and the promotion and ad path exclude each
    /// other, but the star reveal at the end runs either way.
    /// </summary>
    public override void Opened()
    {
        base.Opened();

        MArchiveModule store = V.ArchiveModule<MArchiveModule>();


        bool flag = false;
        // ShowRateBoard receives the play track and whether the board was already shown or the
        // player has rated. Its out flag picks the star-rate panel over the plain rate panel.
        // Setting IsShowRateBoard to 1 makes the second argument true on every later call.
        if (MagicSDKUtil.ShowRateBoard(store.PlayChallengeTrack, store.IsShowRateBoard == 1 || store.IsRate, out flag))
        {
            if (flag)
            {
                V.UIModule().OpenPanel<MStarRatePanel>();
            }
            else
            {
                V.UIModule().OpenPanel<MRatePanel>();
            }
            store.IsShowRateBoard = 1;
        }
        else
        {
            //显示促销面板派系
            if (!Try2ShowPromotionPanel())
            {
                ShowNativeAD();

                var stageCount = store.UnlockedStageCount;

                // Incremented before the ad check, even for ad-free players. A counter at 3 is
                // passed to AutoShowGameOverAD as 4.
                store.MADGameOver += 1;

                if (!store.IsRemovedAd() && !store.IsInSubscriptionState())
                {
                    var style = MObvevanADModule.GetPlayerStyle(stageCount);
                    var isShow = MADGameOverModule.AutoShowGameOverAD(style, store.MADGameOver);
                    if (isShow)
                    {
                    }
                }
            }
            // 显示通用Icon限时折扣面板
            if (!Try2ShowLimitPromotion())
            {
                // 通用Icon
                if (MM.MObvevanModule().IsNeed2ShowIcon())
                {
                    if (_itemIcon == null || _itemIcon.isDestroyed)
                    {
                        _itemIcon = new MItemIconComponent(this, MV.icon_recttransform, MIconType.overIcon);
                    }
                    // Counts each time the icon is shown.
                    store.ShowIconTrack += 1;
                    _itemIcon.ShowOtherGameIcon(MagicSDKUtil.GetInfo2OverIcon());
                }
            }
        }
        // Reached on both branches, so the stars appear even when a rating panel opens on top.
        Deal2ShowDiamondReward();
    }


    /// <summary>
    /// Hides the icon, the coin reward and the native ad, and removes the panel-state handler
    /// before the base close, so a state change during closing cannot show the ad again.
    /// </summary>
    public override void Close(bool direct = false)
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.HideIcon();
        }
        MV.reward_recttransform.gameObject.SetActive(false);

        V.UIModule().onPanelStateChange -= OnPanelStateChange;

        HideNativeAD();
        base.Close(direct);
    }

    /// <summary>
    /// Runs after closing. It resets the stars and cancels the delayed reveals, including ones
    /// still pending when the player left early.
    /// </summary>
    public override void Closed()
    {
        for (int i = 0; i < _img_stars.Length; i++)
        {
            _img_stars[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _callback.Length; i++)
        {
            V.CallBackModule().RemoveCallBack(_callback[i]);
        }
        
        base.Closed();
    }

    /// <summary>
    /// Each component is destroyed only if it exists and is not already destroyed. The sale
    /// component also needs a live game object.
    /// </summary>
    public override void DoDestroy()
    {
        if (_itemIcon != null && !_itemIcon.isDestroyed)
        {
            _itemIcon.DoDestroy();
        }
        if (_limitSaleComp != null && !_limitSaleComp.isDestroyed && _limitSaleComp.gameobject != null)
        {
            _limitSaleComp.DoDestroy();
        }

        base.DoDestroy();
    }


    /// <summary>
    /// MV is null until DoStart runs, so coin events arriving earlier are ignored.
    /// </summary>
    private void OnUpdateCoins(int coins)
    {
        if (MV != null)
        {
            MV.shop_text.text = coins.ToString();
        }
    }

    #region Action

    /// <summary>
    /// The back key behaves like the home button.
    /// </summary>
    public override void OnPressBack()
    {
        base.OnPressBack();

        OnHomeAction();
    }

    /// <summary>
    /// Increments MADGameOverNext, like OnNextAction. The "restart" interstitial depends on
    /// MADInGameReplay, which is read here but not changed. The restart happens inside the game
    /// panel's open callback, so the scene restarts only after the panel is up.
    /// </summary>
    public void OnReplayAction()
    {
        MArchiveModule store = V.ArchiveModule<MArchiveModule>();
        var stageCount = store.UnlockedStageCount;
        store.MADGameOverNext += 1;



        if (!store.IsRemovedAd() && !store.IsInSubscriptionState())
        {
            if (store.MADInGameReplay > 1 && !store.IsRemovedAd())
            {
                Debug.Log("----->MOverPanel :: SDKManager.Instance.ShowInterstitial");
                MagicSingleton<SDKManager>.Instance.ShowInterstitial("restart");
            }
            var style = MObvevanADModule.GetPlayerStyle(stageCount);
            var isShow = MADGameOverNextModule.AutoShowGameOverNextAD(style, store.MADGameOverNext);
            if (isShow)
            {
            }
        }

        V.UIModule().ClosePanel(this.GetType(), false, obj =>
        {
            V.UIModule().OpenPanel<MGamePanel>(false, a =>
            {
                _currentGamingScene.RestartGame();
            });
        });
    }

    /// <summary>
    /// sortIndex is used directly as an index into levelInfoDataList, and only values from 1 to
    /// Count-1 start a level. With 10 entries, a sortIndex of 9 starts entry 9, while 0 or 10 opens
    /// the home panel.
    /// </summary>
    public void OnNextAction()
    {
        MArchiveModule store = V.ArchiveModule<MArchiveModule>();
        var stageCount = store.UnlockedStageCount;
        store.MADGameOverNext += 1;


        if (!store.IsRemovedAd() && !store.IsInSubscriptionState())
        {
            var style = MObvevanADModule.GetPlayerStyle(stageCount);
            var isShow = MADGameOverNextModule.AutoShowGameOverNextAD(style, store.MADGameOverNext);
            if (isShow)
            {
            }
        }

        V.UIModule().ClosePanel(this.GetType(), false, obj =>
        {
            if (_openArgs.sortIndex > 0 && _openArgs.sortIndex < MM.MDataAssetModule().levelInfoDataList.Count)
            {
                _currentGamingScene.StartGame(BlockMgrType.stageBlockMgr, MM.MDataAssetModule().levelInfoDataList[_openArgs.sortIndex].key);
                V.UIModule().OpenPanel<MGamePanel>();
            }
            else
            {
                V.UIModule().OpenPanel<MHomePanel>(true);
            }
        });
    }

    /// <summary>
    /// Opens the shop over this panel without closing it.
    /// </summary>
    private void OnOpenShop()
    {
        V.UIModule().OpenPanel<MShopPanel>(true);
    }

    /// <summary>
    /// Plays a sound and closes this panel, then tells the scene to close the game. Closing the
    /// game panel opens home, and home's open callback runs the VIP popup. The counter and ad check
    /// below run straight after these requests, without waiting for their callbacks.
    /// </summary>
    public void OnHomeAction()
    {
        V.AudioModule().Play(10003);

        V.UIModule().ClosePanel<MOverPanel>(true);
        ((GamingScene)V.SceneMudule().currentScene).CloseGameAndToHomePanel(false);

        V.UIModule().ClosePanel<MGamePanel>(false, p =>
        {
            V.UIModule().OpenPanel<MHomePanel>(true, p2 =>
            {
                MM.MTimeModule().Try2ShowVipPop("GameResult");
            });
        });


        MArchiveModule store = V.ArchiveModule<MArchiveModule>();
        var stageCount = store.UnlockedStageCount;

        // Incremented for every player; only the ad check is skipped for ad-free or subscribed
        // players.
        store.MADInGameLeave += 1;


        if (!store.IsRemovedAd() && !store.IsInSubscriptionState())
        {
            var style = MObvevanADModule.GetPlayerStyle(stageCount);
            var isShow = MADInGameLeaveModule.AutoShowInGameLeaveAD(style, store.MADInGameLeave);
            if (isShow)
            {
            }
        }

    }

    /// <summary>
    /// If purchasing is ready, requests product row 20001 unless ads are already removed, in which
    /// case it does nothing. If purchasing is not ready, it shows an error tip instead.
    /// </summary>
    private void OnBuyRemoveADs()
    {
        if (VEntry.instance.iap.inited)
        {
            ProductRowData roeData = V.SheetData<ProductSheetData>().GetRowData(20001);
            if (!V.ArchiveModule<MArchiveModule>().IsRemovedAd() )
            {
                VEntry.instance.iap.RequestPurchasing(roeData.key);
            }
        }
        else
        {
            V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText(112005), V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"), new Vector2(85, 85)));
        }
    }

    /// <summary>
    /// Registers the success action under "superAim" before Pay, so the callback is in place when
    /// the payment returns. "6" is the same number as the product row whose price UpdateLanguage
    /// shows.
    /// </summary>
    private void OnBuySuperAim()
    {
        MagicSingleton<SDKManager>.Instance.AddAction("superAim", PaySuperAimSuccess);
        MagicSingleton<SDKManager>.Instance.Pay("6");
    }

    /// <summary>
    /// Marks the player as a gold-aim player and confirms with a tip panel.
    /// </summary>
    public void PaySuperAimSuccess()
    {
        MArchiveModule store = V.ArchiveModule<MArchiveModule>();
        store.SetToGoldAimPlayer();
        V.UIModule().OpenPanel<MSuperAimTipPanel>(false, null, new SuperAimTipPanelArgs(VTools.GetLanguageText(102019), VTools.GetLanguageText(102021)));
    }


    //付费回调
    private void PurchasingResultCallBack(bool result, int id, PurchaseFailureReason reason)
    {
        // Detaches itself only for id 20002; other ids leave the handler attached.
        if (id == 20002)
        {
            VEntry.instance.iap.onPurchaseResult -= PurchasingResultCallBack;
        }
    }

    /// <summary>
    /// Plays a sound and opens the free-gem panel.
    /// </summary>
    private void OnShowVideoPanel()
    {
        V.AudioModule().Play(10003);
        V.UIModule().OpenPanel<MFreegemPanel>(false, null);
    }

    #endregion


    /// <summary>
    /// 星星特效播放
    /// </summary>
    private void Deal2ShowDiamondReward()
    {
        // Star counts 1 to 3 show the first star at once, then one more every 0.4 s. A count of 0
        // shows the "failed" interstitial. Any value above 3 does nothing. For 1 to 3 stars, the
        // "success" interstitial appears only when sortIndex is even, so level 4 shows it and
        // level 5 does not.
        if (_openArgs != null)
        {
            switch (_openArgs.stars)
            {
                case 0:
                    MagicSingleton<SDKManager>.Instance.ShowInterstitial("failed");
                    break;
                case 1:
                    V.AudioModule().Play(10006);
                    _img_stars[0].gameObject.SetActive(true);
                    V.AudioModule().Play(10013);

                    if (_openArgs.sortIndex % 2 == 0)
                    {
                        MagicSingleton<SDKManager>.Instance.ShowInterstitial("success");
                    }
                    break;
                case 2:
                    V.AudioModule().Play(10006);
                    _img_stars[0].gameObject.SetActive(true);
                    V.AudioModule().Play(10013);

                    _callback[0] = V.CallBackModule().AddCallBack(0.4f, args =>
                    {
                        _img_stars[1].gameObject.SetActive(true);
                        V.AudioModule().Play(10013);
                    });

                    if (_openArgs.sortIndex % 2 == 0)
                    {
                        MagicSingleton<SDKManager>.Instance.ShowInterstitial("success");
                    }
                    break;
                case 3:
                    //钻石+5
                    if (_openArgs.isReward)
                    {
                        // The 5 coins are added at once, but the "+5" label appears only at 1.2 s,
                        // after the third star.
                        V.ArchiveModule<MArchiveModule>().GameCoin += 5;
                    }
                    V.AudioModule().Play(10007);
                    _img_stars[0].gameObject.SetActive(true);
                    V.AudioModule().Play(10013);


                    _callback[0] = V.CallBackModule().AddCallBack(0.4f, args =>
                    {
                        _img_stars[1].gameObject.SetActive(true);
                        V.AudioModule().Play(10013);
                    });

                    _callback[1] = V.CallBackModule().AddCallBack(0.8f, args =>
                    {
                        _img_stars[2].gameObject.SetActive(true);
                        V.AudioModule().Play(10013);
                    });

                    _callback[2] = V.CallBackModule().AddCallBack(1.2f, args =>
                    {
                        // The condition is checked again when the callback runs, because the
                        // reward label must not appear for levels without a reward.
                        if (_openArgs.isReward)
                        {
                            V.AudioModule().Play(10012);
                            MV.coin_text.text = "+" + 5;
                            MV.reward_recttransform.gameObject.SetActive(true);
                        }
                    });
                    if (_openArgs.sortIndex % 2 == 0)
                    {
                        MagicSingleton<SDKManager>.Instance.ShowInterstitial("success");
                    }

                    break;
                default:
                    break;
            }

        }
    }


    /// <summary>
    /// Three layouts. Three stars show only the next button, centred and 350 wide. One or two stars
    /// show both buttons, 260 wide, at x = -160 and x = 160. Zero or fewer stars show only the
    /// replay button, centred. Null args leave the previous layout in place.
    /// </summary>
    private void UpdateUIButtonsByArgs()
    {
        if (_openArgs != null)
        {
            if (_openArgs.stars > 0)
            {
                if (_openArgs.stars == 3)
                {
                    MV.right_button.gameObject.SetActive(true);
                    _RightBtRect.anchoredPosition = new Vector2(0, 260);
                    _RightBtRect.sizeDelta = new Vector2(350, 93);

                    MV.left_button.gameObject.SetActive(false);

                }
                else
                {
                    MV.left_button.gameObject.SetActive(true);
                    _LeftBtRect.anchoredPosition = new Vector2(-160, 260);
                    _LeftBtRect.sizeDelta = new Vector2(260, 93);

                    MV.right_button.gameObject.SetActive(true);
                    _RightBtRect.anchoredPosition = new Vector2(160, 260);
                    _RightBtRect.sizeDelta = new Vector2(260, 93);
                }
                
            }
            else
            {
                MV.left_button.gameObject.SetActive(true);
                _LeftBtRect.anchoredPosition = new Vector2(0, 260);
                _LeftBtRect.sizeDelta = new Vector2(350, 93);

                MV.right_button.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hidden for good once MADVideoCount reaches 15; otherwise shown only while a "gift" reward ad
    /// is available.
    /// </summary>
    private void UpdateVideoBtnState()
    {
        MArchiveModule store = V.ArchiveModule<MArchiveModule>();
        var adVideoCount = store.MADVideoCount;
        if (adVideoCount >= 15)
        {
            MV.video_button.gameObject.SetActive(false);
            return;
        }
        // 是否可显示
        bool isShow = MagicSingleton<SDKManager>.Instance.HasRewardAd("gift");
        MV.video_button.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// 显示限时折扣
    /// </summary>
    /// <returns></returns>
    private bool Try2ShowLimitPromotion()
    {
        // Returns true whenever a limited sale is active, even if the component already exists.
        // Setting both anchors to (1,1) pins it to the panel's top-right corner, 84 px left and
        // 245 px down.
        if (MM.MPromotionModule().isShowingLimit)
        {
            if (_limitSaleComp == null || _limitSaleComp.isDestroyed)
            {
                _limitSaleComp = new MLimitSaleComp(rectTransform);
                _limitSaleComp.recttransform.anchorMax = new Vector2(1.0f, 1.0f);
                _limitSaleComp.recttransform.anchorMin = new Vector2(1.0f, 1.0f);
                _limitSaleComp.recttransform.anchoredPosition = new Vector2(-84, -245);
            }
            return true;
        }

        return false;
    }
    /// <summary>
    /// Returns whether the promotion module showed its game-over promotion.
    /// </summary>
    private bool Try2ShowPromotionPanel()
    {
        return MM.MPromotionModule().ShowOverPromotion();
    }

    /// <summary>
    /// Adds one to OwnBanerNum on every Open. isAdFree is true while ads are not removed, and
    /// isSuperAimPlayerState is true while the player is not yet a super-aim player. Taken
    /// together, the four branches show super aim only for players who don't have it, and hide the
    /// remove-ad button whenever ads are removed.
    /// </summary>
    private void UpdateOwnerBannerState()
    {
        MUIModule uiModule = V.UIModule<MUIModule>();
        uiModule.OwnBanerNum += 1;
        bool isAdFree = true;
        bool isSuperAimPlayerState = true;
        MArchiveModule store = V.ArchiveModule<MArchiveModule>();
        if (store.IsRemovedAd())
        {
            isAdFree = false;
        }
        if (store.IsSuperAimPlayer())
        {
            isSuperAimPlayerState = false;
        }
        if (isSuperAimPlayerState && isAdFree)
        {
            MV.superaim_button.gameObject.SetActive(true);
        }
        else if (isSuperAimPlayerState && !isAdFree)
        {
            MV.superaim_button.gameObject.SetActive(true);
            MV.removead_button.gameObject.SetActive(false);
        }
        else if (!isSuperAimPlayerState && isAdFree)
        {
            MV.superaim_button.gameObject.SetActive(false);
        }
        else
        {
            MV.superaim_button.gameObject.SetActive(false);
            MV.removead_button.gameObject.SetActive(false);
        }
    }

    private void UpdateTaskBtnState()
    {
        if (MagicSDKUtil.HasTaskOffer())
        {
            MV.qxtask_button.gameObject.SetActive(true);
            // Moves the title 45 px left to make room for the task button, and back to centre when
            // the button is hidden.
            MV.title_text.rectTransform.anchoredPosition = new Vector2(-45, -70);
        }
        else
        {
            MV.qxtask_button.gameObject.SetActive(false);
            MV.title_text.rectTransform.anchoredPosition = new Vector2(0, -70);
        }
    }

    private void OnShowTaskList()
    {
        // The offer is checked again on click. If it has gone, the button hides itself.
        if (MagicSDKUtil.HasTaskOffer())
        {
            MagicSDKUtil.ShowTaskOffer("gameover");
        }
        else
        {
            MV.qxtask_button.gameObject.SetActive(false);
        }
        Debug.Log("结算界面调用ShowTaskOffer");
    }





    /// <summary>
    /// 获得Native最佳显示参数
    /// </summary>
    public void CheckAndSetNativePosition()
    {
        // Scales the design box to the screen and centres it. On a 1080x1920 screen, the width is
        // 580/720*1080 = 870, NXpos is (1080-870)/2 = 105, the height is 550/1280*1920 = 825, and
        // NYpos is ceil(547.5) = 548.
        NWidth = Mathf.CeilToInt(1f*BaseNWidth/BaseScreenWidth*Screen.width);
        NXpos = Mathf.CeilToInt((Screen.width-NWidth)/2.0f);

        NHeight = Mathf.CeilToInt(1f*BaseNHeight/BaseScreenHeight*Screen.height);
        NYpos = Mathf.CeilToInt((Screen.height-NHeight)/2.0f);
    }




    /// <summary>
    /// Ignores its arguments. Any panel change re-checks whether this panel is on top, showing the
    /// native ad if so and hiding it otherwise.
    /// </summary>
    private void OnPanelStateChange(VPanel panel, EPanelState state)
    {
        if (V.UIModule().IsPanelOnTop(this))
        {
            ShowNativeAD();
        }
        else
        {
            HideNativeAD();
        }
    }

    /// <summary>
    /// _adShowState stops repeated show requests while the ad is up. Ad-free or subscribed players
    /// go to the else branch instead, which clears the flag and hides both native ad paths.
    /// </summary>
    private void ShowNativeAD()
    {
        if (_adShowState)
        {
            return;
        }
        MArchiveModule store = V.ArchiveModule<MArchiveModule>();
        if (!store.IsRemovedAd() && !store.IsInSubscriptionState())
        {
            _adShowState = true;
            Debug.Log("----->展示Over 原生广告");
            // The SDKManager placement is passed "failed" for zero stars (a lost level) and
            // "success" for any other count. A null _openArgs skips this call but still reaches
            // MagicShowNative below.
            if (_openArgs != null)
            {
                switch (_openArgs.stars)
                {
                    case 0:
                        MagicSingleton<SDKManager>.Instance.ShowNative(NWidth, NHeight, NXpos, NYpos, "failed");
                        break;
                    default:
                        MagicSingleton<SDKManager>.Instance.ShowNative(NWidth, NHeight, NXpos, NYpos, "success");
                        break;
                }
            }

            MagicSDKUtil.MagicShowNative(NWidth, NHeight, NXpos, NYpos);
        }
        else
        {
            _adShowState = false;
            MagicSDKUtil.MagicHideNative();
           
            MagicSingleton<SDKManager>.Instance.HideNative();
        }
    }
    /// <summary>
    /// Clears the flag so the next ShowNativeAD can show the ad again.
    /// </summary>
    private void HideNativeAD()
    {
        Debug.Log("隐藏Over 原生广告");
        MagicSDKUtil.MagicHideNative();
        _adShowState = false;
    }
}

/// <summary>
/// Read-only result of one level, passed as the first Open argument. stars drives the button
/// layout, the star reveal and the interstitial placement. sortIndex feeds the title, the
/// next-level index and the even-level check. isReward controls the 5-coin award.
/// </summary>
public class MOverPanelArgs
{
    public readonly int score;
    public readonly int stars;
    public readonly bool isReward;
    public readonly int sortIndex;

    public MOverPanelArgs(int score, int stars, bool isReward, int sortIndex)
    {
        this.score = score;
        this.stars = stars;
        this.isReward = isReward;
        this.sortIndex = sortIndex;
    }
}
