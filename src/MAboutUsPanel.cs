/*
 * Shows the about-us panel. DoStart fetches the view and wires the close button. UpdateLanguage
 * fills the localized labels and the fixed contact values. DoDestroy unhooks the close listener
 * only if a view was obtained. Closing goes through the UI module rather than calling Close
 * directly, so the module can track the panel's state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;


/// <summary>
/// 关于我们面板
/// </summary>
public class MAboutUsPanel : MPanel
{
   private MAboutUsView MV;

    public MAboutUsPanel() : base("aboutus_panel") {
    }

    public override void DoStart() {
        base.DoStart();
       // UpdateLanguage dereferences MV without a check, so it relies on this assignment having
       // run first.
       MV = GetView<MAboutUsView>();
       MV.close_button.onClick.AddListener(OnClose);
    }

    public override void DoDestroy()
    {
        // 监听事件取消
        if (MV != null) {
            MV.close_button.onClick.RemoveListener(OnClose);

        }
        base.DoDestroy();
    }

    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);
        bool bActive = V.AudioModule().effect_volume > 0f ;
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText((int)(EGameWords.abountUS_title));
        // The localized version text is used as a format pattern, and Application.version fills
        // its first placeholder.
        MV.version_text.text = String.Format(VTools.GetLanguageText((int)(EGameWords.abountUS_version)), Application.version);
        MV.phone_text.text = VTools.GetLanguageText((int)(EGameWords.abountUS_phone));
        MV.email_text.text = VTools.GetLanguageText((int)(EGameWords.abountUS_email));
        MV.qq_text.text = VTools.GetLanguageText((int)(EGameWords.abountUS_qq));
        MV.wexin_text.text = VTools.GetLanguageText((int)(EGameWords.abountUS_wechat));

        //暂时写死
        MV.qq_num_text.text = "10000000";
        MV.email_address_text.text = "support@contact.example";
        MV.phone_num_text.text = "000-00000000";
        MV.weixin_name_text.text = VTools.GetLanguageText((int)(EGameWords.account_WCname));
    }

    // 关闭面板
    public override void Close(bool direct = false) {
        base.Close(direct);

    }
 
    public override void DoUpdate() {
        base.DoUpdate();
    }

    // 关闭界面
    private void OnClose()
    {
        // Passes false as the first argument, which is the same value Close's direct parameter
        // defaults to.
        V.UIModule().ClosePanel<MAboutUsPanel>(false);
    }
}
