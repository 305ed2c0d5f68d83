/*
 * Festival offer panel. Its view is bound in DoStart, and the buy and close buttons both just
 * close the panel. The timer text stays hidden until CountDown first supplies a string. Open
 * expects a FestivalPanelArgs as its first argument.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MSpecialFestivalPanel : MPanel
{
    MSpecialFestivalPanelView MV;

    FestivalPanelArgs _args;

    public MSpecialFestivalPanel() : base("SpecialFestivalPanel") { }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MSpecialFestivalPanelView>();
        MV.buy_button.onClick.AddListener(OnBuyItem);
        MV.close_button.onClick.AddListener(OnClickjClose);
        // The timer stays hidden until CountDown runs.
        MV.time_recttransform.gameObject.SetActive(false);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        // An empty args array throws here; an argument of another type leaves _args null.
        _args = args[0] as FestivalPanelArgs;
    }

    public override void UpdateLanguage()
    {
        MV.buy_text.text = VTools.GetLanguageText(118004);
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
    }

    /// <summary>
    /// Shows the timer on first use, then only replaces its text.
    /// </summary>
    void CountDown(string str)
    {
        if (!MV.time_recttransform.gameObject.activeSelf)
        {
            MV.time_recttransform.gameObject.SetActive(true);
        }
        MV.time_text.text = str;
    }
    /// <summary>
    /// Buying only closes the panel; no purchase starts here.
    /// </summary>
    void OnBuyItem()
    {
        V.UIModule().ClosePanel<MSpecialFestivalPanel>();
    }

    void OnClickjClose()
    {
        V.UIModule().ClosePanel<MSpecialFestivalPanel>();
    }
}
/// <summary>
/// Carries the place that opened the festival panel; the field is fixed once constructed.
/// </summary>
public class FestivalPanelArgs
{
    public readonly string source = string.Empty;

    public FestivalPanelArgs(string source)
    {
        this.source = source;
    }
}
