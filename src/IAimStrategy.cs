/*
 * Shared state and helpers for aim strategies. It holds the ball manager, the arrow line, the
 * current aim angle and strength rate, the drag base point and the guide timer. It also provides
 * reset methods and a conversion from drag vector to angle. Subclasses implement Touch2Shoot.
 */
using System.Collections.Generic;
using Dalmevia;
using UnityEngine;

public abstract class IAimStrategy  
{
    protected BallMgr _ballMgr;
    protected ArrowLine _arrowLine;
    protected float _aimZ;
    protected bool _isReadyAngle;
    protected float _tempRate;
    protected VTimer _guideTimeCounter;
    protected bool isMoved;
    protected int _playCount;
    protected AimStrategyArgs _AimArgs;

    protected Vector3 _basePostion = Vector3.zero;
    /// <summary>
    /// Seconds given to each new guide VTimer.
    /// </summary>
    protected float _guideTimeRate = 10.0f;
    
    protected List<float> _aimZList = new List<float>();

    public IAimStrategy(BallMgr ballMgr, ArrowLine arrowLine, AimStrategyArgs args)
    {
        _ballMgr = ballMgr;
        _arrowLine = arrowLine;
        _AimArgs = args;
    }

    public void ResetState()
    {
        if(_arrowLine != null && !_arrowLine.isDestroyed)
        {
            _arrowLine.transform.gameObject.SetActive(false);
        }
    }


    public void ResetShootArgs()
    {
        _basePostion = Vector3.zero;
        _isReadyAngle = false;
    }

    public void ResetTimeCounter()
    {
        _guideTimeCounter = new VTimer(_guideTimeRate);
    }

    public void UpdatePlayCount(int num)
    {
        _playCount = num;
    }

    public void ChangeStragegyArgs(AimStrategyArgs args)
    {
        _AimArgs = args;
    }

    /// <summary>
    /// Returns the drag direction in degrees clamped to 10..170, or 0 for a zero vector. For
    /// (-1,1), atan(-1) is -45, and adding 180 for negative x gives 135. For (0,1) the division
    /// gives +infinity, so the angle is 90. For a downward drag such as (1,-1) the angle is -45,
    /// which clamps to 10.
    /// </summary>
    protected float Deal2CheckAngle(Vector2 sub)
    {
        if (sub.x != 0 || sub.y != 0)
        {
            float shootAngle = 0;

            shootAngle = Mathf.Atan(sub.y/sub.x)*Mathf.Rad2Deg;
            if (sub.x < 0)
            {
                shootAngle = shootAngle + 180;
            }

            if (shootAngle >= 170.0f)
            {
                shootAngle = 170.0f;
            }
            if (shootAngle <= 10.0f)
            {
                shootAngle = 10.0f;
            }
            return shootAngle;
        }
        else
        {
            return 0;
        }
    }

    public abstract void Touch2Shoot(bool isTouching);
}
