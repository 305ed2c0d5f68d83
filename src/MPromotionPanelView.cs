/*
 * Holds two buttons and four texts for a promotion panel VUIView, with no logic.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MPromotionPanelView : VUIView
{
    public Button close_button;
    public Button buy_button;
    public Text old_text;
    public Text new_text;
    public Text title_text;
    public Text time_text;
}
