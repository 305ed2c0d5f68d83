/*
 * Holds references for title and content labels and two buttons, left and right, each with a
 * caption.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MDataErrorPanelView : VUIView
{
	public Text title_text;
	public Text content_text;
	public Button left_button;
	public Text left_text;
	public Button right_button;
	public Text right_text;
}
