/*
 * Declares a task row's texts, a Slider, an act button with its text and a finished image for a
 * VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MTaskCompView : VUIView
{
    public Text num_text;
    public Text content_text;
    public Slider bar_slider;
    public Text pro_text;
    public Button act_button;
    public Text act_text;
    public Image finished_image;
}
