/*
 * Holds the shop panel's widgets for a VUIView: header texts, two tab buttons with labels, two
 * ScrollRects, five tap image and text pairs, and video controls. The tap pairs are separate
 * fields numbered 1 to 5 rather than an array, so a sixth tab would need a new pair of fields. The
 * skinshop and moneyshop buttons sit beside the skin_scrollrect and money_scrollrect fields.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MShopPanelView : VUIView
{
    public Text title_text;
    public Button back_button;
    public Text diamond_text;
    public Image tagbg_image;
    public Button skinshop_button;
    public Text skinshop_text;
    public Button moneyshop_button;
    public Text moneyshop_text;
    public RectTransform tapobj_recttransform;
    public Image tap1_image;
    public Text tap1_text;
    public Image tap2_image;
    public Text tap2_text;
    public Image tap3_image;
    public Text tap3_text;
    public Image tap4_image;
    public Text tap4_text;
    public Image tap5_image;
    public Text tap5_text;
    public Image prop_image;
    public Text rewardtip_text;
    public Button video_button;
    public Text video_text;
    public Image video_image;
    public Image icon_ad_image;
    public ScrollRect money_scrollrect;
    public ScrollRect skin_scrollrect;
    public RectTransform selectskin_recttransform;
}
