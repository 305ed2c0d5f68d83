/*
 * Revive dialog shown when a run ends. Open reads ReviveArgs from the first argument and lets the
 * strategy choose the video or coin button for the revive count. Opened starts a 10 second
 * countdown that DoUpdate advances only while this panel is on top, ending the game at zero.
 * Paying coins or finishing a rewarded video closes the panel and then runs the revive callback.
 * The close button or the timeout closes it and hands over to the scene's game-over handling.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Dalmevia;
using Sequence = DG.Tweening.Sequence;

/// <summary>
///  复活面板
/// </summary>
public class MRevivePanel : MPanel {
    private MRevivePanelView MV = null;

    // 广告处理的协议
    private UIReviveStrategy _UIReviveStrategy = null;

    private ReviveArgs _reviveArgs = null;


    // 倒计时
    private const float TIME = 10;

    /// <summary>
    /// -1 marks the countdown as stopped, since DoUpdate only counts while the clock is above zero.
    /// </summary>
    private float _timeClock = -1f;

    /// <summary>
    /// Countdown speed multiplier, reset to 1 on Close.
    /// </summary>
    private float _speed = 1f;
    private bool _isCounting = true;

    private Action reviveCallBack;
    public MRevivePanel() : base("revive_panel") {
    }
    public override void DoStart() {
        base.DoStart();

        MV = GetView<MRevivePanelView>();
        MV.video_button.onClick.AddListener(OnWatchAD);
        MV.currency_button.onClick.AddListener(OnPayCoinReviveGame);
        MV.close_button.onClick.AddListener(OnOverGame);
        MV.shop_button.onClick.AddListener(OnClickOpenShop);
        // Also created in Open if still null, so Open can always call it.
        _UIReviveStrategy = new FirstVideoReviveStrategy(MV.video_button, MV.currency_button);

        // Keeps the coin label in step with coin changes while the panel exists.
        V.ArchiveModule<MArchiveModule>().onUpdateCoinText += OnUpdateCoins;
    }

    public override void UpdateLanguage() {
        MV.title_text.text = VTools.GetLanguageText((int)(EGameWords.revive_over_title));
        MV.content_text.text = VTools.GetLanguageText((int)(EGameWords.revive_over_content));
        MV.currency_text.text = VTools.GetLanguageText((int)(EGameWords.revive_currency_btn));
        MV.video_text.text = VTools.GetLanguageText((int)(EGameWords.revive_currency_btn));
    }

    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);
        // args[0] must be a ReviveArgs; otherwise _reviveArgs is null and the next use of it
        // throws.
        _reviveArgs = args[0] as ReviveArgs;

        if (_UIReviveStrategy == null) {
            _UIReviveStrategy = new FirstVideoReviveStrategy(MV.video_button, MV.currency_button);
        }

        // 更新复活按钮状态
        _UIReviveStrategy.AdaptBtnShowStyle(_reviveArgs.ReviveState);

        reviveCallBack = _reviveArgs.GetAction;
        MV.diamond_text.text = V.ArchiveModule<MArchiveModule>().GameCoin.ToString();
        // Example: ReviveState 1 shows 200, the same cost OnPayCoinReviveGame charges.
        MV.cc_text.text = ((_reviveArgs.ReviveState + 1) * 100).ToString();
        MV.close_button.gameObject.SetActive(true);
        MV.num_text.text = TIME.ToString();
    }
    public override void Opened() {
        base.Opened();
        // Starting the clock in Opened keeps the countdown from running during the open
        // transition.
        _timeClock = TIME;
        _isCounting = true;
    }

    public override void Close(bool direct = false) {
        _timeClock = -1;
        _speed = 1f;
        // Resets the ring so the next opening starts full.
        MV.progress_image.fillAmount = 1f;
        base.Close(direct);
    }
    private void OnUpdateCoins(int coins) {
        if (MV != null) {
            MV.diamond_text.text = coins.ToString();
        }
    }

    public override void DoUpdate() {
        base.DoUpdate();
        // The countdown pauses while another panel, such as the shop, covers this one.
        if (_isCounting && _timeClock > 0f && V.UIModule().IsPanelOnTop(this)) {
            _timeClock -= Time.deltaTime * _speed;
            // Example: 7.3 seconds left gives a 0.73 fill and shows 8.
            MV.progress_image.fillAmount = _timeClock / TIME;
            MV.num_text.text = Mathf.CeilToInt(_timeClock).ToString();
            // Reaching zero ends the game the same way the close button does.
            if (_timeClock <= 0) {

                OnOverGame();
            }
        }
    }
    private void CheckBtnState() {
        MV.video_button.gameObject.SetActive(false);
    }

    /// <summary>
    /// 付费复活
    /// </summary>
    private void OnPayCoinReviveGame() {
        MArchiveModule armodule = V.ArchiveModule<MArchiveModule>();

        // The cost grows with the revive count: 0 costs 100, 1 costs 200 and 2 costs 300.
        int costcoint = (_reviveArgs.ReviveState + 1) * 100;
        // If the player doesn't have enough coins, the shop opens instead.
        if (armodule.CheckCoins(costcoint)) {
            if (reviveCallBack != null) {
                // The revive and the coin deduction both run after the panel closes, while the
                // analytics call below fires immediately.
                V.UIModule().ClosePanel(GetType(), false, panel => {
                    reviveCallBack.Invoke();
                    armodule.CostCoins(costcoint);
                    UnityEngine.Debug.Log("花钱复活");
                });

                MagicSDKUtil.MagicUMUse("revive", 1, costcoint);
            }
        }
        else {
            V.UIModule().OpenPanel<MShopPanel>();
        }
    }


    private void OnWatchAD() {
        // The success handler is registered only when a relive reward ad is available, and before
        // the video is shown; otherwise a network tip appears.
        if (MagicSingleton<SDKManager>.Instance.HasRewardAd("relive")) {
            MagicSingleton<SDKManager>.Instance.AddAction("video", WatchAdSuccessed);
            MagicSingleton<SDKManager>.Instance.ShowVideo("relive");
        }
        else {
            V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText((int)EGameWords.network_word),V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
        }


    }

    private void WatchAdSuccessed() {
        // Stopping the clock keeps the timeout from ending the game while the panel closes.
        _timeClock = -1;
        // If the panel is neither open nor opening when the reward arrives, the player gets 20
        // coins and a gift tip instead of a revive.
        if (isOpened || isOpening) {
            V.UIModule().ClosePanel(GetType(), false, panel => {
                if (reviveCallBack != null) {
                    reviveCallBack.Invoke();
                }
            });
            MagicSDKUtil.MagicOnEvent("revive_video");
            MagicSDKUtil.MagicUMUse("videorevive", 1, 0d);
        }
        else {
            //闪电下反向打开next面板
            V.ArchiveModule<MArchiveModule>().GameCoin += 20;
            V.UIModule().OpenPanel<MGiftTipsPanel>(true, null,
                new GiftTipsArgs(EGiftType.Coin,
                    20, VTools.GetLanguageText((int)(EGameWords.reward_title)), VTools.GetLanguageText((int)(EGameWords.reward_content))));
        }
    }

    private void WatchAdFailed() {
        MV.video_button.interactable = true;
        _isCounting = true;

    }

    private void OnOverGame() {
        // Stops the countdown so DoUpdate can't call this a second time. The callback casts the
        // current scene to GamingScene.
        _timeClock = -1;
        V.UIModule().ClosePanel(GetType(), false, obj => {
            ((GamingScene)V.SceneMudule().currentScene).Deal2OverGame();
        });

    }

    private void OnClickOpenShop() {
        V.UIModule().OpenPanel<MShopPanel>();
    }

    private void OnTouchUp(GameObject obj) {
        _speed = 1;
    }
    private void OnTouchDown(GameObject obj) {
        _speed = 3;
    }

    // 复活界面的参数
    public class ReviveArgs {
        // 复活的次数
        public readonly int ReviveState;

        /// <summary>
        /// Revive action run after the panel closes. When it is null, the coin button does nothing
        /// and the video path only closes the panel.
        /// </summary>
        public Action GetAction;

        public ReviveArgs(int reviveState, Action getAction) {
            ReviveState = reviveState;
            GetAction = getAction;
        }
    }

}
