/// <summary>
/// None, value 0, is also the default of an unassigned ELanguage.
/// </summary>
public enum ELanguage
{
    None,
    SimpleChinese
}
