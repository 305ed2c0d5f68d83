/*
 * Middle-type panel of fixed language texts, closed by the close button or the back key with no
 * other effect.
 */
using UnityEngine;
using Dalmevia;

public class MVipTipPanel : MPanel
{
    private MViptipPanelView MV;
    public MVipTipPanel() : base("viptip_panel", MPanelType.Middle)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MViptipPanelView>();

        MV.close_button.onClick.AddListener(OnClockClose);
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(120013);
        MV.content_text.text = VTools.GetLanguageText(120014);

        MV.ad_text.text = VTools.GetLanguageText(120013);
        MV.aim_text.text = VTools.GetLanguageText(120015);

        // Key 120015 is used twice: as it stands for aim_text, and with 300 in its first format
        // slot for currency_text.
        MV.currency_text.text = string.Format(VTools.GetLanguageText(120015), 300);
        MV.close_text.text = VTools.GetLanguageText(120016);
    }

    public override void OnPressBack()
    {
        base.OnPressBack();

        V.UIModule().ClosePanel<MVipTipPanel>(false);
    }

    private void OnClockClose()
    {
        V.UIModule().ClosePanel<MVipTipPanel>(false);
    }
}
