/*
 * Declares close and share buttons, left and right images, and three texts for an upload VUIView.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MUploadPanelView : VUIView
{
    public Button close_button;
    public Image left_image;
    public Image right_image;
    public Text title_text;
    public Text content_text;
    public Button share_button;
    public Text nopic_text;
}
