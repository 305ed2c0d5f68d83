/*
 * Full-screen subscription panel with year, month and week plan buttons, plus three buttons that
 * open policy pages outside the game. Each plan button follows the same rule: with IAP initialised
 * and no active subscription it requests the plan's product key, with an active subscription it
 * does nothing, and with IAP not initialised it starts initialisation and shows an error tip.
 * Texts come from the language table and are set partly in UpdateLanguage and partly on each Open.
 */
using UnityEngine;
using DG.Tweening;

using System;
using Dalmevia;

public class MVipFullPanel : MPanel
{
    private MVipfullPanelView MV;

    public MVipFullPanel() : base("vipfull_panel", MPanelType.Full)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MVipfullPanelView>();

        MV.back_button.onClick.AddListener(OnClickClose);
        MV.year_button.onClick.AddListener(OnBuyYearSubcription);
        MV.month_button.onClick.AddListener(OnBuyMonthSubcription);
        MV.week_button.onClick.AddListener(OnGoToTryWeeklySubcription);

        MV.term1_button.onClick.AddListener(OpenFirstURL);
        MV.term2_button.onClick.AddListener(OpenSecondURL);
        MV.term3_button.onClick.AddListener(OpenThirdURL);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        // Logs the current Unix time in whole seconds.
        DateTime now = DateTime.Now;

        TimeSpan span = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
        Debug.Log("----->now.Millisecond:" + Convert.ToInt64(span.TotalSeconds));

        ProductSheetData productTableData = V.SheetData<ProductSheetData>();

        
        // The plan labels are refreshed on each Open, while the title, t1 to t3, content and term
        // texts are set in UpdateLanguage.
        MV.month1_text.text = VTools.GetLanguageText(120005);
        MV.year1_text.text = VTools.GetLanguageText(120006);
        MV.week1_text.text = VTools.GetLanguageText(120007);
        MV.week2_text.text = VTools.GetLanguageText(120008);
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(120001);

        MV.t1_text.text = VTools.GetLanguageText(120002);
        MV.t2_text.text = VTools.GetLanguageText(120003);
        // t3_text fills the first format slot of its language text with 300.
        MV.t3_text.text = string.Format(VTools.GetLanguageText(120004), 300);

        MV.content_text.text = VTools.GetLanguageText(120009);

        MV.term1_text.text = VTools.GetLanguageText(120010);
        MV.term2_text.text = VTools.GetLanguageText(120011);
        MV.term3_text.text = VTools.GetLanguageText(120012);
    }

    public override void OnPressBack()
    {
        base.OnPressBack();

        V.UIModule().ClosePanel<MVipFullPanel>(true);
    }

    private void OnClickClose()
    {
        V.UIModule().ClosePanel<MVipFullPanel>(true);
    }


    /// <summary>
    /// Requests product 40003. An active subscription ends the tap with no request and no message.
    /// If IAP is not initialised, RequestInit starts it and an error tip with an 85 by 85 icon
    /// opens; the purchase is not queued, so the player has to tap again.
    /// </summary>
    private void OnBuyYearSubcription()
    {
        if(VEntry.instance.iap.inited == true)
        {
            if(V.ArchiveModule<MArchiveModule>().IsInSubscriptionState())
            {
                //已经处于订阅状态不能重复订阅
            }
            else
            {
                VEntry.instance.iap.RequestPurchasing(40003);
            }
        }
        else
        {
            VEntry.instance.iap.RequestInit();

            V.UIModule().OpenPanel<MErrorTipPanel>(false,null, new ErrorTipArgs(
                VTools.GetLanguageText(112005),
                V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"),
                new Vector2(85f, 85f)
                ));
        }
    }

    /// <summary>
    /// Same flow as the year button, requesting product 40002.
    /// </summary>
    private void OnBuyMonthSubcription()
    {
        if(VEntry.instance.iap.inited == true)
        {
            if (V.ArchiveModule<MArchiveModule>().IsInSubscriptionState())
            {
                //已经处于订阅状态不能重复订阅
            }
            else
            {
                VEntry.instance.iap.RequestPurchasing(40002);
            }            
        }
        else
        {
            VEntry.instance.iap.RequestInit();

            V.UIModule().OpenPanel<MErrorTipPanel>(false,null, new ErrorTipArgs(
                VTools.GetLanguageText(112005),
                V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"),
                new Vector2(85f, 85f)
                ));
        }
    }

    /// <summary>
    /// Same flow as the year button, requesting product 40001.
    /// </summary>
    private void OnGoToTryWeeklySubcription()
    {
        if(VEntry.instance.iap.inited == true)
        {
            if (V.ArchiveModule<MArchiveModule>().IsInSubscriptionState())
            {
                //已经处于订阅状态不能重复订阅
            }
            else
            {
                VEntry.instance.iap.RequestPurchasing(40001);
            }           
        }
        else
        {
            VEntry.instance.iap.RequestInit();

            V.UIModule().OpenPanel<MErrorTipPanel>(false,null, new ErrorTipArgs(
                VTools.GetLanguageText(112005),
                V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"),
                new Vector2(85f, 85f)
                ));
        }
    }

    /// <summary>
    /// Each term button opens its own fixed page through Application.OpenURL, which leaves the
    /// game.
    /// </summary>
    private void OpenFirstURL()
    {
        Application.OpenURL("https://policies.example/privacy-policy");
    }

    private void OpenSecondURL()
    {
        Application.OpenURL("https://policies.example/terms-of-service");
    }

    private void OpenThirdURL()
    {
        Application.OpenURL("https://policies.example/auto-renewable-subscription");
    }
}
