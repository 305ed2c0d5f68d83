/*
 * Shop panel with two tabs, a ball-skin list and a product list, each drawn through a
 * UGUIEndlessScrollV that creates one item component per data row, plus a rewarded-video strip
 * with five step markers. DoStart fetches the view, loads sprites, wires the buttons, builds the
 * product list once and subscribes to the archive module's coin and video-count events, which
 * DoDestroy removes again. Open rebuilds the skin list, refreshes both lists, redraws the video
 * strip, selects the money tab and can pause the game. Close tears down the skin list and restores
 * the saved time scale. Video results come back through SDKManager actions registered just before
 * a video is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using Dalmevia;

public class MShopPanel : MPanel
{
    /// <summary>
    /// Time scale saved when the panel pauses the game; -1 means nothing is saved, and Close
    /// restores only a positive value before setting this back to -1.
    /// </summary>
    private float _gameTimeScale = -1f;

    private MShopPanelView MV;

    /// <summary>
    /// Tab background sprites: _storebg_a is shown with the money list and _storebg_b with the skin
    /// list.
    /// </summary>
    private Sprite _storebg_a;
    private Sprite _storebg_b;

    /// <summary>
    /// Step-marker sprites for the video strip: _tapVideo marks the current step and _tapNormal
    /// every other step.
    /// </summary>
    private Sprite _tapVideo;
    private Sprite _tapNormal;
    
    //球列表
    private const int _ballscolumnMax = 3;
    /// <summary>
    /// Created on every Open and removed on every Close, so it is null while the panel is closed;
    /// UpdateBallSkinsList also rebuilds it after a delay.
    /// </summary>
    private UGUIEndlessScrollV<MItemShopComponent, BallRowData> _ballsEndlessScrollV;

    //金币列表
    private const int _moneycolumnMax = 3;
    /// <summary>
    /// Built once in DoStart and kept across Open and Close; Close only resets its item positions,
    /// and only DoDestroy removes it.
    /// </summary>
    private UGUIEndlessScrollV<MItemPurchaseComp, ProductRowData> _moneyEndlessScrollV;

    /// <summary>
    /// Five entries each, index i holding the view's tap(i+1) image or text; UpdateRewardUIState
    /// loops over exactly these five.
    /// </summary>
    private Image[] tapImageArray;
    private Text[] tapTextArray;

    //credits
    private List<ProductRowData> _productRowDatas = new List<ProductRowData>();

    /// <summary>
    /// Image on the video button, cached so UpdateRewardUIState can tint it to show whether the
    /// button is active.
    /// </summary>
    private Image _watchAdImage;

    public MShopPanel() : base("shop_panel")
    {  
    }

    public override List<string> PreLoadComponents(params object[] args)
    {
        // The base preload list is extended in place with the item, money and purchase component
        // assets and then returned.
        List<string> preload = base.PreLoadComponents(args);

        preload.Add(V.UIModule().GetUIAssetShortPath("item_shop_component", EUIAsset.Component));

        preload.Add(V.UIModule().GetUIAssetShortPath("money_comp", EUIAsset.Component));
        preload.Add(V.UIModule().GetUIAssetShortPath("store_purchase_comp", EUIAsset.Component));

        return preload;
    }

    public override void DoStart()
    {
        base.DoStart();


        // Both step sprites must be loaded before the first UpdateRewardUIState call in Open,
        // which assigns them to the markers.
        VAtlasPool pool = V.Pool<VAtlasPool>();

        _tapNormal = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "img_arrow_a");
        _tapVideo = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "img_arrow_b");

        // MV has to be set before the Init and Deal2 calls below, which all read view fields.
        MV = GetView<MShopPanelView>();



        // InitVideoComponent fills the marker arrays that UpdateRewardUIState indexes, so it has
        // to run before the video-count handler is subscribed.
        InitVideoComponent();

        InitStoreTagComponents();

        // The product list is built only here, once per panel instance; Open only refreshes it.
        Deal2MoneyScrollView();

        MV.back_button.onClick.AddListener(OnClose);

        MArchiveModule arcM = V.ArchiveModule<MArchiveModule>();

        // The coin label follows coin changes for as long as the panel exists, including while it
        // is closed.
        arcM.onUpdateCoinText += OnUpdateCoins;

        // Both handlers are removed from the archive module in DoDestroy.
        arcM.onUpdateMADVideoCount += UpdateRewardUIState;
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(102001);
        MV.moneyshop_text.text = VTools.GetLanguageText(102008);
        MV.skinshop_text.text = VTools.GetLanguageText(102007);
        string rewardText = VTools.GetLanguageText(140002);
        // The reward tip fills the first format slot of its language text with 50.
        MV.rewardtip_text.text = string.Format(VTools.GetLanguageText(140002), 50);
    }

    //args = isFromInGame
    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        MArchiveModule arcM = V.ArchiveModule<MArchiveModule>();

        // The coin label is read from the archive on each Open; later changes arrive through
        // OnUpdateCoins.
        MV.diamond_text.text = arcM.GameCoin.ToString();

        // The skin list is rebuilt from the current unlock state, then both lists redraw the items
        // they are showing.
        Deal2SkinScrollView();
        Deal2RefleshSkinItem();
        Deal2RefleshMoneyItem();

        // Draws the video strip for the stored count without waiting for a count-change event.
        UpdateRewardUIState(arcM.MADVideoCount);

        //初始化显示点数列表
        OnShowMoneyList();

        // args[0] is expected to be a bool[] whose first entry says the panel was opened during
        // play; in that case the current time scale is saved and the game is frozen at 0 until
        // Close.
        if (args.Length > 0)
        {
            bool[] openArgs = args[0] as bool[];
            if (openArgs[0])
            {
                //游戏中暂停游戏
                _gameTimeScale = Time.timeScale;
                Time.timeScale = 0f;
            }
        }

        MagicSDKUtil.MagicHideNative();

        MV.icon_ad_image.gameObject.SetActive(MagicSingleton<SDKManager>.Instance.ShowAdTip());
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);

        // The skin scroller is discarded on close and created again by the next Open, so unlock
        // changes made meanwhile show up on reopening.
        if(_ballsEndlessScrollV != null)
        {
            _ballsEndlessScrollV.RemoveEndlessControll();
            _ballsEndlessScrollV = null;
        }

        if(_moneyEndlessScrollV != null)
        {
            _moneyEndlessScrollV.ResetItemPostion();
        }

        // A value of -1 means Open did not pause the game, so the time scale is left as it is.
        if (_gameTimeScale > 0f)
        {
            Time.timeScale = _gameTimeScale;
            _gameTimeScale = -1f;
        }
    }

    public override void DoDestroy()
    {
        // Removes the same two handlers DoStart added, so the archive module keeps no reference to
        // this panel after it is destroyed.
        MArchiveModule arcM = V.ArchiveModule<MArchiveModule>();

        arcM.onUpdateCoinText -= OnUpdateCoins;
        arcM.onUpdateMADVideoCount -= UpdateRewardUIState;

        // Either scroller may already be null here, the skin one after any Close.
        if (_ballsEndlessScrollV != null)
        {
            _ballsEndlessScrollV.RemoveEndlessControll();
            _ballsEndlessScrollV = null;
        }

        if (_moneyEndlessScrollV != null)
        {
            _moneyEndlessScrollV.RemoveEndlessControll();
            _moneyEndlessScrollV = null;
        }

        base.DoDestroy();
    }

    public override void OnPressBack()
    {
        base.OnPressBack();
        // The back key plays the click sound and closes the panel, just like the back button.
        OnClose();
    }

    /// <summary>
    /// Moves the selection frame onto an item: SetAsLastSibling draws it above its siblings, then
    /// the item's anchoredPosition and sizeDelta are copied and rotation and scale are cleared.
    /// Copying anchoredPosition only lines the frame up when the frame and the item share the same
    /// parent and anchors.
    /// </summary>
    public void SelectedItem(RectTransform rect)
    {
        MV.selectskin_recttransform.SetAsLastSibling();
        MV.selectskin_recttransform.anchoredPosition = rect.anchoredPosition;
        MV.selectskin_recttransform.rotation = Quaternion.identity;
        MV.selectskin_recttransform.localScale = Vector3.one;
        MV.selectskin_recttransform.sizeDelta = rect.sizeDelta;
        MV.selectskin_recttransform.gameObject.SetActive(true);
    }

    private void OnUpdateCoins(int coins)
    {
        MV.diamond_text.text = coins.ToString();
    }

    private void OnClose()
    {
        V.AudioModule().Play((int)EAudioKey.UI_BtnClick);

        V.UIModule().ClosePanel<MShopPanel>(false);
    }



    #region ------------------------分页------------------
    /// <summary>
    /// Loads both tab backgrounds and binds each tab button to its list handler; the tab shown
    /// first is chosen by Open.
    /// </summary>
    private void InitStoreTagComponents()
    {
        _storebg_a = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_store_a");

        _storebg_b = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_store_b");


        MV.skinshop_button.onClick.AddListener(OnShowBallsList);
        MV.moneyshop_button.onClick.AddListener(OnShowMoneyList);
    }
    
    /// <summary>
    /// Only one list is active at a time: each tab handler shows its own scroll rect, hides the
    /// other one and swaps the tab background.
    /// </summary>
    private void OnShowBallsList()
    {
        MV.skin_scrollrect.gameObject.SetActive(true);
        MV.money_scrollrect.gameObject.SetActive(false);
        MV.tagbg_image.sprite = _storebg_b;
    }

    private void OnShowMoneyList()
    {
        MV.skin_scrollrect.gameObject.SetActive(false);
        MV.money_scrollrect.gameObject.SetActive(true);
        MV.tagbg_image.sprite = _storebg_a;
    }
    #endregion

    #region ----------------skinScrollView-------------

    /// <summary>
    /// Builds the skin row list and a new scroller over it. A ball with specialIndex &gt;= 0 is
    /// listed only when IsUnlockedBall returns true; any other ball is listed when its shopIndex is
    /// &gt;= 0, so a ball with both indexes is judged by specialIndex alone. Special balls are
    /// sorted by specialIndex and placed first, with shop balls following by shopIndex: specials 2
    /// and 0 with shop balls 1 and 0 give special 0, special 2, shop 0, shop 1.
    /// </summary>
    private void Deal2SkinScrollView()
    {
        List<BallRowData> lockBallRowDatas = new List<BallRowData>();
        List<BallRowData> unLockBallRowDatas = new List<BallRowData>();

        if(unLockBallRowDatas.Count == 0)
        {
            BallSheetData tableData = V.SheetData<BallSheetData>();

            MArchiveModule arcModule = V.ArchiveModule<MArchiveModule>();

            foreach (KeyValuePair<int, BallRowData> item in tableData.key2RowDataDict)
            {
                int itemKey = item.Key;

                if (item.Value.specialIndex >= 0)
                {
                    //公式球：已解锁
                    bool isHaveUnLock = arcModule.IsUnlockedBall(itemKey);
                    if (isHaveUnLock)
                    {
                        lockBallRowDatas.Add(item.Value);
                    }
                }
                else if (item.Value.shopIndex >= 0)
                {
                    unLockBallRowDatas.Add(item.Value);
                }
            }

            lockBallRowDatas.Sort((BallRowData x, BallRowData y) => {
                return x.specialIndex.CompareTo(y.specialIndex);
            });

            unLockBallRowDatas.Sort((BallRowData x, BallRowData y) => {
                return x.shopIndex.CompareTo(y.shopIndex);
            });

            //将已解锁的插入到最前面
            unLockBallRowDatas.InsertRange(0, lockBallRowDatas);

        }

        // The content offset is reset to zero so a rebuilt list does not keep the old scroll
        // offset.
        MV.skin_scrollrect.content.anchoredPosition = new Vector2(0f, 0f);

        Rect content_rt = MV.skin_scrollrect.GetComponent<RectTransform>().rect;
            // The scroller gets the viewport height, three columns, a 200 by 200 size, 15 units of
            // padding on each side, true as its seventh argument and a factory that creates one
            // MItemShopComponent under the skin content for each row.
            _ballsEndlessScrollV = new UGUIEndlessScrollV<MItemShopComponent, BallRowData>(MV.skin_scrollrect, 
                                                                                            content_rt.height,
                                                                                            _ballscolumnMax,
                                                                                            new Vector2(200f,200f),
                                                                                            new RectOffset(15, 15, 15, 15),
                                                                                            unLockBallRowDatas,
                                                                                            true,
                                                                                            (BallRowData message) =>
                                                                                            {
                                                                                                return new MItemShopComponent(message, MV.skin_scrollrect.content);
                                                                                            },
                                                                                            true
                                                                                            );
    }

    /// <summary>
    /// Does nothing when no skin scroller exists, as between Close and the next Open.
    /// </summary>
    public void Deal2RefleshSkinItem()
    {
        if(_ballsEndlessScrollV != null)
        {
            _ballsEndlessScrollV.RefleshAllShowingItemsState();
        }
    }

    //更新球皮肤显示列表
    public void UpdateBallSkinsList()
    {
        // Until the delayed rebuild runs, _ballsEndlessScrollV stays null, so Deal2RefleshSkinItem
        // does nothing during that time.
        if (_ballsEndlessScrollV != null)
        {
            _ballsEndlessScrollV.RemoveEndlessControll();
            _ballsEndlessScrollV = null;
        }

        // The last DelayedCall argument makes DOTween ignore Time.timeScale, so the rebuild still
        // runs after 0.3 seconds while Open has the game paused at 0.
        DOVirtual.DelayedCall(0.3f, () =>
        {
            Deal2SkinScrollView();
            Deal2RefleshSkinItem();
        }, true);
    }
    #endregion

    #region ----------------moneyScrollView-------------

    /// <summary>
    /// _productRowDatas is filled only while it is empty, so this filter runs once per panel
    /// instance and later archive changes do not remove rows. Rows need productSort &gt;= 0; key
    /// 20001 is kept only while IsRemovedAd() is false, key 20002 only while IsSuperAimPlayer() is
    /// false, and the kept rows are sorted in ascending productSort order.
    /// </summary>
    private void Deal2MoneyScrollView()
    {
        if(_productRowDatas.Count == 0)
        {
            ProductSheetData productTable = V.SheetData<ProductSheetData>();
            foreach(ProductRowData item in productTable.key2RowDataDict.Values)
            {
                if(item.productSort >= 0)
                {
                    if (item.key == 20001)
                    {
                        if (V.ArchiveModule<MArchiveModule>().IsRemovedAd() == false)
                        {
                            _productRowDatas.Add(item);
                        }
                    }
                    else if (item.key == 20002)
                    {
                        if (V.ArchiveModule<MArchiveModule>().IsSuperAimPlayer() == false)
                        {
                            _productRowDatas.Add(item);
                        }
                    }
                    else
                    {
                        _productRowDatas.Add(item);
                    }
                }
            }

            _productRowDatas.Sort((ProductRowData x, ProductRowData y) =>
            {
                return x.productSort.CompareTo(y.productSort);
            });
        }

        Rect content_rt = MV.money_scrollrect.GetComponent<RectTransform>().rect;


        // Same scroller type as the skin list, but with a 200 by 300 size, padding of 20, 20, 20
        // and 40, false as the seventh argument, and MItemPurchaseComp items created under the
        // money content.
        _moneyEndlessScrollV = new UGUIEndlessScrollV<MItemPurchaseComp, ProductRowData>(MV.money_scrollrect,
                                                                                         content_rt.height,
                                                                                         _moneycolumnMax,
                                                                                         new Vector2(200f, 300f),
                                                                                         new RectOffset(20, 20, 20, 40),
                                                                                         _productRowDatas,
                                                                                         false,
                                                                                         (ProductRowData message) =>
                                                                                         {
                                                                                             return new MItemPurchaseComp(message, MV.money_scrollrect.content);
                                                                                         },
                                                                                         true
                                                                                         );
    }

    public void Deal2RefleshMoneyItem()
    {
        if (_moneyEndlessScrollV != null)
        {
            _moneyEndlessScrollV.RefleshAllShowingItemsState();
        }
    }

    #endregion

    /// <summary>
    /// 观看广告功能
    /// </summary>
    private void InitVideoComponent()
    {
        tapImageArray = new Image[5];
        tapImageArray[0] = MV.tap1_image;
        tapImageArray[1] = MV.tap2_image;
        tapImageArray[2] = MV.tap3_image;
        tapImageArray[3] = MV.tap4_image;
        tapImageArray[4] = MV.tap5_image;

        tapTextArray = new Text[5];
        tapTextArray[0] = MV.tap1_text;
        tapTextArray[1] = MV.tap2_text;
        tapTextArray[2] = MV.tap3_text;
        tapTextArray[3] = MV.tap4_text;
        tapTextArray[4] = MV.tap5_text;

        _watchAdImage = MV.video_button.GetComponent<Image>();

        MV.video_button.onClick.AddListener(OnWatchAds);
    }

    /// <summary>
    /// Redraws the video strip for count videos watched; it is called from Open and by the archive
    /// module's count event. The button is hidden, disabled and greyed when count is 15 or more,
    /// when no "free" reward ad is ready, or when the "incentive_ad" switch is off; otherwise it is
    /// shown and enabled with the active tint.
    /// </summary>
    private void UpdateRewardUIState(int count)
    {
        bool isHasVideo = MagicSingleton<SDKManager>.Instance.HasRewardAd("free") && MagicSingleton<SDKManager>.Instance.SwitchState("incentive_ad");
        Debug.Log("----->MShopPanel,isHasVideo : " + isHasVideo);

        if (count >= 15 || isHasVideo == false)
        {
            //隐藏
            MV.video_button.gameObject.SetActive(false);
            MV.video_button.interactable = false;

            _watchAdImage.color = new Color32(120, 120, 120, 255);
        }
        else
        {
            MV.video_button.interactable = true;
            MV.video_button.gameObject.SetActive(true);
            _watchAdImage.color = new Color32(76, 177, 144, 255);
        }

        MPropBtnUtil propBtnUtil = new MPropBtnUtil();
        int propKey = V.ArchiveModule<MArchiveModule>().MADDailyPropKey;
        // The prop icon always follows the archive's MADDailyPropKey, even when the button is
        // hidden.
        MV.prop_image.sprite = propBtnUtil.GetSpriteBySheetKey(propKey);

        // Below 5 the five markers are shown and the tip text sits at y 30; from 5 up the markers
        // are hidden and the tip moves to y 0. A negative count is drawn as 0.
        if (count < 5)
        {
            MV.tapobj_recttransform.gameObject.SetActive(true);
            MV.rewardtip_text.rectTransform.anchoredPosition = new Vector2(-95, 30);

            if (count <= 0)
            {
                count = 0;
            }

            // The marker at index count is the current one, lower markers are done and higher ones
            // inactive; done and inactive markers show their 1-based number. For count 2, markers
            // 1 and 2 are done, the third shows the video sprite with no text, and markers 4 and 5
            // are inactive.
            for (int i = 0; i < 5; i++)
            {
                if (i == count)
                {
                    //当前点亮
                    tapImageArray[i].sprite = _tapVideo;
                    tapImageArray[i].color = Color.white;
                    tapTextArray[i].text = string.Empty;

                }
                else
                {
                    tapImageArray[i].sprite = _tapNormal;
                    if (i < count)
                    {
                        //已完成
                        tapImageArray[i].color = new Color32(48, 182, 195, 255);
                    }
                    else
                    {
                        //未激活
                        tapImageArray[i].color = new Color32(64, 64, 64, 255);
                    }

                    tapTextArray[i].text = (i + 1).ToString();
                }
                    
            }
        }
        else
        {
            MV.tapobj_recttransform.gameObject.SetActive(false);
            MV.rewardtip_text.rectTransform.anchoredPosition = new Vector2(-95, 0);
        }
    }

    /// <summary>
    /// Availability is checked on the "gift" placement here; when an ad is ready the success and
    /// failure actions are registered and the video is shown, and when none is ready an error tip
    /// opens instead.
    /// </summary>
    private void OnWatchAds()
    {
        if(MagicSingleton<SDKManager>.Instance.HasRewardAd("gift"))
        {
            // Both actions are registered before ShowVideo, so a result that arrives at once still
            // finds its handler.
            MagicSingleton<SDKManager>.Instance.AddAction("video", WatchAdSuccessed);
            MagicSingleton<SDKManager>.Instance.AddAction("failed", WatchAdFailed);
            MagicSingleton<SDKManager>.Instance.ShowVideo("gift");
        }
        else
        {
            V.UIModule().OpenPanel<MErrorTipPanel>(false,null, new ErrorTipArgs(VTools.GetLanguageText(102009),
                V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
        }
    }

    /// <summary>
    /// tempCount is the count this video would reach. When the stored MADVideoCount is 4, this is
    /// the fifth video: it grants one of the daily prop, raises MADVideoCount here and opens
    /// MAdPropPrizePanel with the prop sprite. Any other count opens MAdPrizePanel, and on that
    /// path this method leaves MADVideoCount unchanged.
    /// </summary>
    private void WatchAdSuccessed()
    {
        MArchiveModule arcM = V.ArchiveModule<MArchiveModule>();
        int tempCount = arcM.MADVideoCount + 1;

        if (tempCount == 5)
        {
            //特殊处理.给道具
            MPropBtnUtil propBtnUtil = new MPropBtnUtil();
            int propKey = V.ArchiveModule<MArchiveModule>().MADDailyPropKey;
            arcM.AddPropBtnCount(1, propKey);

            arcM.MADVideoCount++;
            Sprite sprite = propBtnUtil.GetSpriteBySheetKey(propKey);
            //弹窗，发奖励
            V.UIModule().OpenPanel<MAdPropPrizePanel>(false,null, sprite);
        }
        else
        {
            V.UIModule().OpenPanel<MAdPrizePanel>(false,null);
        }

        MV.video_button.interactable = true;
    }

    private void WatchAdFailed()
    {
        MV.video_button.interactable = true;
        V.UIModule().OpenPanel<MErrorTipPanel>(true,null, new ErrorTipArgs(VTools.GetLanguageText(102012),
                V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
    }
}
