/*
 * Holds references for the game screen: several RectTransform containers (gameworld, left, right,
 * toparea, downarea, idel, shooting, two guidehelp areas) and the Texts, Images, Buttons and one
 * checkpoint Animation placed among them.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MGamePanelView : VUIView
{
    public RectTransform gameworld_recttransform;

    public RectTransform left_recttransform;
    public RectTransform right_recttransform;
    public Image addSpeed_image;


	/// <summary>
	/// The fields from here to timeprop_text are grouped after toparea_recttransform, and the
	/// fields after downarea_recttransform are grouped after it.
	/// </summary>
	public RectTransform toparea_recttransform;
	public Text rows_text;
	public Text goldaimtyr_text;
	public Text diamond_text;
 	public Button shop_button;
	public Button pause_button;
	public Text sortindex_text;
	public Image progress_image;
	public Image star1_image;
	public Image star2_image;
	public Image star3_image;
	public Text score_text;
	public Button help_button;
	public Text timeprop_text;

    public RectTransform downarea_recttransform;

	public RectTransform idel_recttransform;
	public Image ballctrl_image;

	public RectTransform shooting_recttransform;
	
	public Button downBall_button;
	public Text ballcount_text;

	public Animation checkpoint_animation;
    public RectTransform guidehelp_recttransform;
	public Image guideball_image;
	public RectTransform guidehelp2_recttransform;
	public Image guideball2_image;
}
