/// <summary>
/// Audio sheet keys of the UI sounds.
/// </summary>
public enum EAudioKey
{
    UI_BtnClick = 10003,
}
