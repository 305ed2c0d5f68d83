/*
 * Holds references for a close button, a prop Image, a captioned watch button and a title.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MAdPropPrizePanelView : VUIView
{
    public Button close_button;
    public Image prop_image;
    public Button watch_button;
    public Text watch_text;
    public Text title_text;
}
