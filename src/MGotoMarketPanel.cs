/*
 * Offers to send the player to the store. The rate button plays audio 10003, closes the panel and
 * then calls SDKManager.GotoMarket. The no button plays the same audio and only closes the panel.
 * The close button closes it without a sound. UpdateLanguage fills the three labels from language
 * entries.
 */
using Dalmevia;

public class MGotoMarketPanel : MPanel
{
    private MGotoMarketlView MV;

    public MGotoMarketPanel() : base("gotoMarket_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MGotoMarketlView>();
        MV.rate_button.onClick.AddListener(OnRate);
        MV.no_button.onClick.AddListener(OnNoClick);
        MV.close_button.onClick.AddListener(OnClose);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.close_button.onClick.RemoveListener(OnClose);
        }
        base.DoDestroy();
    }

    public override void Open(bool direct =false, params object[] args)
    {
        base.Open(direct,args);
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = Dalmevia.VTools.GetLanguageText(420024);
        MV.rate_text.text =Dalmevia.VTools.GetLanguageText(420022);
        MV.no_text.text =Dalmevia.VTools.GetLanguageText(420023);
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
    }

    private void OnNoClick()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel<MGotoMarketPanel>();
    }

    private void OnRate()
    {
        V.AudioModule().Play(10003);
        // The panel is closed before the market call, so the close request has already been made
        // when GotoMarket runs.
        V.UIModule().ClosePanel<MGotoMarketPanel>();
        MagicSingleton<SDKManager>.Instance.GotoMarket();
    }

    private void OnClose()
    {
        V.UIModule().ClosePanel<MGotoMarketPanel>();
    }
}
