/// <summary>
/// Full through down take values 0 to 3 by position.
/// </summary>
public enum MPanelType
{
    Full,
    Middle,
    Top,
    down,
}
