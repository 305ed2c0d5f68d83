/*
 * Holds the single score text for a VUIView component, with no logic.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MScoreCompView : VUIView
{
    public Text score_text;
}
