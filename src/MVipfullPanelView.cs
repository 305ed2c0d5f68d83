/*
 * Holds the vip panel's buttons and texts for a VUIView, with no methods. The month, year and week
 * buttons each have two texts numbered 1 and 2, and three term buttons have their own term1 to
 * term3 texts. The t1 to t3 texts are separate fields from the term texts.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MVipfullPanelView : VUIView
{
    public Button back_button;
    public Button month_button;
    public Text month1_text;
    public Text month2_text;
    public Button year_button;
    public Text year1_text;
    public Text year2_text;
    public Button week_button;
    public Text week1_text;
    public Text week2_text;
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
}
