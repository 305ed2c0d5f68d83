/*
 * Full-screen subscription pop-up with a single weekly button, the policy buttons and a toggle
 * whose state is stored in the archive's MSubscriptionPopState, 2 for on and 1 for off. Open keeps
 * the caller's MPopOpenArgs and sets the toggle from the stored state.
 */
using System;
using UnityEngine;
using Dalmevia;

public class MVipPopPanel : MPanel
{
    private MVippopPanelView MV;

    private MPopOpenArgs _openArgs;
    private bool _isSendEvent = false;
    public MVipPopPanel() : base("vippop_panel", MPanelType.Full)
    {
    }

    public override void DoStart()
    {
        base.DoStart();

        MV = GetView<MVippopPanelView>();

        MV.close_button.onClick.AddListener(OnClickClose);
        MV.disable_toggle.onValueChanged.AddListener(OnPopStateChange);

        MV.week_button.onClick.AddListener(OnGoToTryWeeklySubcription);

        MV.term1_button.onClick.AddListener(OpenFirstURL);
        MV.term2_button.onClick.AddListener(OpenSecondURL);
        MV.term3_button.onClick.AddListener(OpenThirdURL);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        // A first argument that is not an MPopOpenArgs leaves _openArgs null, which the close and
        // toggle handlers check for.
        _openArgs = args[0] as MPopOpenArgs;

        _isSendEvent = false;

        // Assigning isOn fires onValueChanged when the value changes, and the listener is added in
        // DoStart, so OnPopStateChange can run here and rewrite the stored state: any stored value
        // other than 2 turns the toggle off, which stores 1 if the toggle was on.
        if(V.ArchiveModule<MArchiveModule>().MSubscriptionPopState == 2)
        {
            MV.disable_toggle.isOn = true;
        }
        else
        {
            MV.disable_toggle.isOn = false;
        }
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(120001);
        MV.week1_text.text = VTools.GetLanguageText(120007);
        MV.week2_text.text = VTools.GetLanguageText(120008);
        MV.t1_text.text = VTools.GetLanguageText(120002);
        MV.t2_text.text = VTools.GetLanguageText(120003);
        MV.t3_text.text = string.Format(VTools.GetLanguageText(120004), 300);
        MV.content_text.text = VTools.GetLanguageText(120009);

        MV.term1_text.text = VTools.GetLanguageText(120010);
        MV.term2_text.text = VTools.GetLanguageText(120011);
        MV.term3_text.text = VTools.GetLanguageText(120012);
        MV.toggle_text.text = VTools.GetLanguageText(120019);
    }

    private void OnClickClose()
    {
        V.UIModule().ClosePanel<MVipPopPanel>(true);

        if(_openArgs != null && _isSendEvent == true)
        {
            _isSendEvent = false;

        }
    }
    /// <summary>
    /// Turning the toggle on stores 2 and turning it off stores 1; Open reads back only 2 as on.
    /// </summary>
    private void OnPopStateChange(bool state)
    {
        if(state == true)
        {
            V.ArchiveModule<MArchiveModule>().MSubscriptionPopState = 2;

            if (_openArgs != null && _isSendEvent == true)
            {
                _isSendEvent = false;
            }
        }
        else
        {
            V.ArchiveModule<MArchiveModule>().MSubscriptionPopState = 1;
        }
    }

    private void OnGoToTryWeeklySubcription()
    {
        // A negative MVIPFreeStartTime ends the tap at once; otherwise the method computes the
        // current Unix time in seconds and logs it.
        if(V.ArchiveModule<MArchiveModule>().MVIPFreeStartTime < 0)
        {
            return;
        }

        TimeSpan span = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));

        long now = Convert.ToInt64(span.TotalSeconds);

        Debug.Log("----->now.Millisecond:" + now);
    }

    /// <summary>
    /// Same three policy pages as the term buttons in MVipFullPanel.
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

    public class MPopOpenArgs
    {
        //来自哪个界面的popwindow
        public readonly string scene;

        public MPopOpenArgs(string scene)
        {
            this.scene = scene;
        }
    }
}
