/*
 * Declares a time RectTransform, close and buy buttons, and buy and time texts for a VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MSpecialFestivalPanelView : VUIView
{
    public RectTransform time_recttransform;
    public Button close_button;
    public Button buy_button;
    public Text buy_text;
    public Text time_text;
}
