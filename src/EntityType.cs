/// <summary>
/// The grid cell codes of the level data, as BounceFactory reads them.
/// </summary>
public enum EntityType
{
    Square = 1,
    TriangleBL = 3,
    TriangleBR = 4,
    TriangleTR = 5,
    TriangleTL = 6,
    ColumnBoomBlock = 7,
    DoubleBoomBlock = 8,
    RoundBoomBlock = 9,
    RowBoomBlock = 10,
    RaycastPropR = 18,
    RaycastPropC = 19,
    RaycastPropCR = 20,
    AddBallProp = 21,
    ScatterProp = 24,
}
