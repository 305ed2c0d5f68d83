/*
 * References the revive panel's widgets for a VUIView, with no methods of its own. Only four of
 * its thirteen fields are Buttons; the rest are seven texts, one RectTransform and one Image.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MRevivePanelView : VUIView
{
    public RectTransform addspeed_recttransform;
    public Button shop_button;
    public Text diamond_text;
    public Text title_text;
    public Text content_text;
    public Button currency_button;
    public Text cc_text;
    public Text currency_text;
    public Button close_button;
    public Button video_button;
    public Text video_text;
    public Image progress_image;
    public Text num_text;
}
