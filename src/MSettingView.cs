/*
 * References the settings view's buttons and labels for a VUIView. The music and sound controls
 * each have a button plus separate on and off texts, with audio_on_text and audio_off_text serving
 * sound_button. Aboutus and redemption each pair a button with one text.
 */
using Dalmevia;
using Core;
using UnityEngine.UI;
using UnityEngine;

public class MSettingView : VUIView
{
    public Button close_button;
    public Text title_text;
    public Text music_text;
    public Button music_button;
    public Text music_on_text;
    public Text music_off_text;
    public Button aboutus_button;
    public Text aboutus_text;
    public Button redemption_button;
    public Text redemption_text;
    public Text audio_text;
    public Button sound_button;
    public Text audio_on_text;
    public Text audio_off_text;
}
