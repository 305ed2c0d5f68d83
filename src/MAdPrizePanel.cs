/*
 * Runs a three-chest reward panel. Each Open resets every chest and hides the watch and close
 * buttons. A chest click locks all three chests, records the pick in _switchBox, calls
 * Deal2ProvideReward and shakes that chest before showing the got-effect button. Clicking the
 * effect slides it back to the picked chest and reveals the other two chests with shuffled
 * amounts; two seconds later the watch and close buttons appear. A successful ad either reopens
 * this panel after half a second or, when the next video count equals BasePrizeLevel, grants the
 * daily prop and opens MAdPropPrizePanel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Dalmevia;
using Random = UnityEngine.Random;
using VTools = Dalmevia.VTools;

/// <summary>
/// 免费领奖励面板
/// </summary>
public partial class MAdPrizePanel : MPanel
{
    private MAdPrizePanelView MV;

    //礼物图片
    private Sprite _boxSprite, _gemSprite;

    //switch哪个box
    private int _switchBox;

    /// <summary>
    /// Reward amount of the picked chest; it selects the got-effect gem sprite and is the base
    /// MVideoRewardUtil uses for the other two chests' amounts.
    /// </summary>
    private int _switchGemRst = 20;
    /// <summary>
    /// Chest button backgrounds in the order left 0, middle 1, right 2; ResetAllUI sets them to
    /// _boxSprite and the reveal steps switch them to _gemSprite.
    /// </summary>
    private Image[] btImageArray;
    /// <summary>
    /// Box components wrapping the same three buttons in the same order, so one index addresses the
    /// same chest in this array and in btImageArray.
    /// </summary>
    private MPrizeBoxComp[] mPBoxArray;

    private Image _watchAdImage;
    /// <summary>
    /// Video count at which WatchAdSuccessed grants the daily prop instead of reopening this panel.
    /// </summary>
    private const int BasePrizeLevel = 5;

    public MAdPrizePanel() : base("adprize_panel", MPanelType.Middle)
    {
    }

    //自行添加
    public override List<string> PreLoadComponents(params object[] args)
    {
        // Adds the chest component asset to the base preload list for the MPrizeBoxComp instances
        // that DoStart builds.
        List<string> list = base.PreLoadComponents(args);
        list.Add(V.UIModule().GetUIAssetShortPath("prizebox_comp", EUIAsset.Component));
        return list;
    }

    public override void DoStart()
    {
        // Sprites, button images, box components and every listener are set up here, not in Open,
        // so reopening the panel adds no duplicate handlers.
        base.DoStart();
        MV = GetView<MAdPrizePanelView>();

        var atlasPool = V.Pool<VAtlasPool>();
        _gemSprite = atlasPool.GetSprite(EAtlasType.Game_Atlas.ToString(), "img_nike_dikuang");
        _boxSprite = atlasPool.GetSprite(EAtlasType.Game_Atlas.ToString(), "img_box_bottom");

        btImageArray = new Image[3];
        btImageArray[0] = MV.left_button.GetComponent<Image>();
        btImageArray[1] = MV.middle_button.GetComponent<Image>();
        btImageArray[2] = MV.right_button.GetComponent<Image>();

        mPBoxArray = new MPrizeBoxComp[3];
        mPBoxArray[0] = new MPrizeBoxComp(MV.left_button.GetComponent<RectTransform>());
        mPBoxArray[1] = new MPrizeBoxComp(MV.middle_button.GetComponent<RectTransform>());
        mPBoxArray[2] = new MPrizeBoxComp(MV.right_button.GetComponent<RectTransform>());

        _watchAdImage = MV.watch_button.GetComponent<Image>();


        MV.close_button.onClick.AddListener(OnClickClose);
        MV.watch_button.onClick.AddListener(OnWatchAds);
        MV.goteffect_button.onClick.AddListener(OnClickCloseEffect);
        MV.left_button.onClick.AddListener(OnClickLeft);
        MV.middle_button.onClick.AddListener(OnClickMiddule);
        MV.right_button.onClick.AddListener(OnClickRight);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        // The watch state is applied before ResetAllUI hides the watch button, and
        // OnClickCloseEffect applies it again when the button reappears.
        UpdateWatchADState();
        ResetAllUI();
        Debug.Log("----->MAdPrizePanel open");
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(140004);
        MV.content_text.text = string.Format(VTools.GetLanguageText(140005), 50);
        MV.watch_text.text = VTools.GetLanguageText(140006);
    }

    /// <summary>
    /// 更新看广告状态
    /// </summary>
    private void UpdateWatchADState()
    {
        MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();
        int index = archiveModule.MADVideoCount;
        // At 15 or more watched videos the button is disabled and greyed; below that it is enabled
        // with its normal colour.
        if (index >= 15)
        {
            MV.watch_button.interactable = false;
            _watchAdImage.color = new Color32(120, 120, 120, 255);
        }
        else
        {
            MV.watch_button.interactable = true;
            _watchAdImage.color = new Color32(76, 177, 144, 255);
        }
    }

    //重置所有UI
    private void ResetAllUI()
    {
        // Re-enables the effect button that OnClickCloseEffect disabled, then hides it and
        // recentres the effect until a chest is picked.
        MV.goteffect_button.interactable = true;
        MV.goteffect_button.gameObject.SetActive(false);
        MV.effct_recttransform.anchoredPosition = new Vector2(0, 0);

        // Watch and close stay hidden until two seconds after the got-effect is dismissed, so a
        // chest must be picked first.
        MV.watch_button.gameObject.SetActive(false);
        MV.close_button.gameObject.SetActive(false);

        MV.left_button.interactable = true;
        MV.middle_button.interactable = true;
        MV.right_button.interactable = true;
        // Restores the closed-chest background and white tint that a previous reveal replaced.
        for (int i = 0; i < 3; i++)
        {
            btImageArray[i].sprite = _boxSprite;
            btImageArray[i].color = Color.white;
        }

        for (int j = 0; j < 3; j++)
        {
            mPBoxArray[j].ResetSelf();
        }
    }

    /// <summary>
    /// 看广告
    /// </summary>
    private void OnWatchAds()
    {
        // The panel closes before the video plays and WatchAdSuccessed is registered under the
        // video action key, so a success brings the panel back through Open.
        if (SDKManager.Instance.HasRewardAd("gift"))
        {
            V.UIModule().ClosePanel<MAdPrizePanel>(true);
            MV.watch_button.interactable = false;
            SDKManager.Instance.AddAction("video", WatchAdSuccessed);
            SDKManager.Instance.ShowVideo("gift");
        }
        else
        {
            // With no reward ad available the panel stays open and only an error tip is shown.
            V.UIModule().OpenPanel<MErrorTipPanel>(false, loadArgs:
                new ErrorTipArgs(VTools.GetLanguageText(102009), V.Pool<VAtlasPool>()
                    .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
        }
    }

    /// <summary>
    /// 看广告成功（延迟0.5秒）
    /// </summary>
    private void WatchAdSuccessed()
    {
        var archive = V.ArchiveModule<MArchiveModule>();
        // Example: a stored count of 4 gives 5, which equals BasePrizeLevel, so the prop branch
        // runs; any other value takes the delayed reopen.
        var currenVideoCount = archive.MADVideoCount + 1;

        if (currenVideoCount == BasePrizeLevel)
        {
            var helper = new MPropBtnUtil();
            int key = archive.MADDailyPropKey;
            // Grants one unit of the daily prop key and increments the stored count, then passes
            // the prop sprite as the single argument MAdPropPrizePanel.Open reads.
            archive.AddPropBtnCount(1u, key);
            archive.MADVideoCount++;
            Sprite sprite = helper.GetSpriteBySheetKey(key);
            V.UIModule().OpenPanel<MAdPropPrizePanel>(loadArgs: sprite);
        }
        else
        {
            // Reopens this panel after 0.5 seconds, and Open resets the chests for another pick.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                V.UIModule().OpenPanel<MAdPrizePanel>();
            });
        }
    }

    /// <summary>
    /// 看广告失败
    /// </summary>
    private void WatchAdFailed()
    {
        MV.watch_button.interactable = true;
        V.UIModule().OpenPanel<MErrorTipPanel>(true, loadArgs:
            new ErrorTipArgs(VTools.GetLanguageText(102012), V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    private void OnClickClose()
    {
        V.UIModule().ClosePanel<MAdPrizePanel>();
    }

    private void OnClickLeft()
    {
        // OnClickCloseEffect reads _switchBox later to route the reveal and the return slide, so
        // it is set before anything else.
        _switchBox = 0;
        Deal2ProvideReward();
        // The offset -180 is the left chest's position; the middle and right handlers use 0 and
        // 180.
        AutoShowGotEffect(mPBoxArray[0], new Vector2(-180, 0));
    }

    private void OnClickMiddule()
    {
        _switchBox = 1;
        Deal2ProvideReward();
        AutoShowGotEffect(mPBoxArray[1], new Vector2(0, 0));
    }

    private void OnClickRight()
    {
        _switchBox = 2;
        Deal2ProvideReward();
        AutoShowGotEffect(mPBoxArray[2], new Vector2(180, 0));
    }

    /// <summary>
    /// 关闭获得特效
    /// </summary>
    private void OnClickCloseEffect()
    {
        // Disabled at once so a second click cannot start another slide during the 0.5 second
        // tween.
        MV.goteffect_button.interactable = false;
        // Target x is (_switchBox - 1) * 180, mapping chest 0, 1, 2 to -180, 0, 180, the positions
        // the click handlers started from; SetUpdate(true) runs the tween on unscaled time.
        Tweener tweener = MV.effct_recttransform.DOAnchorPos(new Vector2((_switchBox - 1) * 180, 0), 0.5f)
            .SetUpdate(true);
        MV.effct_recttransform.GetComponent<Animator>().Play("treasure_chest02");
        tweener.onComplete += () =>
        {
            MV.goteffect_button.gameObject.SetActive(false);
            // After the slide ends, the watch and close buttons appear two seconds later while the
            // reveal runs in the meantime.
            DOVirtual.DelayedCall(2f, () =>
            {
                MV.watch_button.gameObject.SetActive(true);
                UpdateWatchADState();

                MV.close_button.gameObject.SetActive(true);
            });

            // Passes the picked index first and the other two indices in ascending order.
            switch (_switchBox)
            {
                case 0:
                    Deal2ShowBoxEffect(0, 1, 2);
                    break;
                case 1:
                    Deal2ShowBoxEffect(1, 0, 2);
                    break;
                case 2:
                    Deal2ShowBoxEffect(2, 0, 1);
                    break;
            }
        };
    }

    //纯属表现
    private void AutoShowGotEffect(MPrizeBoxComp comp, Vector2 position)
    {
        // All three chests stay locked after one pick until ResetAllUI runs on the next Open.
        MV.left_button.interactable = false;
        MV.middle_button.interactable = false;
        MV.right_button.interactable = false;

        // Tilts the closed chest to 10 degrees, then swings it to -10 over 0.1 seconds for four
        // yoyo loops, about 0.4 seconds of shaking.
        comp.GetMV.closebox_image.rectTransform.localEulerAngles = new Vector3(0, 0, 10);
        var rotateTweener = comp.GetMV.closebox_image.rectTransform.DOLocalRotate(new Vector3(0, 0, -10), 0.1f)
            .SetUpdate(true).SetLoops(4, LoopType.Yoyo);
        rotateTweener.onComplete += () =>
        {
            // After the shake the lid is levelled and hidden, and the got-effect shows the reward
            // gem, starting at the chest's position and sliding to the centre in 0.5 seconds.
            comp.GetMV.closebox_image.rectTransform.localEulerAngles = new Vector3(0, 0, 0);
            comp.GetMV.closebox_image.gameObject.SetActive(false);
            MV.goteffect_button.gameObject.SetActive(true);
            SetEffectGemSprite(_switchGemRst, MV.gemeffect_image);
            MV.effct_recttransform.anchoredPosition = position;
            MV.effct_recttransform.DOAnchorPos(Vector2.zero, 0.5f).SetUpdate(true);
        };
    }

    private void Deal2ShowBoxEffect(int indexOwn, int indexOther1, int indexOther2)
    {
        // The picked chest shows its reward at once; the other two are revealed 0.5 seconds later.
        SetEffectGemSprite(_switchGemRst, mPBoxArray[indexOwn].GetMV.gem_image);
        ShowEffectForCheckedSelf(indexOwn);
        DOVirtual.DelayedCall(0.5f, () =>
        {
            ShowEffectForLoser(indexOther1);
            ShowEffectForLoser(indexOther2);
            // Random.Range with integer bounds 0 and 2 returns 0 or 1, so with even odds one
            // remaining chest shows amount B and the other amount C, or the reverse.
            if (Random.Range(0, 2) == 1)
            {
                int gemMutliB = MVideoRewardUtil.GetOtherBoxRewardB(_switchGemRst);
                int gemMutliC = MVideoRewardUtil.GetOtherBoxRewardC(_switchGemRst);
                mPBoxArray[indexOther1].GetMV.gem_text.text = "x" + gemMutliB;
                SetEffectGemSprite(gemMutliB, mPBoxArray[indexOther1].GetMV.gem_image);

                mPBoxArray[indexOther2].GetMV.gem_text.text = "x" + gemMutliC;
                SetEffectGemSprite(gemMutliC, mPBoxArray[indexOther2].GetMV.gem_image);
            }
            else
            {
                int gemMutliB = MVideoRewardUtil.GetOtherBoxRewardB(_switchGemRst);
                int gemMutliC = MVideoRewardUtil.GetOtherBoxRewardC(_switchGemRst);
                mPBoxArray[indexOther1].GetMV.gem_text.text = "x" + gemMutliC;
                SetEffectGemSprite(gemMutliC, mPBoxArray[indexOther1].GetMV.gem_image);

                mPBoxArray[indexOther2].GetMV.gem_text.text = "x" + gemMutliB;
                SetEffectGemSprite(gemMutliB, mPBoxArray[indexOther2].GetMV.gem_image);
            }
        });
    }

    private void ShowEffectForCheckedSelf(int indexOwn)
    {
        // Shows the picked reward in the box and at once switches its button to the gem background
        // and reveal tint.
        mPBoxArray[indexOwn].ShowSelfEffect(_switchGemRst);
        btImageArray[indexOwn].sprite = _gemSprite;
        btImageArray[indexOwn].color = new Color32(190, 107, 36, 255);
    }

    private void ShowEffectForLoser(int indexLoser)
    {
        // Losing chests change their background after 0.7 seconds of unscaled time, while their
        // failure animation starts immediately below.
        DOVirtual.DelayedCall(0.7f, () =>
        {
            btImageArray[indexLoser].sprite = _gemSprite;
            btImageArray[indexLoser].color = new Color32(190, 107, 36, 255);
        }).SetUpdate(true);

        // Enables the Animator before playing failure_treasure on it.
        mPBoxArray[indexLoser].GetAnim.enabled = true;
        mPBoxArray[indexLoser].GetAnim.Play("failure_treasure");
    }

    private void SetEffectGemSprite(int reward, Image gemImage)
    {
        // Maps a reward to a gem sprite and size: 5 or less uses a 60x60 sprite, larger rewards
        // use 100x100 chosen by range; example: 20 falls in 20 to 34 and gets img_shop_diamond3,
        // while 50 or more reaches the else branch.
        if (reward <= 5)
        {
            gemImage.rectTransform.sizeDelta = new Vector2(60, 60);
            gemImage.sprite = V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond1");
        }
        else if (reward >= 10 && reward < 20)
        {
            gemImage.rectTransform.sizeDelta = new Vector2(100, 100);
            gemImage.sprite = V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond2");
        }
        else if (reward >= 20 && reward < 35)
        {
            gemImage.rectTransform.sizeDelta = new Vector2(100, 100);
            gemImage.sprite = V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond3");
        }
        else if (reward >= 35 && reward < 50)
        {
            gemImage.rectTransform.sizeDelta = new Vector2(100, 100);
            gemImage.sprite = V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_diamond_5");
        }
        else
        {
            gemImage.rectTransform.sizeDelta = new Vector2(100, 100);
            gemImage.sprite = V.Pool<VAtlasPool>()
                .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_diamond_best");
        }
    }
}
