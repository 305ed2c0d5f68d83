/*
 * Drives a panel where the player watches rewarded videos, tracked by the archive's MADVideoCount.
 * DoStart caches the two arrow sprites and the five tap slots and wires the buttons, so it must
 * run before Open and UpdateLanguage touch MV. Open reads the count and redraws the button state,
 * the prop icon and the five-step progress row. A click asks SDKManager for a "free" reward video;
 * on success the panel closes and either the daily prop reward or the regular prize panel opens.
 */
using Dalmevia;
using UnityEngine.UI;
using UnityEngine;

public class MFreegemPanel : MPanel
{
    private MFreegemPanelView MV;
    private Sprite _tapVideo;
    private Sprite _tapNormal;
    private Image[] tapImageArray;
    private Text[] tapTextArray;
    private Image _watchAdImage;
    public MFreegemPanel()
        : base("freegems_panel", MPanelType.Middle)
    {

    }

    public override void DoStart()
    {
        base.DoStart();
        // Both arrow sprites come from the Game_Atlas: img_arrow_a marks ordinary slots and
        // img_arrow_b marks the slot of the next video.
        VAtlasPool atlasPool = V.Pool<VAtlasPool>();
        _tapNormal= atlasPool.GetSprite(EAtlasType.Game_Atlas.ToString(), "img_arrow_a");
        _tapVideo = atlasPool.GetSprite(EAtlasType.Game_Atlas.ToString(), "img_arrow_b");
        MV = GetView<MFreegemPanelView>();
        // The five tap images and texts are put into arrays in slot order, so index i in
        // UpdateRewardUIState means step i+1.
        tapImageArray = new Image[5];
        tapImageArray[0]= MV.tap1_image;
        tapImageArray[1]= MV.tap2_image;
        tapImageArray[2]= MV.tap3_image;
        tapImageArray[3]= MV.tap4_image;
        tapImageArray[4] = MV.tap5_image;
        tapTextArray = new Text[5];
        tapTextArray[0] = MV.tap1_text;
        tapTextArray[1] = MV.tap2_text;
        tapTextArray[2] = MV.tap3_text;
        tapTextArray[3] = MV.tap4_text;
        tapTextArray[4] = MV.tap5_text;
        // The Image on the watch button is cached so its colour can show the enabled or disabled
        // look.
        _watchAdImage = MV.watch_button.GetComponent<Image>();
        MV.watch_button.onClick.AddListener(OnWatchAds);
        MV.close_button.onClick.AddListener(OnClosePanel);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        var dataArch = V.ArchiveModule<MArchiveModule>();
        if (dataArch != null)
        {
            // The redraw only runs when the archive module is present; without it the panel keeps
            // whatever state it last had.
            int count = dataArch.MADVideoCount;
            UpdateRewardUIState(count);
        }
    }

