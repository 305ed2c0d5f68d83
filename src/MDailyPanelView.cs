/*
 * Holds references for close, collect, video and qxtask buttons with their labels, an adreward
 * container with its text, and an items container.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MDailyPanelView : VUIView
{
	public Button close_button;
	public Text title_text;
	public Button collect_button;
	public Text collect_text;

	public Button video_button;
	public RectTransform adreward_recttransform;
	public Text adreward_text;

	public Button qxtask_button;
	public Text qxtask_text;

	public RectTransform items_recttransform;

}
