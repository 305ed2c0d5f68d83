/*
 * Lets the player type a code and hands it to SDKManager.UseRedemptionCode. Open empties the input
 * field each time the panel is shown. The redemption button checks the text, then either shows an
 * Android toast or forwards the code. The close button only closes the panel.
 */
using System;
using Dalmevia;

/// <summary>
/// 兑换码Panel
/// </summary>
public class MRedemptionPanel : MPanel
{
    private MRedemptionView MV;

    public MRedemptionPanel() : base("redemption_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MRedemptionView>();
        MV.close_button.onClick.AddListener(OnClose);
        MV.redemption_button.onClick.AddListener(OnUseRedemptionCode);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.close_button.onClick.RemoveListener(OnClose);
            MV.redemption_button.onClick.RemoveListener(OnUseRedemptionCode);
        }
        base.DoDestroy();
    }

    public override void Open(bool direct =false, params object[] args)
    {
        base.Open(direct,args);
        // Cleared on each Open, so text typed during an earlier visit does not show again.
        MV.code_inputfield.text = string.Empty;
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = Dalmevia.VTools.GetLanguageText(420011);
        MV.redemption_text.text = Dalmevia.VTools.GetLanguageText(420018);
        MV.redemption_desc_text.text = VTools.GetLanguageText(420020);
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
    }

    private void OnClose()
    {
        V.UIModule().ClosePanel<MRedemptionPanel>();
    }

    private void OnUseRedemptionCode()
    {
        V.AudioModule().Play(10003);
        var code = MV.code_inputfield.text;
        // A null or empty code shows language entry 420008 as a toast and returns. The panel stays
        // open in this case, and it also stays open after a non-empty code has been sent.
        if (code == null || code == String.Empty)
        {
            MagicSingleton<MagicSdk>.Instance.ShowAndroidToast(Dalmevia.VTools.GetLanguageText(420008));
            return;
        }
        UnityEngine.Debug.Log("----->OnUseRedemptionCode : " + code);
        MagicSingleton<SDKManager>.Instance.UseRedemptionCode(code);
    }
}
