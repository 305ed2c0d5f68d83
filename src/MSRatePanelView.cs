/*
 * Declares five star buttons and five star images as separate fields for a VUIView, plus title and
 * content texts. With no array to index, code that maps a star number to a widget has to name each
 * field.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MSRatePanelView : VUIView
{
    public Text title_text;
    public Text content_text;
    public Button gstar1_button;
    public Button gstar2_button;
    public Button gstar3_button;
    public Button gstar4_button;
    public Button gstar5_button;
    public Image star1_image;
    public Image star2_image;
    public Image star3_image;
    public Image star4_image;
    public Image star5_image;
}
