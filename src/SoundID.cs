/// <summary>
/// Audio sheet keys of the game sounds.
/// </summary>
public enum SoundID
{
    BOMB = 10011,
}
