/*
 * Holds references for a title, a tap row container with five Image/Text slot pairs, a prop Image,
 * a reward tip label, close and watch buttons, and the watch caption.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MFreegemPanelView : VUIView
{
	public Text title_text;
	public RectTransform tapobj_recttransform;
	public Image tap1_image;
	public Text tap1_text;
	public Image tap2_image;
	public Text tap2_text;
	public Image tap3_image;
	public Text tap3_text;
	public Image tap4_image;
	public Text tap4_text;
	public Image tap5_image;
	public Text tap5_text;
	public Image prop_image;
	public Text rewardtip_text;
	public Button close_button;
	public Button watch_button;
	public Text watch_text;
}
