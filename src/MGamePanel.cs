/*
 * In-game HUD panel for the gaming scene. DoStart runs once: it caches sprites and view widgets,
 * builds the prop buttons and hooks the archive and time module events, so it must run before
 * Open. Each Open finds the current GamingScene, fits the UI to the scene's play area, resets
 * score, stars and ball count, and subscribes to the scene's ball and block event proxies. The
 * handlers for those events then drive the texts, stars, speed badge and ball count label. Close
 * removes those subscriptions and restores Time.timeScale. The banner flag _adShowState is kept in
 * step with other full panels opening and closing above this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;
using LOOK;

/// <summary>
/// 游戏界面
/// </summary>
public class MGamePanel : MPanel
{
    //-------------------MonoView对象-------------------
    private MGamePanelView MV;

    //-------------------记录组件-------------------
    //球数量框 流动布局组件
    private RectTransform _rect_ballCount;
    //屏幕Button
    private Button _btn_touchArea;
    //游戏的3个星星
    private Sprite[] _addspeedSP = new Sprite[3];
    /// <summary>
    /// Filled with _star_1 by OnChangeScore as the score progress crosses each threshold, and reset
    /// to _star_2 by Deal2ResetAndUpdateUIComponent on each Open.
    /// </summary>
    private Image[] _img_stars = new Image[3];
    private Sprite _star_1;
    private Sprite _star_2;
    /// <summary>
    /// Set in Open from the current scene and null when that scene is not a GamingScene, which is
    /// why Opened, Close and the touch handlers check it.
    /// </summary>
    public GamingScene _gamingScene;
    //世界宽
    private float _worldWidth = -1f;
    //世界和唯一相机对应的比系数
    private float _canvasDivScreen;
    //世界和Canvas的比例
    private float _worldDivCanvas = -1f;
    //时间道具动画对象
    private Animator _anim_timeprop;
    //射线对应的两个sprite
    private Sprite _spPoint;
    /// <summary>
    /// Shown on the control-mode button: _spPoint when BallMgrCtrl is 1, _spLine for any other
    /// value.
    /// </summary>
    private Sprite _spLine;
    
    //指示动画对象
    private GameObject _preGuideObj;

    /// <summary>
    /// The idle group holds the prop buttons and the shoot group holds the shooting button; the two
    /// are switched by toggling blocksRaycasts, so only one group takes input at a time.
    /// </summary>
    private CanvasGroup _idelCanvasGroup;
    private CanvasGroup _shootCanvasGroup;
    private Animator _shootAnim;

    /// <summary>
    /// Six slots, one per button built in InitPropBtnComponents and indexed by EPropBtnType; the
    /// idle-group buttons sit at the indexes below Shooting. DoDestroy sets the array to null.
    /// </summary>
    MPropBtnComp[] _propBtnComps;

    //其他喔
    public List<MCostCoinsComponent> _costCompList = new List<MCostCoinsComponent>();

    /// <summary>
    /// Type list passed to V.UIModule().ClosePanel in Open, right after base.Open.
    /// </summary>
    System.Type[] ignoreTypes = new Type[]
    {
        typeof(MGamePanel),
        typeof(MGameStartPanel),
        typeof(MOldToNewPanel),
		typeof(MDataErrorPanel)
    };

    /// <summary>
    /// Becomes true once AutoJustShowBanner decides a banner may be shown, and false again in
    /// HideBanner. While it is true, AutoJustShowBanner does nothing.
    /// </summary>
    bool _adShowState = false;

    /// <summary>
    /// The name "game_panel" becomes prefabName, which OnPanelStateChange compares against to skip
    /// this panel's own state events.
    /// </summary>
    public MGamePanel() : base("game_panel")
    {

    }

    /// <summary>
    /// Adds the short path of the btn_prop_comp component asset to the list from the base class.
    /// The MPropBtnComp instances that use it are created later in DoStart.
    /// </summary>
    public override List<string> PreLoadComponents(params object[] args)
    {
        List<string> loadComponents = base.PreLoadComponents(args);

        loadComponents.Add(V.UIModule().GetUIAssetShortPath("btn_prop_comp", EUIAsset.Component));

        return loadComponents;
    }

    /// <summary>
    /// One-time setup. MV has to be fetched first because every later step reads it, and the
    /// sprites have to be loaded before OnBallMgrCtrlChange assigns _spPoint or _spLine.
    /// </summary>
    public override void DoStart()
    {
        base.DoStart();

        MV = GetView<MGamePanelView>();

        _star_1 = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "score_star_1");
        _star_2 = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "score_star_2");

        _spPoint = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_hand_a");
        _spLine = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_hand_b");

        _addspeedSP[0] = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "x2");
        _addspeedSP[1] = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "x4");
        _addspeedSP[2] = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "x6");

        _btn_touchArea = MV.gameworld_recttransform.GetComponent<Button>();
        _rect_ballCount = MV.ballcount_text.GetComponent<RectTransform>();
        
        _img_stars[0] = MV.star1_image;
        _img_stars[1] = MV.star2_image;
        _img_stars[2] = MV.star3_image;

        // OnBallMgrCtrlChange sets _preGuideObj and activates one guide object, but
        // InitAnimationObjComponent then deactivates both guides. After DoStart neither is
        // visible, and Opened decides whether _preGuideObj is shown.
        OnBallMgrCtrlChange(V.ArchiveModule<MArchiveModule>().BallMgrCtrl);
        InitAnimationObjComponent();
        InitPropBtnComponents();

        // Only the press-down event of the touch area is wired; it marks the scene as being
        // touched.
        VEventTriggerListener.Get(_btn_touchArea.gameObject).onDown = OnTouchDown;

        MV.pause_button.onClick.AddListener(OnPause);
        MV.shop_button.onClick.AddListener(OnOpenShop);
        MV.ballctrl_image.GetComponent<Button>().onClick.AddListener(OnChangeBallCtrl);

        // The coin, gold-aim countdown and gold-aim state handlers are subscribed once here
        // instead of per Open, so they stay attached across Open/Close cycles.
        V.ArchiveModule<MArchiveModule>().onUpdateCoinText += UpdateGameCoins;

        MM.MTimeModule().onGoldAimTimeTxT += UpdateGoldAimTryTime;
        MM.MTimeModule().onGoldAimState += UpdateGoldAimTryState;
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        // Runs right after base.Open, then the gold-aim trial state is re-initialised for the new
        // stage.
        V.UIModule().ClosePanel(ignoreTypes);
        //关卡开启时初始化状态
        MM.MTimeModule().InitTryGoldAimState();

        //游戏场景
        _gamingScene = V.SceneMudule().currentScene as GamingScene;
        // The steps below run in order. The UI rect is fitted first because it sets _worldWidth
        // and _worldDivCanvas, which OnBallPositionChange reads. The scene events are subscribed
        // before Deal2UpdateGameUIInfo, so any events it raises reach the handlers here.
        if (_gamingScene != null)
        {
            MV.diamond_text.text = V.ArchiveModule<MArchiveModule>().GameCoin.ToString();

            Deal2FixGameUIRect();

            Deal2ResetAndUpdateUIComponent();

            SetFirstPropBtnOpenIdel();
            Deal2SetAnimationObjActive();

            Deal2AddGamingAction();
            _gamingScene.Deal2UpdateGameUIInfo();

            UpdatePropInventory();

            // Removed again in Close, so each Open has to be paired with a Close to avoid adding
            // the handler twice.
            V.UIModule().onPanelStateChange += OnPanelStateChange;
        }
        else
        {
            // Fallback when no GamingScene is current: the UI module's ClosePanel is called, the
            // gaming scene is entered again through MEntry, and an error is logged.
            V.UIModule().ClosePanel();
            MEntry entry = VEntry.instance as MEntry;
            entry.EnterGamingScene();
            Debug.LogError("获取gamingscene失败！");
        }
    }

    public override void Opened()
    {
        base.Opened();
        // In the fallback branch of Open, _gamingScene is null and there is nothing to show.
        if (_gamingScene == null)
        {
            return;
        }
        // Cast without a null check, so the scene's blockMgr has to be a BaseStageBlockMgr here.
        BaseStageBlockMgr blockMgr = _gamingScene.blockMgr as BaseStageBlockMgr;
        MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();

        //显示Banner
        AutoJustShowBanner();

        // The prop tips panel opens on the stage with sortIndex 15, and only while IsShowPropTips
        // is 0. Setting the flag to 1 keeps later visits from opening it again.
        if (blockMgr.stageRowdata.sortIndex == 15
            && archiveModule.IsShowPropTips == 0)
        {
            V.UIModule().OpenPanel<MPropTipsPanel>();
            archiveModule.IsShowPropTips = 1;
        }
        
        // PlayChallengeTrack of 0 or 1 shows the aiming guide for the current control mode; any
        // higher value hides it.
        if (archiveModule.PlayChallengeTrack <= 1)  //第一局游戏，开启指示
        {
            _preGuideObj.SetActive(true);
        }
        else
        {
            _preGuideObj.SetActive(false);
        }

        //在选择了普通瞄准模式后，并且在开启过黄金瞄准超时之后
        //进入黄金瞄准 10 分钟  3次机会
        if (blockMgr.stageRowdata.sortIndex % 10 == 0
            && blockMgr.stageRowdata.sortIndex == archiveModule.UnlockedStageCount
            && !MM.MTimeModule().isInSuperAimState
            && archiveModule.MGoldAimTryCount < 3
            && !archiveModule.IsSuperAimPlayer()
            && !archiveModule.IsInSubscriptionState())
        {
            // Trial example: sortIndex 20 equals UnlockedStageCount 20 and MGoldAimTryCount is 2.
            // The end time becomes now plus 10 minutes, the count rises to 3, and the `< 3` check
            // blocks any further trial.
            DateTime dtstart = System.DateTime.Now.AddMinutes(10);
            archiveModule.MGoldAimTryEnd = dtstart;
            archiveModule.MGoldAimTryCount++;
            MM.MTimeModule().SetBeginTryGoldAim(dtstart);
            V.UIModule().OpenPanel<MSuperAimTipPanel>(false, null, new SuperAimTipPanelArgs(VTools.GetLanguageText(102019),VTools.GetLanguageText(102020)));
            Debug.Log("进入试用黄金瞄准阶段");
        }
        MagicSDKUtil.MagicHideNative();
    }

    /// <summary>
    /// The time-prop text goes back to the parking position (700, -10) that
    /// InitAnimationObjComponent also uses. The scene events are removed only if Open found a
    /// scene, since only then were they added.
    /// </summary>
    public override void Close(bool direct = false)
    {
        HideBanner();
        V.UIModule().onPanelStateChange -= OnPanelStateChange;

        MV.guidehelp_recttransform.gameObject.SetActive(false);
        MV.guidehelp2_recttransform.gameObject.SetActive(false);

        MV.timeprop_text.rectTransform.anchoredPosition = new Vector2(700,-10);
        MV.timeprop_text.gameObject.SetActive(false);
        if (_gamingScene != null)
        {
            Deal2RemoveGamingAction();
        }

        // Restores normal speed, so a 2x, 4x or 6x speed-up set by OnAddSpeedControll does not
        // carry over once the panel closes.
        Time.timeScale = 1;

        MV.ballcount_text.text = string.Empty;
        
        // Destroys the live cost components. DoUpdate later drops destroyed or null entries from
        // the list.
        for (int i = 0, imax = _costCompList.Count; i < imax; i++)
        {
            if (_costCompList[i] != null && !_costCompList[i].isDestroyed)
            {
                _costCompList[i].DoDestroy();
            }
        }

        base.Close(direct);
    }

    /// <summary>
    /// Updates each live cost component and removes dead entries in place. Example [A, deadB, C]:
    /// at i=1 B is removed and C shifts to index 1; imax drops to 2 and i goes back to 0, so the ++
    /// lands on 1 and C is updated in the same pass.
    /// </summary>
    public override void DoUpdate()
    {
        base.DoUpdate();

        for (int i = 0, imax = _costCompList.Count; i < imax; i += 1)
        {
            if (_costCompList[i] != null && !_costCompList[i].isDestroyed)
            {
                _costCompList[i].DoUpdate();
            }
            else
            {
                _costCompList.RemoveAt(i);
                imax -= 1;
                i -= 1;
            }
        }
    }

    /// <summary>
    /// Destroys the prop buttons that are still alive and removes the button listeners added in
    /// DoStart and InitPropBtnComponents, then lets the base class finish.
    /// </summary>
    public override void DoDestroy()
    {
        if (_propBtnComps != null)
        {
            for (int i = 0, imax = _propBtnComps.Length; i < imax; i++)
            {
                if (_propBtnComps[i] != null && !_propBtnComps[i].isDestroyed)
                {
                    _propBtnComps[i].DoDestroy();
                }
            }
            _propBtnComps = null;
        }

        MV.pause_button.onClick.RemoveListener(OnPause);
        MV.shop_button.onClick.RemoveListener(OnOpenShop);

        MV.downBall_button.onClick.RemoveListener(OnDownBall);
        MV.help_button.onClick.RemoveListener(OnOpenHelpPanel);

        base.DoDestroy();
    }

    /// <summary>
    /// The back key pauses the game in the same way as the pause button.
    /// </summary>
    public override void OnPressBack()
    {
        base.OnPressBack();
        OnPause();
    }

    #region 各种观察回调

    /// <summary>
    /// 剩余行数显示变化
    /// </summary>
    private void onChangeRemainRow(int remainRow)
    {
        // Shows remainRow + 1 through language text 104002; for example, remainRow 4 is displayed
        // as 5.
        MV.rows_text.text = VTools.GetLanguageText(104002, remainRow + 1);
    }

    /// <summary>
    /// A negative score leaves the HUD untouched. Stars light at fill 0, 0.7 and 1; for example,
    /// fill 0.75 lights the first two. Stars are never switched back here, only in
    /// Deal2ResetAndUpdateUIComponent.
    /// </summary>
    private void OnChangeScore(int score, float fillCount)
    {
        if (score >= 0)
        {
            MV.score_text.text = score.ToString();
            MV.progress_image.fillAmount = fillCount;

            if (fillCount >= 0f && _img_stars[0].sprite != _star_1)
            {
                _img_stars[0].sprite = _star_1;
            }
            if (fillCount >= 0.7f && _img_stars[1].sprite != _star_1)
            {
                _img_stars[1].sprite = _star_1;
            }
            if (fillCount >= 1f && _img_stars[2].sprite != _star_1)
            {
                _img_stars[2].sprite = _star_1;
            }
        }
    }

    /// <summary>
    /// 当子弹发生改变修改位置
    /// </summary>
    private void OnBallPositionChange(int ballCount, int extraball, Vector2 pos)
    {
        // Label examples: (0, 3) gives an empty label, (5, 0) gives "X5", and (5, 2) gives "X5+2".
        if (ballCount <= 0)
        {
            MV.ballcount_text.text = string.Empty;
        }
        else if (extraball <= 0)
        {
            MV.ballcount_text.text = "X" + ballCount;
        }
        else
        {
            MV.ballcount_text.text = "X" + ballCount + "+" + extraball ;
        }
        // The x position is converted from world units to screen pixels and then to canvas units.
        // The guide ball is placed at that x divided by _worldDivCanvas. The ball count label is
        // clamped at _worldWidth/2 - 80 with y 15; for example, _worldWidth 1000 clamps x at 420.
        Vector2 viewportPostiion = Vector2.zero;
        // If canvas is set but _worldDivCanvas is not above 0, neither the label nor the guide
        // ball moves. That is the case when _worldWidth was not positive in Deal2FixGameUIRect,
        // since _worldDivCanvas then keeps its earlier value, starting at -1.
        if (canvas != null)
        {
            if (_worldDivCanvas > 0f)
            {
                Rect rectCanvas = this.rectTransform.rect;

                //世界坐标和相机唯一坐标的关系
                viewportPostiion.x = pos.x * _gamingScene.gamingCamera.pixel2WorldUnit * _canvasDivScreen;

                //相机坐标转世界坐标的关系
                float anchoredPositionX = viewportPostiion.x / _worldDivCanvas;
                MV.guideball_image.rectTransform.anchoredPosition = new Vector2(anchoredPositionX, MV.guideball_image.rectTransform.anchoredPosition.y);

                float wordWidthHalf = _worldWidth / 2 - 80;
                if (viewportPostiion.x >= wordWidthHalf)
                {
                    viewportPostiion.x = wordWidthHalf;
                    viewportPostiion.y = 15;
                }
                _rect_ballCount.anchoredPosition = viewportPostiion;
            }
        }
        else
        {
            _rect_ballCount.anchoredPosition = viewportPostiion;
        }
    }

    /// <summary>
    /// The speed value becomes Time.timeScale directly. Only 2, 4 and 6 show the badge with the
    /// matching sprite. Any other value, such as 3, puts the scale back to 1 and hides the badge.
    /// </summary>
    private void OnAddSpeedControll(int speed)
    {
        UnityEngine.Time.timeScale = (float)speed;

        switch (speed)
        {
            case 2:
                if (!MV.addSpeed_image.gameObject.activeSelf)
                {
                    MV.addSpeed_image.gameObject.SetActive(true);
                }
                MV.addSpeed_image.sprite = _addspeedSP[0];
                break;
            case 4:
                if (!MV.addSpeed_image.gameObject.activeSelf)
                {
                    MV.addSpeed_image.gameObject.SetActive(true);
                }
                MV.addSpeed_image.sprite = _addspeedSP[1];
                break;
            case 6:
                if (!MV.addSpeed_image.gameObject.activeSelf)
                {
                    MV.addSpeed_image.gameObject.SetActive(true);
                }
                MV.addSpeed_image.sprite = _addspeedSP[2];
                break;
            default:
                UnityEngine.Time.timeScale = 1;
                MV.addSpeed_image.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Shooting shows the shooting button. Finishing shows the idle buttons, which start taking
    /// input again one second later.
    /// </summary>
    private void OnChangeShootState(bool isShooting, bool enableAddBall)
    {
        if (isShooting)
        {
            Change2ShowShootStatePropBtn();
        }
        else
        {
            Change2ShowIdelStatePropBtn(1f);
            Debug.Log("回收完毕");
        }

        // This must come after Change2ShowIdelStatePropBtn, because that method makes every idle
        // button interactable again, AddBall included.
        if (!enableAddBall)
        {
            _propBtnComps[(int)EPropBtnType.AddBall].SetInteractable(false);
        }
    }

    /// <summary>
    /// 检查关卡点
    /// </summary>
    private void OnCheckPoint(int score)
    {
        // The check keeps repeated all-blocks-crashed events from restarting an animation that is
        // already playing.
        if (!MV.checkpoint_animation.isPlaying)
        {
            MV.checkpoint_animation.Play();
        }
    }

    private void OnClosedDeadWarning()
    {
        MyTools.Easy2SeeLogWhatYouWant2See("显示警告提示！");
    }

    private void UpdateGameCoins(int coins)
    {
        MV.diamond_text.text = coins.ToString();
    }

    //修改黄金瞄准试用阶段状态
    private void UpdateGoldAimTryState(int state)
    {
        // State 0 shows the countdown text and any other state hides it. The MV check guards
        // against events arriving while the view is not set.
        Debug.Log("黄金瞄准试用阶段状态：" + state);
        if (MV != null)
        {
            if (state == 0)
            {
                MV.goldaimtyr_text.gameObject.SetActive(true);
            } else
            {
                MV.goldaimtyr_text.gameObject.SetActive(false);
            }
        }
    }

    //修改黄金瞄准试用剩余时间
    private void UpdateGoldAimTryTime(string txt)
    {
        if (MV != null)
        {
            MV.goldaimtyr_text.text = txt;
        }
    }
    /// <summary>
    /// 暂停关卡
    /// </summary>
    private void OnPause()
    {
        // Plays sound 10003, opens the pause panel and requests an interstitial ad with the
        // "pause" placement.
        UnityEngine.Debug.Log("----->GamePannel::OnPause");
        V.AudioModule().Play(10003);
        V.UIModule().OpenPanel<MPausePanel>();
        MagicSingleton<SDKManager>.Instance.ShowInterstitial("pause");
    }

    private void OnOpenShop()
    {
        // Opens the shop with true as the first argument and a bool array holding true.
        V.UIModule().OpenPanel<MShopPanel>(true, null, new bool[] { true });
    }

    /// <summary>
    /// 松开
    /// </summary>
    /// <param name="arg0"></param>
    private void OnTouchUp(GameObject arg0)
    {
        if (_gamingScene != null)
        {
            _gamingScene.isTouching = false;
        }
    }

    /// <summary>
    /// 按下显示按钮
    /// </summary>
    /// 
    private void OnTouchDown(GameObject arg0)
    {
        // Pressing the play area also hides the native ad.
        if (_gamingScene != null)
        {
            _gamingScene.isTouching = true;
        }
        MagicSDKUtil.MagicHideNative();
    }

    #endregion

    #region 辅助函数
    /// <summary>
    /// 适配
    /// </summary>
    private void Deal2FixGameUIRect()
    {
        //获取当前的gamepannel的信息
        Rect rect = this.rectTransform.rect;

        #region 补充5.24
        // Canvas units per screen pixel; for example, a rect height of 1920 on a 960-pixel screen
        // gives 2. vertialFill below converts the scene's offsetY from world units into canvas
        // units in the same way.
        _canvasDivScreen = rect.height / Screen.height;

        //gamingScene是水平层，我们这里有GameplayOffsetY修改布局调整的偏移量
        //这个偏差的值是水平方向的，所以要把它转换成垂直的，垂直方向的每一个像素是相同单位的。
        //然后把转换的结果修改成像素值。
        //获取水平方向
        float vertialFill = _gamingScene.offsetY * _gamingScene.gamingCamera.pixel2WorldUnit * _canvasDivScreen;
        #endregion

        // The game world area keeps the full canvas width and takes the scene's UI_Rect height
        // converted to canvas units.
        MV.gameworld_recttransform.sizeDelta = new Vector2(rect.width, _gamingScene.UI_Rect.y * _canvasDivScreen);

        //左右两侧距离适配
        _worldWidth = _gamingScene.UI_Rect.x * _canvasDivScreen;
        // Example: rect width 1080 and _worldWidth 900 put the side panels 90 units in from each
        // edge. _worldDivCanvas becomes 900/1080 ≈ 0.833; a difference under 10 units snaps it to
        // 1. That ratio scales the guides, rows text, speed badge and time-prop text.
        if (_worldWidth > 0)
        {
            float LRoffsetX = (rect.width - _worldWidth) / 2;//左右两侧偏移的距离
            MV.left_recttransform.anchoredPosition = new Vector2(LRoffsetX, 0);
            MV.right_recttransform.anchoredPosition = new Vector2(-LRoffsetX, 0);
            //这里进行调整
            if (Mathf.Abs(_worldWidth - rect.width) < 10)
            {
                _worldDivCanvas = 1;
            }
            else
            {
                _worldDivCanvas = _worldWidth / rect.width;
            }
            MV.guidehelp_recttransform.localScale = new Vector3(_worldDivCanvas, _worldDivCanvas, 1);
            MV.guidehelp2_recttransform.localScale = new Vector3(_worldDivCanvas, _worldDivCanvas, 1);

            MV.rows_text.rectTransform.anchoredPosition = new Vector2(_worldWidth / 2, 0);
            MV.rows_text.rectTransform.localScale = new Vector3(_worldDivCanvas, _worldDivCanvas, 1);

            MV.addSpeed_image.rectTransform.localScale = new Vector3(_worldDivCanvas, _worldDivCanvas, 1);

            MV.timeprop_text.rectTransform.localScale = new Vector3(_worldDivCanvas, _worldDivCanvas, 1);
        }
        else
        {
            // The side panels go back to zero, and _worldDivCanvas keeps its earlier value.
            MV.left_recttransform.anchoredPosition = new Vector2(0, 0);
            MV.right_recttransform.anchoredPosition = new Vector2(0, 0);
        }
        //屏幕顶部适配
        MV.gameworld_recttransform.anchoredPosition = new Vector2(0, vertialFill);
        // The space left above and below the game world is split in two and then shifted by
        // vertialFill. Example: height 1920, world 1400 and fill 20 give a top area of 240 and a
        // bottom area of 280.
        MV.toparea_recttransform.sizeDelta = (new Vector2(MV.gameworld_recttransform.sizeDelta.x, (rect.height - MV.gameworld_recttransform.sizeDelta.y) / 2 - vertialFill));
        MV.downarea_recttransform.sizeDelta = (new Vector2(MV.gameworld_recttransform.sizeDelta.x, (rect.height - MV.gameworld_recttransform.sizeDelta.y) / 2 + vertialFill));
    }

    /// <summary>
    /// deal重置和修改Ui组件
    /// </summary>
    private void Deal2ResetAndUpdateUIComponent()
    {
        // Resets the HUD from the level table row for the current stage key: stage number,
        // starting ball count, a score of 0, an empty progress bar and all stars unlit.
        LevelInfoRowData rowdata = V.SheetData<LevelInfoSheetData>().GetRowData(_gamingScene.blockMgr.stageKey);

        //设置当前的规则序号
        MV.sortindex_text.text = VTools.GetLanguageText(104003) + rowdata.sortIndex;

        _rect_ballCount.anchoredPosition = Vector2.zero;
        MV.ballcount_text.text = "X" + rowdata.ballCount;
        MV.score_text.text = "0";
        MV.progress_image.fillAmount = 0;
        for (int i = 0; i < _img_stars.Length; ++i)
        {
            _img_stars[i].sprite = _star_2;
        }
        BallRowData rowData = V.Pool<VSheetDataPool>().GetSheet<BallSheetData>().GetRowData(V.ArchiveModule<MArchiveModule>().PrecentBallKey);
        // The sprite name comes from the ball prefab path with its folder prefix and ".prefab"
        // removed; for example, ".../balls/ball_fire.prefab" becomes "fire".
        string guideName = rowData.resPath.Replace("bundle_resources/assets/vmodels/balls/ball_",string.Empty).Replace(".prefab",string.Empty);
        MV.guideball_image.sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Ball_Atlas.ToString(), guideName);
    }

    /// <summary>
    /// Each += here has a matching -= in Deal2RemoveGamingAction. Open adds them and Close removes
    /// them, so a matched Open/Close pair leaves no handler attached twice.
    /// </summary>
    private void Deal2AddGamingAction()
    {
        _gamingScene.GetBallMgrEventProxy.onChangeBallPosition += OnBallPositionChange;
        _gamingScene.GetBallMgrEventProxy.onChangeTimeScale += OnAddSpeedControll;

        _gamingScene.GetBallMgrEventProxy.onChangeShootState += OnChangeShootState;
        _gamingScene.GetBlockMgrEventProxy.onChangeScore += OnChangeScore;
        _gamingScene.GetBlockMgrEventProxy.onAllBlockCrashed += OnCheckPoint;
        _gamingScene.GetBlockMgrEventProxy.onChangeRemainRow += onChangeRemainRow;
        _gamingScene.GetBlockMgrEventProxy.onClosedDeadWarning += OnClosedDeadWarning;
    }
    private void Deal2RemoveGamingAction()
    {
        _gamingScene.GetBallMgrEventProxy.onChangeBallPosition -= OnBallPositionChange;
        _gamingScene.GetBallMgrEventProxy.onChangeTimeScale -= OnAddSpeedControll;

        _gamingScene.GetBallMgrEventProxy.onChangeShootState -=OnChangeShootState;
        _gamingScene.GetBlockMgrEventProxy.onChangeScore -= OnChangeScore;
        _gamingScene.GetBlockMgrEventProxy.onAllBlockCrashed -= OnCheckPoint;
        _gamingScene.GetBlockMgrEventProxy.onChangeRemainRow -= onChangeRemainRow;
        _gamingScene.GetBlockMgrEventProxy.onClosedDeadWarning -= OnClosedDeadWarning;
    }

    /// <summary>
    /// Runs once from DoStart. It caches the Animator on the time-prop text, parks the text at
    /// (700, -10) and sets it to language text 115008.
    /// </summary>
    private void InitAnimationObjComponent()
    {
        MV.guidehelp_recttransform.gameObject.SetActive(false);
        MV.guidehelp2_recttransform.gameObject.SetActive(false);
        _anim_timeprop = MV.timeprop_text.GetComponent<Animator>();
        MV.timeprop_text.rectTransform.anchoredPosition = new Vector2(700, -10);
        MV.timeprop_text.text = VTools.GetLanguageText(115008);
    }

    /// <summary>
    /// Runs on every Open: the speed badge and both guides are hidden, and the time-prop object is
    /// parked and made active.
    /// </summary>
    private void Deal2SetAnimationObjActive()
    {
        MV.addSpeed_image.gameObject.SetActive(false);
        MV.guidehelp_recttransform.gameObject.SetActive(false);
        MV.guidehelp2_recttransform.gameObject.SetActive(false);

        MV.timeprop_text.rectTransform.anchoredPosition = new Vector2(700, -10);
        _anim_timeprop.gameObject.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Moves the text back to its parking position before playing the show animation, so the
    /// animation always starts from the same place.
    /// </summary>
    public void ShowTimePropTips()
    {
        MV.timeprop_text.rectTransform.anchoredPosition = new Vector2(700, -10);
        _anim_timeprop.gameObject.SetActive(true);
        _anim_timeprop.Play("obj_showtimeprop");
    }

    /// <summary>
    /// The hide animation plays only when the time-prop object is active.
    /// </summary>
    public void HideTimePropTips()
    {
        if (_anim_timeprop.gameObject.activeSelf)
        {
            _anim_timeprop.Play("obj_hidetimeprop");
        }
    }

    /// <summary>
    /// These act on whichever guide object the current control mode chose in OnBallMgrCtrlChange.
    /// </summary>
    public void CloseGuideAnim()
    {
        if (_preGuideObj != null && _preGuideObj.activeSelf == true)
        {
            _preGuideObj.SetActive(false);
        }
    }

    public void OpenGuideAnim()
    {
        if (_preGuideObj != null && _preGuideObj.activeSelf == false)
        {
            _preGuideObj.SetActive(true);
        }
    }

    #region 射线防超球样式设置
    /// <summary>
    /// Type 1 selects the point guide with the _spPoint icon; any other value selects the second
    /// guide with _spLine. _preGuideObj is switched too, so OpenGuideAnim and CloseGuideAnim follow
    /// the current mode.
    /// </summary>
    private void OnBallMgrCtrlChange(int type)
    {
        if (type == 1)
        {
            _preGuideObj = MV.guidehelp_recttransform.gameObject;
            MV.guidehelp2_recttransform.gameObject.SetActive(false);
            MV.guidehelp_recttransform.gameObject.SetActive(true);
            MV.ballctrl_image.sprite = _spPoint;
        }
        else
        {
            _preGuideObj = MV.guidehelp2_recttransform.gameObject;
            MV.guidehelp_recttransform.gameObject.SetActive(false);
            MV.guidehelp2_recttransform.gameObject.SetActive(true);
            MV.ballctrl_image.sprite = _spLine;
        }
    }
    /// <summary>
    /// Flips the saved mode: 1 becomes 0, and any other value becomes 1. The guide and icon are
    /// then switched to match.
    /// </summary>
    private void OnChangeBallCtrl()
    {
        int type = V.ArchiveModule<MArchiveModule>().BallMgrCtrl;
        if (type == 1)
        {
            V.ArchiveModule<MArchiveModule>().BallMgrCtrl = 0;
            OnBallMgrCtrlChange(0);
        }
        else
        {
            V.ArchiveModule<MArchiveModule>().BallMgrCtrl = 1;
            OnBallMgrCtrlChange(1);
        }
    }
    #endregion

    #region 射击按钮切换
    /// <summary>
    /// Table rows 10001 to 10005 become the idle-group buttons, and row 10006 becomes the shooting
    /// button under the shooting container.
    /// </summary>
    private void InitPropBtnComponents()
    {
        //预制体的宽高已经设置了，这里不处理scale比例了
        _shootCanvasGroup = MV.shooting_recttransform.GetComponent<CanvasGroup>();
        _shootAnim = MV.shooting_recttransform.GetComponent<Animator>();
        _idelCanvasGroup = MV.idel_recttransform.GetComponent<CanvasGroup>();

        MV.downBall_button.onClick.AddListener(OnDownBall);
        MV.help_button.onClick.AddListener(OnOpenHelpPanel);

        _propBtnComps = new MPropBtnComp[6];

        _propBtnComps[(int)EPropBtnType.ShootAphla] = new MPropBtnComp(V.SheetData<PropbtnSheetData>().GetRowData(10001), MV.idel_recttransform);
        _propBtnComps[(int)EPropBtnType.PreciseAiming] = new MPropBtnComp(V.SheetData<PropbtnSheetData>().GetRowData(10002), MV.idel_recttransform);
        _propBtnComps[(int)EPropBtnType.UpperBall] = new MPropBtnComp(V.SheetData<PropbtnSheetData>().GetRowData(10003), MV.idel_recttransform);
        _propBtnComps[(int)EPropBtnType.Laser] = new MPropBtnComp(V.SheetData<PropbtnSheetData>().GetRowData(10004), MV.idel_recttransform);
        _propBtnComps[(int)EPropBtnType.AddBall] = new MPropBtnComp(V.SheetData<PropbtnSheetData>().GetRowData(10005), MV.idel_recttransform);

        _propBtnComps[(int)EPropBtnType.Shooting] = new MPropBtnComp(V.SheetData<PropbtnSheetData>().GetRowData(10006),MV.shooting_recttransform);
    }

    /// <summary>
    /// 设置第一给道具按键打开 idelcanvasgroup 启动射线，不启动射击射线
    /// </summary>
    private void SetFirstPropBtnOpenIdel()
    {
        // Sets the idle state at the start of a stage. The idle group takes input, every idle
        // button is interactable, and the shoot group is made invisible by setting alpha to 0.
        if (_idelCanvasGroup != null)
        {
            _idelCanvasGroup.blocksRaycasts = true;
        }

        if (_propBtnComps != null)
        {
            for (int i = 0; i < (int)EPropBtnType.Shooting; i++)
            {
                _propBtnComps[i].SetInteractable(true);
            }
        }

        if (_shootCanvasGroup != null)
        {
            _shootCanvasGroup.alpha = 0;
        }
    }

    /// <summary>
    /// 在球回收后，在特定的时间，开启切换到普通按钮
    /// </summary>
    /// <param name="delayTime">动画的浪费的时间，这段时间射线不响应</param>
    private void Change2ShowIdelStatePropBtn(float delayTime = 0f)
    {
        // The shoot group stops taking input at once and plays its hide animation. A delay under
        // 0.2 re-enables the idle group right away; otherwise a callback does it later. For
        // example, 1f from OnChangeShootState lets the idle group react again one second later.
        _shootCanvasGroup.blocksRaycasts = false;
        _shootAnim.Play("obj_shootinghide");

        for (int i = 0; i < (int)EPropBtnType.Shooting; i++)
        {
            _propBtnComps[i].SetInteractable(true);
        }
        if (delayTime < 0.2f)
        {
            _idelCanvasGroup.blocksRaycasts = true;
        }
        else
        {
            V.CallBackModule().AddCallBack(delayTime, (args) =>
            {
                _idelCanvasGroup.blocksRaycasts = true;
            });
        }
    }

    /// <summary>
    /// 在点击射击后，在相应的动画后切换到射击按钮。
    /// </summary>
    private void Change2ShowShootStatePropBtn()
    {
        _propBtnComps[(int)EPropBtnType.Shooting].SetInteractable(true);

        _idelCanvasGroup.blocksRaycasts = false;
        _shootCanvasGroup.blocksRaycasts = true;
        // Re-enabled on every shot because OnDownBall turns it off after use.
        MV.downBall_button.interactable = true;

        _shootAnim.Play("obj_shootingshow");
    }

    /// <summary>
    /// Refreshes the displayed counts on every prop button that has not been destroyed.
    /// </summary>
    private void UpdatePropInventory()
    {
        if (_propBtnComps != null)
        {
            for (int i = 0; i < _propBtnComps.Length; i++)
            {
                if (!_propBtnComps[i].isDestroyed)
                {
                    _propBtnComps[i].RefleshText();
                }
            }
        }
    }

    /// <summary>
    /// Plays sound 10016, asks the scene to recycle all balls and disables the button until the
    /// next shooting state.
    /// </summary>
    private void OnDownBall()
    {
        V.AudioModule().Play(10016);
        if (_gamingScene != null)
        {
            _gamingScene.Deal2RecycleAllBalls();
            MV.downBall_button.interactable = false;
        }
    }

    private void OnOpenHelpPanel()
    {
        V.UIModule().OpenPanel<MPropTipsPanel>();
    }


    /// <summary>
    /// 监听面板变化，界面打开的时候，关闭banner广告，把控制主权交给当前界面
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="state"></param>
    void OnPanelStateChange(VPanel panel, EPanelState state)
    {
        // Events about this panel itself are ignored. A panel that is not an MPanel counts as
        // Full, and non-Full panels are ignored.
        if (panel.prefabName == prefabName)
        {
            return;
        }

        MPanel mp = panel as MPanel;
        MPanelType mPanelType = MPanelType.Full;
        if (mp != null)
        {
            mPanelType = mp.panelType;
        }
        if (mPanelType != MPanelType.Full)
        {
            return;
        }
        // A full panel opening hides the banner. For any other state, the banner may come back
        // only if this panel is on top; otherwise it is hidden.
        if (state == EPanelState.Opened || state == EPanelState.Opening)
        {
            //主动隐藏为主
            HideBanner();
        }
        else
        {
            if (V.UIModule().IsPanelOnTop(this))
            {
                AutoJustShowBanner();
            }
            else
            {
                HideBanner();
            }
        }
    }

    /// <summary>
    /// 前提自身界面和界面的状态
    /// 主动展示
    /// </summary>
    void AutoJustShowBanner()
    {
        // While the flag is clear, ads not removed and no subscription active set the flag.
        // Otherwise the banner is hidden and the flag is cleared.
        if (!_adShowState)
        {
            MArchiveModule _archiveModule = V.ArchiveModule<MArchiveModule>();
            if (!_archiveModule.IsRemovedAd()&&!_archiveModule.IsInSubscriptionState())
            {
                _adShowState = true;
                Debug.Log("展示Banner");
            }
            else
            {
                MagicSDKUtil.MagicHideBanner();
                _adShowState = false;
            }

        }
    }

    /// <summary>
    /// Clears the flag so that a later AutoJustShowBanner call can evaluate again.
    /// </summary>
    void HideBanner()
    {
        Debug.Log("隐藏Banner");
        MagicSDKUtil.MagicHideBanner();
        _adShowState = false;
    }
    #endregion
}
