/*
 * Declares a store purchase item's widgets for a VUIView. Besides the icon, the price button and
 * its text, it pairs an Image with a Text for free and for sale, and a RectTransform with a Text
 * for BPrice.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MStorePurchaseCompView : VUIView
{
    public Image icon_image;
    public Button price_button;
    public Image select_image;
    public Text itemprice_text;
    public RectTransform BPrice_recttransform;
    public Text BPrice_text;
    public Image free_image;
    public Text free_text;
    public Image sale_image;
    public Text sale_text;
}
