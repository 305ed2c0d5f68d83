/*
 * Declares a vip popup's widgets for a VUIView, repeating the week, term and t1 to t3 fields of
 * MVipfullPanelView without the month and year ones. It adds a close button and a Toggle with its
 * own label text.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MVippopPanelView : VUIView
{
    public Button week_button;
    public Text week1_text;
    public Text week2_text;
    public Button close_button;
    public Text content_text;
    public Button term1_button;
    public Button term2_button;
    public Button term3_button;
    public Text term1_text;
    public Text term2_text;
    public Text term3_text;
    public Text title_text;
    public Text t1_text;
    public Text t2_text;
    public Text t3_text;
    public Toggle disable_toggle;
    public Text toggle_text;
}
