using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pre-game view with a scroll area, ray and scatter images, and play and add-ball buttons.
/// </summary>
public class MGameStartPanelView : VUIView
{
	public ScrollRect sv_scrollrect;
	public Image blocks_image;
	public Image rayc_image;
	public Image rayr_image;
	public Image raycr_image;
	public Image scatter_image;
	public Button play_button;
	public Text play_text;
	public Button play2_button;
	public Button addball_button;
	public Text addball_text;
}
