/*
 * Holds references for title and content labels plus left and right buttons, each with its
 * caption.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MConfirmPanelView : VUIView
{
	public Text title_text;
	public Text content_text;
	public Button left_button;
	public Text left_text;
	public Button right_button;
	public Text right_text;
}
