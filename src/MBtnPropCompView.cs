/*
 * Holds references for a price label, a count label and a use button.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MBtnPropCompView : VUIView
{
    public Text price_text;
    public Text count_text;
    public Button use_button;

}
