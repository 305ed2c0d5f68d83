/*
 * Countdown measured in scaled game time (Time.time). SetTimer starts it, AddTimer extends it, and
 * IsExpired checks it and can restart it for another interval.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VTimer
    {
        float _intervalTime;
        bool _isStart;
        float _expireTime;

        public float intervalTime
        {
            get { return _intervalTime; }
        }

        public float remaindTime
        {
            get
            {
                if (_isStart)
                    return System.Math.Max(_expireTime - Time.time, 0);

                return 0;
            }
        }

        public float lastTime
        {
            // Elapsed time. Example: SetTimer(5) at time 10, then AddTimer(2), gives remaindTime 5
            // and lastTime 0 at time 12.
            get { return _intervalTime - remaindTime; }
        }

        public VTimer(float time = -1)
        {
            _intervalTime = 0;
            _isStart = false;
            _expireTime = 0;

            // -1 means not started, so remaindTime reads 0 until SetTimer is called.
            if (time != -1)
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

        public bool IsExpired(bool reStart = false)
        {
            if (_isStart && Time.time >= _expireTime)
            {
                if (reStart)
                {
                    // Restarts from now, not from the old expiry, so lateness isn't carried over:
                    // with a 5-second interval, expiring at 15 but checked at 15.2 sets the next
                    // expiry to 20.2.
                    _expireTime = Time.time + _intervalTime;
                }

                return true;
            }

            return false;
        }
    }
}
