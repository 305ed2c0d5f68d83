/*
 * Holds ok and close buttons, two texts and a content image for a VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MVersonTipPanelView : VUIView
{
    public Text content_text;
    public Button ok_button;
    public Text nopic_text;
    public Image content_image;
    public Button close_button;
}
