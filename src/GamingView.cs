/*
 * Holds references to two Text labels and one Button used by this view.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class GamingView : VUIView
{
    public Text fps_text;
    public Button change_button;
    public Text change_btn_text;
}
