/*
 * Groups one button, two images and three RectTransforms for a VUIView icon component; it declares
 * fields only and assigns none of them.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MIconCompView : VUIView
{
    public Button icon_button;
    public RectTransform quan_recttransform;
    public Image icon_image;
    public RectTransform video_recttransform;
    public RectTransform guang_recttransform;
    public Image reward_image;
}
