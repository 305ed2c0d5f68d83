/// <summary>
/// Audio sheet keys of the panel sounds.
/// </summary>
public enum EAudioID
{
    ClickConfirm = 10003,
}
