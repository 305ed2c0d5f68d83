/*
 * Holds a single Text reference, num_text, for this component view.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MBlockInfoCompView : VUIView
{
	public Text num_text;
}
