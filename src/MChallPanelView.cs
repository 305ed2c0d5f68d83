/*
 * Holds references for a stars label, a back button, title and level labels and a ScrollRect.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MChallPanelView : VUIView
{
	public Text stars_text;
	public Button back_button;
	public Text title_text;
	public Text level_text;
	public ScrollRect scroll_scrollrect;
}
