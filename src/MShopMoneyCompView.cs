/*
 * Holds an icon, a content text, a buy button with its text, and a sale image with its text for a
 * VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MShopMoneyCompView : VUIView
{
    public Image icon_image;
    public Text content_text;
    public Button buy_button;
    public Text buy_text;
    public Image sale_image;
    public Text sale_text;
}
