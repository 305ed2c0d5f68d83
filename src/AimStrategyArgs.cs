/*
 * Holds the vertical screen band that accepts aiming touches and the view height passed to the
 * arrow line.
 */
using UnityEngine;

public class AimStrategyArgs
{
    public float TopRateLimit;
    public float DownRateLimit;
    public float ViewHeight;

    public AimStrategyArgs(float topRateLimit, float downRateLimit, float viewHeight)
    {
        TopRateLimit = topRateLimit;
        DownRateLimit = downRateLimit;
        ViewHeight = viewHeight;
    }
}
