/*
 * A countdown measured against Time.time. SetTimer starts it, remaindTime clamps at zero, lastTime
 * gives the elapsed time, and IsExpired can rearm it.
 */
using UnityEngine;

public class WTimer
{
	private float _intervalTime;

	private bool _isStart;

	private float _expireTime;

	public float intervalTime => _intervalTime;

	public float remaindTime
	{
		get
		{
			if (_isStart)
			{
				return Mathf.Max(_expireTime - Time.time, 0f);
			}
			return 0f;
		}
	}

	/// <summary>
	/// For example, SetTimer(5) at time 10 expires at 15; at time 12, remaindTime is 3 and lastTime
	/// is 2.
	/// </summary>
	public float lastTime => _intervalTime - remaindTime;

	public WTimer(float time = -1f)
	{
		_intervalTime = 0f;
		_isStart = false;
		_expireTime = 0f;
		// -1 leaves the timer stopped, so remaindTime reads 0.
		if (time != -1f)
		{
			SetTimer(time);
		}
	}

	public void SetTimer(float second)
	{
		_intervalTime = second;
		_isStart = true;
		_expireTime = Time.time + _intervalTime;
	}

	public void AddTimer(float time)
	{
		_expireTime += time;
	}

	public bool IsExpired(bool reStart)
	{
		if (_isStart && Time.time >= _expireTime)
		{
			if (reStart)
			{
				// Rearming counts from the current time, not from the old expiry.
				_expireTime = Time.time + _intervalTime;
			}
			return true;
		}
		return false;
	}
}
