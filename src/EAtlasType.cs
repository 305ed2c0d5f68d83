/// <summary>
/// Five atlas selectors, valued 0 to 4 in declaration order.
/// </summary>
public enum EAtlasType
{
    Game_Atlas,
    Ball_Atlas,
    BgBox_Atlas,
    Blocks_Atlas,
    OhterUI_Atlas,
}
