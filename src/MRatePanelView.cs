/*
 * Declares the rate panel's texts and three buttons for a VUIView, each button paired with its own
 * text field; it has no methods.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MRatePanelView : VUIView
{
    public Text title_text;
    public Text content_text;
    public Button close_button;
    public Text close_text;
    public Button email_button;
    public Text emial_text;
    public Button rate_button;
    public Text rate_text;
}
