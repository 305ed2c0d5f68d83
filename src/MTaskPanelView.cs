/*
 * Holds a back button, a title text and a scroll view for a VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MTaskPanelView : VUIView
{
    public Button back_button;
    public Text title_text;
    public ScrollRect scroll_scrollrect;
}
