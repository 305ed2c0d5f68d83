/*
 * Exposes a click button and two texts for a VUIView component, with no logic.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MLimitSaleCompView : VUIView
{
    public Button click_button;
    public Text title_text;
    public Text time_text;
}
