/*
 * Holds sixteen texts and a close button for a VUIView. Twelve line texts form a grid named by row
 * (1, 2, 4 and 5) and by column (1 to 3), and the others are old, pre, content and close texts.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MoldtonewPanelView : VUIView
{
    public Text line11_text;
    public Text line12_text;
    public Text line13_text;
    public Text line21_text;
    public Text line22_text;
    public Text line23_text;
    public Text line41_text;
    public Text line42_text;
    public Text line43_text;
    public Text line51_text;
    public Text line52_text;
    public Text line53_text;
    public Text old_text;
    public Text pre_text;
    public Text content_text;
    public Button close_button;
    public Text close_text;
}
