/// <summary>
/// none is 0, the default of any unassigned MIconType.
/// </summary>
public enum MIconType
{
    none,
    homeIcon,
    overIcon,
}
