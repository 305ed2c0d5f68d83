/*
 * Holds a code InputField plus buttons and texts for a redemption VUIView, declaring fields only.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MRedemptionView : VUIView
{
    public Button close_button;
    public Text title_text;
    public Button redemption_button;
    public Text redemption_text;
    public InputField code_inputfield;
    public Text redemption_desc_text;
}
