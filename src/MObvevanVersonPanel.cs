/*
 * Shows a two-button prompt whose texts are set from language entries on each Open. The close
 * button only closes the panel. The ok button closes it and then opens the Google Play page built
 * from Application.identifier. Both close calls pass true as the direct flag.
 */
using Dalmevia;
using UnityEngine;

public class MObvevanVersonPanel : MPanel
{
    private MVersonTipPanelView MV;

    public MObvevanVersonPanel() : base("verson_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MVersonTipPanelView>();
        MV.close_button.onClick.AddListener(OnClickClose);
        MV.ok_button.onClick.AddListener(OnClickDownLoad);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        MV.content_text.text = Dalmevia.VTools.GetLanguageText(112010);
        MV.nopic_text.text = Dalmevia.VTools.GetLanguageText(112011);
    }

    private void OnClickClose()
    {
        V.UIModule().ClosePanel<MObvevanVersonPanel>(true);
    }

    private void OnClickDownLoad()
    {
        V.UIModule().ClosePanel<MObvevanVersonPanel>(true);
        Application.OpenURL("https://play.google.com/store/apps/details?id="+Application.identifier);
    }
}
