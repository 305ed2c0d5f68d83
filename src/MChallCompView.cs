/*
 * Holds references for a play button, a number label, three star Images and unlock and lock
 * Images.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MChallCompView : VUIView
{
    public Button play_button;
	public Image unlock_image;
	public Text num_text;
	public Image star1_image;
	public Image star2_image;
	public Image star3_image;
	public Image lock_image;
}
