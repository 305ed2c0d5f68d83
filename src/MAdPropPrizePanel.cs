/*
 * Shows the prop granted by MAdPrizePanel at BasePrizeLevel and lets the player watch another ad
 * from here. Open takes the prop sprite as its first argument and applies the same 15-video cap to
 * the watch button. A successful ad opens MAdPrizePanel with no arguments, and this panel stays
 * open until its close button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

/// <summary>
/// 免费领道具面板
/// </summary>
public class MAdPropPrizePanel : MPanel
{
    private MAdPropPrizePanelView MV;
    private Image _watchAdImage;

    public MAdPropPrizePanel() : base("adpropprize_panel", MPanelType.Middle)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MAdPropPrizePanelView>();
        _watchAdImage = MV.watch_button.GetComponent<Image>();
        MV.watch_button.onClick.AddListener(OnWatchAds);
        MV.close_button.onClick.AddListener(OnClosePanel);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        Debug.Log("----->MAdPropPrizePanel open");
        // Open needs at least one argument; a first argument that is not a Sprite becomes null
        // through the as cast, leaving the image without a sprite.
        Sprite sprite = args[0] as Sprite;
        MV.prop_image.sprite = sprite;


        MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();
        int index = archiveModule.MADVideoCount;
        // Same rule as MAdPrizePanel: 15 or more watched videos disables and greys the button.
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

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(140007);
        MV.watch_text.text = VTools.GetLanguageText(140006);
    }

    private void OnClosePanel()
    {
        CloseSelfPanel(false);
    }

    private void OnWatchAds()
    {
        {
            // Unlike MAdPrizePanel, this panel is not closed before the video plays;
            // WatchAdSuccessed is registered under the video action key first.
            if (SDKManager.Instance.HasRewardAd("gift"))
            {
                SDKManager.Instance.AddAction("video", WatchAdSuccessed);
                SDKManager.Instance.ShowVideo("gift");
            }
            else
            {
                V.UIModule().OpenPanel<MErrorTipPanel>(false, loadArgs:
                    new ErrorTipArgs(VTools.GetLanguageText(102009), V.Pool<VAtlasPool>()
                        .GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
            }
        }
    }

    private void WatchAdSuccessed()
    {
        // Opens the chest panel with an empty argument array, starting a new round of chest
        // picking.
        V.UIModule().OpenPanel<MAdPrizePanel>(false, loadArgs: new object[0]);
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
}
