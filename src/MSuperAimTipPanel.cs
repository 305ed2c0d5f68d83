/*
 * Middle-type tip panel that shows a title and body handed in when it opens; the close button and
 * the back key both close it.
 */
using UnityEngine;
using Dalmevia;

public class MSuperAimTipPanel: MPanel
{
    private MSuperAimTipPanelView MV;
    public MSuperAimTipPanel() : base("superaimtips_panel", MPanelType.Middle)
    {
    }

    public override void DoStart()
    {
        base.DoStart();

        MV = GetView<MSuperAimTipPanelView>();

        MV.close_button.onClick.AddListener(OnClickClose);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        
        // args[0] must be a SuperAimTipPanelArgs, and both texts are replaced on every Open.
        SuperAimTipPanelArgs superAimTipPanelArgs = args[0] as SuperAimTipPanelArgs;

        MV.content_text.text = superAimTipPanelArgs.content;
        MV.title_text.text = superAimTipPanelArgs.title;
    }
    
    public override void UpdateLanguage()
    {
        MV.close_text.text = VTools.GetLanguageText(107003);
    }

    public override void OnPressBack()
    {
        base.OnPressBack();

        V.UIModule().ClosePanel<MSuperAimTipPanel>(false);
    }

    private void OnClickClose()
    {
        V.UIModule().ClosePanel<MSuperAimTipPanel>(false);
    }

}
/// <summary>
/// Read-only title and content pair that is passed to MSuperAimTipPanel.Open as its first argument.
/// </summary>
public class SuperAimTipPanelArgs
{
    public readonly string title;
    public readonly string content;

    public SuperAimTipPanelArgs(string title,string content)
    {
        this.title = title;
        this.content = content;
    }
}
