/*
 * Holds reward panel widgets for a VUIView: texts, two buttons, and matching RectTransform and
 * Image fields for ball and for pic.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MRewardPanelView : VUIView
{
    public Text title_text;
    public Text content_text;
    public RectTransform gift_recttransform;
    public Text num_text;
    public RectTransform ball_recttransform;
    public Image ball_image;
    public Button share_button;
    public RectTransform pic_recttransform;
    public Image pic_image;
    public Text pic_text;
    public Text nopic_text;
    public Button close_button;
}
