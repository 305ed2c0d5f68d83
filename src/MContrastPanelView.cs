/*
 * Holds references for a grid of Text labels named lineRC, five rows by three columns, plus
 * cloud_text and local_text, a content label, a close button and left and right buttons with
 * captions.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MContrastPanelView : VUIView
{
	public Button close_button;
	public Text line11_text;
	public Text line12_text;
	public Text line13_text;
	public Text line21_text;
	public Text line22_text;
	public Text line23_text;
	public Text line31_text;
	public Text line32_text;
	public Text line33_text;
	public Text line41_text;
	public Text line42_text;
	public Text line43_text;
	public Text line51_text;
	public Text line52_text;
	public Text line53_text;
	public Text cloud_text;
	public Text local_text;
	public Text content_text;
	public Button left_button;
	public Text left_text;
	public Button right_button;
	public Text right_text;
}
