/*
 * Thank-you panel shown after a rating. It caches its view and hooks the close button in DoStart,
 * fills three labels on a language update, and unhooks the button in DoDestroy. Both the button
 * and the back key close it and play the click sound.
 */
using UnityEngine;
using Dalmevia;

public class MThankPanel : MPanel
{
    private MThankPanelView MV;
    public MThankPanel() : base("thank_panel", MPanelType.Middle)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MThankPanelView>();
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

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(107001);
        MV.content_text.text = VTools.GetLanguageText(107002);
        MV.close_text.text = VTools.GetLanguageText(107003);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
    }

    private void OnClose()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel(GetType(), false, null);
    }

    public override void OnPressBack()
    {
        base.OnPressBack();
        OnClose();
    }
}
