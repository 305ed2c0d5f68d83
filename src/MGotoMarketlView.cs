using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View with rate and decline buttons.
/// </summary>
public class MGotoMarketlView : VUIView
{
	public Button close_button;
	public Text title_text;
	public Button rate_button;
	public Text rate_text;
	public Button no_button;
	public Text no_text;
}