    /// <summary>
    /// 在当前设置的语言下刷新UI中语言文本
    /// </summary>
    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(140001);
        // Text 140002 is used as a format string, with MAXRewardNum (50) filled in as its {0}
        // argument.
        MV.rewardtip_text.text = string.Format(VTools.GetLanguageText(140002), MVideoRewardUtil.MAXRewardNum);
        MV.watch_text.text= VTools.GetLanguageText(140003);
    }

    
    /// <summary>
    /// Redraws the panel for a given number of videos watched. At MAXVideoCount (15) or more the
    /// watch button is disabled and greyed. Below 5 the tap row is shown and each slot is coloured
    /// by its position relative to count. For example, count 2 gives slots 1 and 2 cyan with labels
    /// "1" and "2", slot 3 the video arrow in white with no label, and slots 4 and 5 grey. At 5 or
    /// more the row is hidden and the tip text moves up from y -160 to y -120.
    /// </summary>
    private void UpdateRewardUIState(int count)
    {
        
        if (count>= MVideoRewardUtil.MAXVideoCount)
        {
            MV.watch_button.interactable = false;
            _watchAdImage.color = new Color32(120, 120, 120, 255);
        }
        else
        {
            MV.watch_button.interactable = true;
            _watchAdImage.color = new Color32(76, 177, 144, 255);
        }

        
        // The prop icon comes from the daily prop key stored in the archive, not from count.
        MV.prop_image.sprite =new MPropBtnUtil().GetSpriteBySheetKey(V.ArchiveModule<MArchiveModule>().MADDailyPropKey);

        if (count < 5)
        {
            MV.tapobj_recttransform.gameObject.SetActive(true);
            MV.rewardtip_text.rectTransform.anchoredPosition= new Vector2(-70,-160);
            // A negative count is clamped to 0, so the first slot gets the video arrow and every
            // other slot is grey.
            if (count<= 0)
            {
                count = 0;
            }
            for (int i= 0;i< 5; i++)
            {
              
                if (i == count)
                {
                    tapImageArray[i].sprite = _tapVideo;
                    tapImageArray[i].color =  Color.white;
                    tapTextArray[i].text = string.Empty;
                }
                else
                {
                    tapImageArray[i].sprite = _tapNormal;
                    if (i<count)
                    {
                        tapImageArray[i].color= new Color32(48, 182, 195, 255);
                    }
                    else
                    {
                        tapImageArray[i].color = new Color32(64, 64, 64, 255);
                    }
                    tapTextArray[i].text = (i + 1).ToString();
                }
            }
        }
        else
        {
            MV.tapobj_recttransform.gameObject.SetActive(false);
            MV.rewardtip_text.rectTransform.anchoredPosition =new Vector2(-70, -120);
        }
    }

    private void OnClosePanel()
    {
        // Plays sound 10003 before the panel closes.
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel<MFreegemPanel>();
    }


    /// <summary>
    /// The video is shown only if a "free" reward ad is ready and the "incentive_ad" switch is on.
    /// Otherwise an error tip with text 102009 and the img_caveat icon opens.
    /// </summary>
    private void OnWatchAds()
    {
        if (MagicSingleton<SDKManager>.Instance.HasRewardAd("free")&& MagicSingleton<SDKManager>.Instance.SwitchState("incentive_ad"))
        {
            // The success callback is registered under the "video" action before ShowVideo is
            // called, so it is in place when the SDK reports completion.
            MagicSingleton<SDKManager>.Instance.AddAction("video", WatchAdSuccessed);

            MagicSingleton<SDKManager>.Instance.ShowVideo("free");
        }
        else
        {
            V.UIModule().OpenPanel<MErrorTipPanel>(loadArgs:new ErrorTipArgs(VTools.GetLanguageText(102009), V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
        }
    }

    /// <summary>
    /// Closes this panel first, then works out the new count. When this video is the fifth (stored
    /// count 4), one button of the daily prop key is added, MADVideoCount is incremented here, and
    /// MAdPropPrizePanel opens with that prop's sprite. Any other count opens MAdPrizePanel, and
    /// this method does not change MADVideoCount.
    /// </summary>
    private void WatchAdSuccessed()
    {
        V.UIModule().ClosePanel<MFreegemPanel>(true);

        var MArchiveModule = V.ArchiveModule<MArchiveModule>();
        int newCount= MArchiveModule.MADVideoCount + 1;
       
        if (newCount== 5)
        {
            MPropBtnUtil btnUtil = new MPropBtnUtil();
            int key=MArchiveModule.MADDailyPropKey;
            MArchiveModule.AddPropBtnCount(1, key);
            MArchiveModule.MADVideoCount++;
            Sprite prop = btnUtil.GetSpriteBySheetKey(key);
            V.UIModule().OpenPanel<MAdPropPrizePanel>( loadArgs:prop);
        }
        else
        {
            V.UIModule().OpenPanel<MAdPrizePanel>();
        }
    }
    /// <summary>
    /// Re-enables the watch button and opens an error tip with text 102012 and the img_caveat icon.
    /// </summary>
    private void WatchAdFailed()
    {
        MV.watch_button.interactable = true;
        V.UIModule().OpenPanel<MErrorTipPanel>(true, null, new ErrorTipArgs(VTools.GetLanguageText(102012), V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
    }

}
