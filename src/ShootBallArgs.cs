/*
 * Holds the timing and progress of one shot for BallMgr: the angle, whether balls are still being
 * emitted, how many remain, and a clock with the next launch time. Each frame BallMgr adds the
 * frame time and launches when the clock reaches nextShootTime, then moves that threshold on by
 * one interval.
 */
using UnityEngine;

public class ShootBallArgs
{
    /// <summary>
    /// Seconds between launches, so balls leave at 0.05, 0.10, 0.15 seconds and so on.
    /// </summary>
    private const float ShootInterval = 0.05f;
    public float shootAngle = 0;
    public bool isShooting = false;
    public int shootedBallCount = 0;
    public float shootTimeClock = 0f;
    public float nextShootTime = ShootInterval;

    public ShootBallArgs()
    {
    }

    public void ResetAllParams()
    {
        shootAngle = 0;
        isShooting = false;
        shootedBallCount = 0;
        shootTimeClock = 0f;
        nextShootTime = ShootInterval;
    }

    public void SetBeginShoot(float angle, int shootcount)
    {
        shootAngle = angle;
        shootTimeClock = 0f;
        nextShootTime = ShootInterval;
        shootedBallCount = shootcount;
        isShooting = true;
    }

    public void SetStopShoot()
    {
        shootTimeClock = 0f;
        nextShootTime = ShootInterval;
        isShooting = false;
        shootAngle = 0f;
    }

    public void SetNextShootTime()
    {
        nextShootTime += ShootInterval;
    }

    public void AddShootTimeClock(float time)
    {
        shootTimeClock += time;
    }

    public void ReduceShootedBallCount()
    {
        shootedBallCount--;
    }
}
