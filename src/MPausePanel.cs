/*
 * Pause dialog shown over gameplay. Open saves Time.timeScale and sets it to 0, and Closed
 * restores the saved value. While open, the panel toggles effect volume, restarts or leaves the
 * level, and sells ad removal and super aim. It shows a native ad only while it is the top panel.
 * The ad rectangle is computed in DoStart by scaling a 580x550 box made for a 720x1280 screen.
 * Restart and home both bump archive counters and may show ads to players with neither ad removal
 * nor a subscription.
 */
using Dalmevia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using UnityEngine.Purchasing;

/// <summary>
/// 暂停面板
/// </summary>
public class MPausePanel : MPanel {
    // 音效按钮
    private Sprite _sound_on;
    private Sprite _sound_off;
    /// <summary>
    /// Image on the sound button whose sprite swaps between the two sprites cached in DoStart.
    /// </summary>
    private Image _sound;
    private MPausePanelView MV;

    /// <summary>
    /// 游戏时间缩放值
    /// </summary>
    private float _gameTimeScale;

    /// <summary>
    /// 广告记录
    /// </summary>
    private bool _adShowState;

    /// <summary>
    /// Native ad rectangle in screen pixels. The 100 defaults are replaced by
    /// CheckAndSetNativePosition during DoStart.
    /// </summary>
    public int NWidth = 100;
    public int NHeight = 100;
    public int NXpos = 100;
    public int NYpos = 100;
    /// <summary>
    /// Reference sizes: the ad box is 580x550 on a 720-wide, 1280-high design screen.
    /// </summary>
    public const int BaseNWidth = 580;
    public const int BaseNHeight = 550;
    public const int BaseScreenHeight = 1280;
    public const int BaseScreenWidth = 720;

    public MPausePanel() : base("pause_panel") {
    }

    public override void DoStart() {
        base.DoStart();
        MV = GetView<MPausePanelView>();

        _sound_on = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_sound_on");
        _sound_off = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_sound_off");

        _sound = MV.sound_button.GetComponent<Image>();
        MV.right_button.onClick.AddListener(OnContinue);
        MV.left_button.onClick.AddListener(OnRestart);
        MV.sound_button.onClick.AddListener(OnSound);
        MV.back_button.onClick.AddListener(OnBackHome);
        MV.removead_button.onClick.AddListener(OnBuyRemoveADs);
        MV.superaim_button.onClick.AddListener(OnBuySuperAim);
        // Computes the ad rectangle once from the current Screen size; it is not recomputed on
        // later openings.
        CheckAndSetNativePosition();
    }

    public override void UpdateLanguage() {
        MV.title_text.text = VTools.GetLanguageText((int)(EGameWords.pause_words));
        MV.removead_text.text = VTools.GetLanguageText((int)(EGameWords.remopadsBtn));
        MV.superaim_text.text = VTools.GetLanguageText((int)(EGameWords.superAiming_title));

        ProductSheetData productTable = V.SheetData<ProductSheetData>();
        // Row 6 of the product sheet supplies the price shown on the super aim label.
        ProductRowData productRow = productTable.GetRowData(6);

        // productNMoney is divided by 100: 499 displays as "$4.99", while 500 displays as "$5"
        // because the float is printed without fixed decimals.
        MV.supermoney_text.text = "$" + productRow.productNMoney / 100.0f;
    }

