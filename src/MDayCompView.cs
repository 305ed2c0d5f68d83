/*
 * Holds references for a picture, number and day labels, and a got Animation.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MDayCompView : VUIView
{
	public Image pic_image;
	public Text num_text;
	public Text day_text;
	public Animation got_animation;
}
