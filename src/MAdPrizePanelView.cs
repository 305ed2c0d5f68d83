/*
 * Holds references for a view with title and content labels, close and watch buttons, three
 * left/middle/right buttons, a goteffect button, an effect RectTransform and one Image.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MAdPrizePanelView : VUIView
{
    public Text title_text;
    public Text content_text;
    public Button close_button;
    public Button watch_button;
    public Text watch_text;
    public Button left_button;
    public Button middle_button;
    public Button right_button;
    public Button goteffect_button;
    public RectTransform effct_recttransform;
    public Image gemeffect_image;
}
