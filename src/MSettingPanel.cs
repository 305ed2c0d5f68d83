/*
 * Lets the player turn sound effects and music on or off and move to the redemption or about-us
 * panels. Open reads the current volumes from the audio module to pick the on or off label and
 * button sprite for each. It also hides the about-us button unless SDKManager reports the "kefu"
 * switch as on. The two toggle handlers flip a volume between 0 and 1 and update the same label
 * and sprite. The two navigation handlers close this panel before opening the next one.
 */
using Dalmevia;

/// <summary>
/// SettingPanel
/// </summary>
public class MSettingPanel : MPanel
{
    private MSettingView MV;

    /// <summary>
    /// The sound and music buttons share these two sprites.
    /// </summary>
    private UnityEngine.Sprite _sound_on;
    private UnityEngine.Sprite _sound_off; 

    public MSettingPanel() : base("setting_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MSettingView>();
        MV.redemption_button.onClick.AddListener(OnRedemptionCode);
        MV.aboutus_button.onClick.AddListener(OnAboutUs);
        MV.close_button.onClick.AddListener(OnClose);
        var pool = V.Pool<VAtlasPool>();
        _sound_on = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "img_on");
        _sound_off = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "img_off");
        MV.music_button.onClick.AddListener(OnMusic);
        MV.sound_button.onClick.AddListener(OnSound);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.close_button.onClick.RemoveListener(OnClose);
        }
        base.DoDestroy();
    }

    public override void Open(bool direct =false, params object[] args)
    {
        base.Open(direct,args);

        // Any volume above zero counts as on, so a partial volume such as 0.4 shows the on label
        // and sprite.
        var enableSound = V.AudioModule().effect_volume > 0.0f;
        MV.audio_off_text.gameObject.SetActive(!enableSound);
        MV.audio_on_text.gameObject.SetActive(enableSound);
        MV.sound_button.image.sprite = enableSound ? _sound_on : _sound_off;

        var enableMusic = V.AudioModule().music_volume > 0.0f;
        MV.music_off_text.gameObject.SetActive(!enableMusic);
        MV.music_on_text.gameObject.SetActive(enableMusic);
        MV.music_button.image.sprite = enableMusic ? _sound_on : _sound_off;
        var state = MagicSingleton<SDKManager>.Instance.SwitchState("kefu");
        MV.aboutus_button.gameObject.SetActive(state);
    }

    public override void UpdateLanguage()
    {
        MV.music_text.text = Dalmevia.VTools.GetLanguageText(420002);
        MV.audio_text.text = Dalmevia.VTools.GetLanguageText(420003);
        MV.redemption_text.text = Dalmevia.VTools.GetLanguageText(420004);
        MV.audio_on_text.text = Dalmevia.VTools. GetLanguageText(420006);
        MV.audio_off_text.text = Dalmevia.VTools.GetLanguageText(420007);
        MV.music_on_text.text = Dalmevia.VTools.GetLanguageText(420006);
        MV.music_off_text.text = Dalmevia.VTools.GetLanguageText(420007);
        MV.title_text.text = Dalmevia.VTools.GetLanguageText(420005);
        MV.redemption_text.text = Dalmevia.VTools.GetLanguageText(420011);
        MV.aboutus_text.text = Dalmevia.VTools.GetLanguageText(420012);
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
    }

    private void OnSound()
    {
        V.AudioModule().Play(10003);
        // The state is read before the change, so the labels are set to the opposite of isOn. With
        // effect volume 1, isOn is true, so the off label shows and the volume drops to 0.
        var isOn = V.AudioModule().effect_volume > 0.0f;
        MV.audio_off_text.gameObject.SetActive(isOn);
        MV.audio_on_text.gameObject.SetActive(!isOn);
        if (isOn)
        {
            MV.sound_button.image.sprite = _sound_off;
            V.AudioModule().effect_volume = 0;
            
        }
        else
        {
            MV.sound_button.image.sprite = _sound_on;
            V.AudioModule().effect_volume = 1;
        }
    }
    private void OnMusic()
    {
        // Same flip as OnSound but for music_volume. Turning music back on sets it to 1, not to
        // any earlier partial level.
        var isOn = V.AudioModule().music_volume > 0.0f;
        MV.music_off_text.gameObject.SetActive(isOn);
        MV.music_on_text.gameObject.SetActive(!isOn);
        V.AudioModule().Play(10003);
        if (isOn)
        {
            MV.music_button.image.sprite =_sound_off;
            V.AudioModule().music_volume = 0;

        }
        else
        {
            MV.music_button.image.sprite = _sound_on;
            V.AudioModule().music_volume = 1;
        }
    }

    private void OnAboutUs()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel<MSettingPanel>();
        V.UIModule().OpenPanel<MAboutUsPanel>();
    }
    private void OnRedemptionCode()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel<MSettingPanel>();
        V.UIModule().OpenPanel<MRedemptionPanel>();
    }

    private void OnClose()
    {
        V.UIModule().ClosePanel<MSettingPanel>();
    }
}
