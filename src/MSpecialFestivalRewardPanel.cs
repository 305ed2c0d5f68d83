/*
 * Reward popup showing a sprite passed on opening, as the purchase code does for festival packs.
 * The OK button closes it directly.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MSpecialFestivalRewardPanel : MPanel
{
    MHLWRewardPanelView MV;

    public MSpecialFestivalRewardPanel() : base("hlwreward_panel") { }


    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MHLWRewardPanelView>();

        MV.ok_button.onClick.AddListener(OnClose);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        // Open needs at least one argument. A null or non-Sprite argument keeps whatever image the
        // view already had.
        Sprite sprite = args[0] as Sprite;
        if (sprite != null)
        {
            MV.content_image.sprite = sprite;
        }
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(110001);
        MV.content_text.text = VTools.GetLanguageText(110002);
        MV.nopic_text.text = VTools.GetLanguageText(110003);
    }

    public override void Closed()
    {
        base.Closed();
    }

    void OnClose()
    {
        // Closes directly, passing true.
        V.UIModule().ClosePanel<MSpecialFestivalRewardPanel>(true);
    }
}
