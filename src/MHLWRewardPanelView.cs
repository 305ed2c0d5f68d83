using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward view bindings with an image or no-picture text.
/// </summary>
public class MHLWRewardPanelView : VUIView
{
	public Text title_text;
	public Text content_text;
	public Button ok_button;
	public Text nopic_text;
	public Image content_image;
}