    // 打开面板
    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);
        UnityEngine.Debug.Log("----->PausePanner::open()");
        UpdateOwnerBannerState();
        if (V.AudioModule().effect_volume > 0) {
            _sound.sprite = _sound_on;
        }
        else {
            _sound.sprite = _sound_off;
        }
        // Saving the current scale lets Closed restore whatever speed was active, not just 1.
        _gameTimeScale = Time.timeScale;
        // A zero scale stops scaled time, so gameplay driven by Time.deltaTime freezes while
        // paused.
        Time.timeScale = 0;

        // Paired with the removal in Close so handlers don't accumulate across openings.
        V.UIModule().onPanelStateChange += OnPanelStateChange;
    }

    public override void Opened() {
        base.Opened();
        // The native ad appears only once the open transition has finished.
        ShowNativeAD();
    }

    public override void Close(bool direct = false) {
        base.Close(direct);
        V.UIModule().onPanelStateChange -= OnPanelStateChange;
        // The ad is hidden as soon as closing starts, before Closed restores the time scale.
        HideNativeAD();

    }

    public override void Closed() {
        // Restoring here rather than in Close keeps the game frozen until the panel has fully
        // closed.
        Time.timeScale = _gameTimeScale;
        // Resetting to 1 means a Closed without a matching Open restores normal speed.
        _gameTimeScale = 1;
        base.Closed();
    }

    public override void DoDestroy() {
        // 监听事件取消
        if (MV != null) {
            MV.right_button.onClick.RemoveListener(OnContinue);
            MV.left_button.onClick.RemoveListener(OnRestart);
            MV.sound_button.onClick.RemoveListener(OnSound);
            MV.back_button.onClick.RemoveListener(OnBackHome);
        }

        base.DoDestroy();
    }

    public override void OnPressBack() {
        base.OnPressBack();
        // Back acts like the continue button, closing the panel and so resuming the game.
        OnContinue();
    }

    #region 按钮监听
    private void OnContinue() {
        V.AudioModule().Play((int)EAudioID.ClickConfirm);
        V.UIModule().ClosePanel<MPausePanel>();
    }

    private void OnRestart() {
        V.AudioModule().Play((int)EAudioID.ClickConfirm);
        MArchiveModule arch = V.ArchiveModule<MArchiveModule>();
        int stage = arch.UnlockedStageCount;
        // The replay counter goes up on every restart, even for players with ad removal or a
        // subscription.
        arch.MADInGameReplay++;
        if (!arch.IsRemovedAd() && !arch.IsInSubscriptionState()) {
            // The interstitial starts from the second restart: a count of 1 skips it, while 2 and
            // above show it.
            if (arch.MADInGameReplay > 1) {
                Debug.Log("----->MPausePanel :: SDKManager.Instance.ShowInterstitial");
                MagicSingleton<SDKManager>.Instance.ShowInterstitial("main");
            }
            var style = MObvevanADModule.GetPlayerStyle(stage);
            if (MADInGameReplayModule.AutoShowInGameReplayAD(style, arch.MADInGameReplay)) {
            }
        }
        // The restart runs in the close callback, after this panel has closed, and only if the
        // current scene is a GamingScene.
        V.UIModule().ClosePanel(GetType(), false, obj => {
            GamingScene gamingScene = V.SceneMudule().currentScene as GamingScene;
            if (gamingScene != null) {
                gamingScene.RestartGame();
            }
        });
    }

    private void OnBackHome() {
        V.AudioModule().Play((int)EAudioID.ClickConfirm);
        // Closes this panel and then ends the game through the current scene. The cast on the next
        // line throws if that scene is not a GamingScene.
        V.UIModule().ClosePanel<MPausePanel>();
        ((GamingScene)V.SceneMudule().currentScene).CloseGameAndToHomePanel(false);
        // The home panel opens only after the game panel has closed, and the VIP popup is tried
        // only after the home panel has opened.
        V.UIModule().ClosePanel<MGamePanel>(false, p => {
            V.UIModule().OpenPanel<MHomePanel>(true, p2 => {
                MM.MTimeModule().Try2ShowVipPop("IngamePause");
            });
        });

        MArchiveModule arch = V.ArchiveModule<MArchiveModule>();
        int stage = arch.UnlockedStageCount;
        // Leaving has its own counter, kept separate from the replay count.
        arch.MADInGameLeave++;
        if (!arch.IsRemovedAd() && !arch.IsInSubscriptionState()) {
            var style = MObvevanADModule.GetPlayerStyle(stage);
            if (MADInGameLeaveModule.AutoShowInGameLeaveAD(style, arch.MADInGameLeave)) {
            }
        }
    }

    private void OnSound() {
        V.AudioModule().Play((int)EAudioID.ClickConfirm);
        // Toggles between muted (0) and full volume (1), so a value like 0.5 becomes 0 and then 1
        // on the next tap.
        if (V.AudioModule().effect_volume > 0) {
            _sound.sprite = _sound_off;
            V.AudioModule().effect_volume = 0;
        }
        else {
            _sound.sprite = _sound_on;
            V.AudioModule().effect_volume = 1;
        }
    }

    private void OnBuyRemoveADs() {
        // The purchase goes ahead only when the IAP module is initialized; otherwise a network
        // error tip is shown.
        if (VEntry.instance.iap.inited) {
            ProductSheetData productTable = V.SheetData<ProductSheetData>();
            ProductRowData productRow = productTable.GetRowData((int)MBuyBirdState.productRemovedAD);
            // No request is made if the player already owns ad removal.
            if (!V.ArchiveModule<MArchiveModule>().IsRemovedAd()) {
                VEntry.instance.iap.RequestPurchasing(productRow.key);
            }
        }
        else {
            V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText((int)EGameWords.network_shop), V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"), new Vector2(85f, 85f)));
        }
    }

    private void OnBuySuperAim() {
        if (VEntry.instance.iap.inited) {
            ProductSheetData productTable = V.SheetData<ProductSheetData>();
            ProductRowData productRow = productTable.GetRowData((int)MBuyBirdState.productSuperaim);
            if (!V.ArchiveModule<MArchiveModule>().IsSuperAimPlayer()) {
                VEntry.instance.iap.RequestPurchasing(productRow.key);
            }
        }
        else {
            // Unlike the remove-ads button, this path also requests IAP initialization before
            // showing the tip.
            VEntry.instance.iap.RequestInit();
            V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText((int)EGameWords.network_shop), V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"), new Vector2(85f, 85f)));
        }
    }
    #endregion

    private void PurchasingResultCallBack(bool result, int id, PurchaseFailureReason reason) {
        if (id == (int)MBuyBirdState.productSuperaim) {
            VEntry.instance.iap.onPurchaseResult -= PurchasingResultCallBack;
        }
    }

    private void UpdateOwnerBannerState() {
        MUIModule mui = V.UIModule<MUIModule>();
        uint currentOwerIndex = mui.OwnBanerNum++;

        bool removeADInactive = true;
        bool removeSuperAimInactive = true;

        MArchiveModule arch = V.ArchiveModule<MArchiveModule>();
        if (arch.IsRemovedAd()) {
            removeADInactive = false;
        }

        if (arch.IsSuperAimPlayer()) {
            removeSuperAimInactive = false;
        }

        // Hides the super aim button once the player owns it.
        MV.superaim_button.gameObject.SetActive(removeSuperAimInactive);
    }

    private void OnPanelStateChange(VPanel panel, EPanelState state) {
        // Runs on any panel change. The ad shows only while this panel is on top, so a panel
        // opened over it hides the ad and closing that panel brings the ad back.
        if (!V.UIModule().IsPanelOnTop(this)) {
            HideNativeAD();
        }
        else {
            ShowNativeAD();
        }
    }
    private void ShowNativeAD() {
        // The flag prevents repeated show calls while the ad is up; HideNativeAD clears it.
        if (!_adShowState) {
            MArchiveModule arch = V.ArchiveModule<MArchiveModule>();
            if (!arch.IsRemovedAd() && !arch.IsInSubscriptionState()) {
                _adShowState = true;
                Debug.Log("展示Pause 原生广告");
                MagicSDKUtil.MagicShowNative(NWidth, NHeight, NXpos, NYpos);
            }
            else {
                // With ad removal or a subscription, the ad is hidden instead.
                _adShowState = false;
                MagicSDKUtil.MagicHideNative();
            }
        }

    }

    private void HideNativeAD() {
        Debug.Log("隐藏Pause 原生广告");
        MagicSDKUtil.MagicHideNative();
        _adShowState = false;
    }

    /// <summary>
    /// 根据屏幕尺寸计算原生广告位置
    /// </summary>
    public void CheckAndSetNativePosition() {

        // 宽度
        NWidth = Mathf.CeilToInt((float)BaseNWidth / BaseScreenWidth * Screen.width);
        // X起点
        NXpos = Mathf.CeilToInt((Screen.width - NWidth) / 2.0f);
        // 高度
        NHeight = Mathf.CeilToInt(((float)BaseNHeight / BaseScreenHeight) * Screen.height);
        // Y起点
        NYpos = Mathf.CeilToInt((Screen.height - NHeight) / 2.0f);
        // Example at 1080x1920: width is ceil(580/720*1080)=870 and x is ceil(105)=105. Height is
        // ceil(550/1280*1920)=825 and centered y is ceil(547.5)=548. Adding ceil(125/720*1080)=188
        // gives y 736, a 125 design-pixel offset scaled by screen width.
        NYpos += Mathf.CeilToInt((125f / BaseScreenWidth) * Screen.width);
    }

}
