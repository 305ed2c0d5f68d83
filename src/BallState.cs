/// <summary>
/// Enumeration with implicit values: normal is 0, copyball is 1.
/// </summary>
public enum BallState 
{
    normal,
    copyball,
}
