/*
 * View fields for the loading marker, percentage text and finish image.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;


public class MFirstLoadingView : VBaseLoadingPanelView {

    public RectTransform imgRect;

    public Image image;

    public Text numText;

    public RectTransform okRect;
}
