/*
 * Declares a tip image, a lock RectTransform, a num text, a ball image and a select button for a
 * VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MShopItemCompView : VUIView
{
    public Image tip_image;
    public RectTransform lock_recttransform;
    public Text num_text;
    public Image ball_image;
    public Button select_button;
}
