/// <summary>
/// Integer ids in two bands, 1100x and 1200x; in each band the first three are PACK entries and the
/// last two FB entries, numbered consecutively.
/// </summary>
public static class MSpBall
{
    public const int HALLOWEEN2018PACK1 = 11001;
    public const int HALLOWEEN2018PACK2 = 11002;
    public const int HALLOWEEN2018PACK3 = 11003;

    public const int HALLOWEEN2018FB1 = 11004;
    public const int HALLOWEEN2018FB2 = 11005;

    public const int Christmas2018PACK1 = 12001;
    public const int Christmas2018PACK2 = 12002;
    public const int Christmas2018PACK3 = 12003;

    public const int Christmas2018FB1 = 12004;
    public const int Christmas2018FB2 = 12005;
}
