/*
 * Declares images, a RectTransform and a gem text for a prize box VUIView; gemray has both a
 * RectTransform field and an Image field.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MPrizeBoxCompView : VUIView
{
    public Image closebox_image;
    public Image openbox_image;
    public RectTransform gemray_recttransform;
    public Image gemray_image;
    public Image gem_image;
    public Image gemframe_image;
    public Text gem_text;
}
