/*
 * Exposes one icon image and one decr_text for a VUIView component.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MPropTipCompView : VUIView
{
    public Image icon_image;
    public Text decr_text;
}
