/*
 * Holds references for a coin amount label and an icon Image.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MCostCoinCompView : VUIView
{
    public Text coin_text;
    public Image icon_image;
}
