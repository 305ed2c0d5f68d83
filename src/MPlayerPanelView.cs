/*
 * Holds widget references for a player panel VUIView: a back button, a scroll view, an image,
 * restore controls and ten message texts. The message texts come in pairs ending in 0 and 1 for
 * prefixes 1 to 5, declared out of numeric order.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MPlayerPanelView : VUIView
{
    public Button back_button;
    public Text title_text;
    public Image player_image;
    public Text player_text;
    public ScrollRect scroll_scrollrect;
    public Text msg50_text;
    public Text msg51_text;
    public Text msg10_text;
    public Text msg11_text;
    public Text msg20_text;
    public Text msg21_text;
    public Text msg40_text;
    public Text msg41_text;
    public Text msg30_text;
    public Text msg31_text;
    public Button restore_button;
    public Text restore_text;
}
