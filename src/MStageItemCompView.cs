/*
 * Holds an enter button and five texts for a VUIView stage item, declaring fields only.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MStageItemCompView : VUIView
{
    public Button enter_button;
    public Text level_text;
    public Text begin_text;
    public Text end_text;
    public Text bar_text;
    public Text stars_text;
}
