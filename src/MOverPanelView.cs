/*
 * Collects the over panel's buttons, images and texts for a VUIView, with no methods. The three
 * star images are separate fields rather than an array, so code that lights stars by count must
 * reach each one by name. Left and right each pair a Button with an Image.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MOverPanelView : VUIView
{
    public Button back_button;
    public Image star1_image;
    public Image star2_image;
    public Image star3_image;
    public RectTransform reward_recttransform;
    public Text coin_text;
    public Image icon_image;
    public RectTransform icon_recttransform;
    public Button shop_button;
    public Button qxtask_button;
    public Button left_button;
    public Image left_image;
    public Button right_button;
    public Image right_image;
    public Button removead_button;
    public Text removead_text;
    public Text removeadmoney_text;
    public Button superaim_button;
    public Text superaim_text;
    public Text supermoney_text;
    public Text title_text;
    public Text shop_text;
    public Button video_button;
}
