/*
 * Lists the pause panel's buttons and texts for a VUIView without adding behavior. Its removead
 * and superaim groups reuse the field names found in MOverPanelView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MPausePanelView : VUIView
{
    public Button sound_button;
    public Button back_button;
    public Button left_button;
    public Button right_button;
    public Button removead_button;
    public Text removead_text;
    public Text removeadmoney_text;
    public Button superaim_button;
    public Text superaim_text;
    public Text supermoney_text;
    public Text title_text;
}
