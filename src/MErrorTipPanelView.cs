/*
 * Holds references for a close button, an icon Image and a content label.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MErrorTipPanelView : VUIView
{
	public Button close_button;
	public Image icon_image;
	public Text content_text;
}
