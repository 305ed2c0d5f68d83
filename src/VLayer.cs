/// <summary>
/// Physics layers props test against: the walls and the props themselves.
/// </summary>
public enum VLayer
{
    Edge = 8,
    Prop = 14,
}
