using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gift panel view with ball, share and no-picture text.
/// </summary>
public class MGiftPanelView : VUIView
{
	public Button close_button;
	public Text title_text;
	public Text content_text;
	public RectTransform gift_recttransform;
	public Text num_text;
	public RectTransform ball_recttransform;
	public Image ball_image;
	public Button share_button;
	public Text nopic_text;

}
