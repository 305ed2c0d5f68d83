/*
 * Holds references to the home panel's widgets for a VUIView subclass: buttons, texts and
 * RectTransforms, with no behavior of its own. Nothing in this class assigns these fields, so they
 * must be set by other code or by the scene before they are read. Several buttons have a matching
 * RectTransform beside them, such as task_button with taskredpoint_recttransform and shop_button
 * with shopredpoint_recttransform.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MHomePanelView : VUIView
{
    public Button empty_button;
    public Button setting_button;
    public Button vip_button;
    public RectTransform set_recttransform;
    public Button music_button;
    public Button sound_button;
    public Button player_button;
    public RectTransform fbp_recttransform;
    public Button fb_button;
    public Button play_button;
    public Text continue_text;
    public Text level_text;
    public Button stage_button;
    public Text stage_text;
    public Button task_button;
    public RectTransform taskredpoint_recttransform;
    public Button rate_button;
    public Button shop_button;
    public RectTransform shopredpoint_recttransform;
    public Button daily_button;
    public RectTransform dailyredpoint_recttransform;
    public Button qxtask_button;
    public Button specialpurchase_button;
    public Text specialpurchase_text;
    public Button specialfb_button;
    public Image specialfb_image;
    public Text specialfb_text;
    public Button video_button;
    public Button rate_market_button;
    public RectTransform icon_recttransform;
}
