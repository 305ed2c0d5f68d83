/*
 * Holds a title text, a scroll view and a close button for a VUIView panel.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MPropTipPanelView : VUIView
{
    public Text title_text;
    public ScrollRect scroll_scrollrect;
    public Button close_button;
}
