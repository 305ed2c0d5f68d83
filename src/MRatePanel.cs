/*
 * Rating prompt with three buttons, each of which plays the click sound first. Rate marks the
 * archive as rated, opens the store page and opens the thank-you panel once this panel has closed.
 * The email button closes the panel and only then starts the email. Close and the back key both
 * close the panel with the direct flag set.
 */
using UnityEngine;
using Dalmevia;

public class MRatePanel : MPanel
{
    private MRatePanelView MV;
    public MRatePanel() : base("rate_panel" ,MPanelType.Middle)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MRatePanelView>();
        MV.rate_button.onClick.AddListener(OnRate);
        MV.email_button.onClick.AddListener(OnSendEmal);
        MV.close_button.onClick.AddListener(OnClose);
    }

    public override void DoDestroy()
    {
        if (MV!=null)
        {
            MV.rate_button.onClick.RemoveListener(OnRate);
            MV.email_button.onClick.RemoveListener(OnSendEmal);
            MV.close_button.onClick.RemoveListener(OnClose);

        }
        base.DoDestroy();
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(101001);
        MV.content_text.text = VTools.GetLanguageText(101002);
        MV.rate_text.text = VTools.GetLanguageText(101003);
        MV.emial_text.text = VTools.GetLanguageText(101004);
        MV.close_text.text = VTools.GetLanguageText(101005);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
    }

    public override void OnPressBack()
    {
        base.OnPressBack();
        V.UIModule().ClosePanel<MRatePanel>(true, null);
    }

    private void OnRate()
    {
        V.AudioModule().Play(10003);
        V.ArchiveModule<MArchiveModule>().IsRate = true;
        //评分
        MagicSDKUtil.OpenAppStoreURL();
        // The follow-up runs in the close callback, so the thank-you panel opens only after this
        // one is gone.
        V.UIModule().ClosePanel(GetType(), false, panel =>
        {
            V.UIModule().OpenPanel<MThankPanel>();
        });
    }

    private void OnSendEmal()
    {
        V.AudioModule().Play(10003);
        // Sending the email also waits for the close callback.
        V.UIModule().ClosePanel(GetType(), false, panel =>
        {
            MagicSDKUtil.SendEmailToUS();
        });
       
    }

    private void OnClose()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel<MRatePanel>(true, null);
    }
}
