/*
 * Holds title, content and close texts plus a close button for a VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MSuperAimTipPanelView : VUIView
{
    public Text title_text;
    public Text content_text;
    public Button close_button;
    public Text close_text;
}
