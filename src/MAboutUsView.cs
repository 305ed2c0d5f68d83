/*
 * Holds references for a view with a close button, a title, a weixin button with its labels, and
 * separate label sets for qq, phone, email and version text.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MAboutUsView : VUIView
{
    public Button close_button;
    public Text title_text;
    public Button weixin_button;
    public Text weixin_name_text;
    public Text wexin_text;
    public Text qq_text;
    public Text qq_num_text;
    public Text qq_num_line_text;
    public Text phone_text;
    public Text phone_num_text;
    public Text phone_num_line_text;
    public Text email_text;
    public Text version_text;
    public Text email_address_text;
    public Text email_address_line_text;
}
