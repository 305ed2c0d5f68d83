/*
 * Holds title, content and close texts, a close button, and ad, aim and currency texts for a
 * VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MViptipPanelView : VUIView
{
    public Text title_text;
    public Text content_text;
    public Button close_button;
    public Text close_text;
    public Text ad_text;
    public Text aim_text;
    public Text currency_text;
}
