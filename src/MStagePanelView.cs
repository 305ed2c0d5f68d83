/*
 * References the stage panel's RectTransforms, buttons and texts for a VUIView, with no behavior.
 * Three rect fields are numbered 1 to 3, and the left and right buttons sit alongside
 * RectTransforms for point, player and coming, the last with its own text.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MStagePanelView : VUIView
{
    public RectTransform slider_recttransform;
    public RectTransform rect1_recttransform;
    public RectTransform rect2_recttransform;
    public RectTransform rect3_recttransform;
    public Text shop_text;
    public Button shop_button;
    public Button back_button;
    public Text title_text;
    public Text totals_text;
    public Button right_button;
    public Button left_button;
    public RectTransform point_recttransform;
    public RectTransform player_recttransform;
    public RectTransform coming_recttransform;
    public Text coming_text;
}
