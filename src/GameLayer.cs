/// <summary>
/// Physics layers of the board: the side and top walls, blocks, flying balls and balls not in
/// flight.
/// </summary>
public enum GameLayer
{
    lineup = 8,
    block = 11,
    ball = 12,
    losingarea = 13,
}
