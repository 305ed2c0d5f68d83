/*
 * Advances a run clock each frame once timing has begun and raises the global time scale in steps
 * as the clock grows: 2x from 4 s, 4x from 8 s and 6x from 11 s.
 */
using UnityEngine;

public class APlanAddSpeedStrategy : AddSpeedStrategy
{
    
    public APlanAddSpeedStrategy() : base()
    {

    }

    public override void DoUpdate()
    {
        if (_addSpeedTimeClock >= 0)
        {
            // At normal speed the scaled delta is used, and once sped up the unscaled delta keeps
            // the thresholds in real seconds. Any frame gap over 1 s counts as only 0.05 s.
            if(Time.timeScale <= 1.0f)
            {
                if (Time.deltaTime <= 1.0f)
                {
                    _addSpeedTimeClock += Time.deltaTime;
                }
                else
                {
                    _addSpeedTimeClock += 0.05f;
                }
            }
            else
            {
                if(Time.unscaledDeltaTime <= 1.0f)
                {
                    _addSpeedTimeClock += Time.unscaledDeltaTime;
                }
                else
                {
                    _addSpeedTimeClock += 0.05f;
                }
            }
            if(_addSpeedTimeClock >= 11.0f)
            {                
                ChangeTimeScale(6);
            }
            else if(_addSpeedTimeClock >= 8.0f)
            {
                ChangeTimeScale(4);
            }
            else if(_addSpeedTimeClock >= 4.0f)
            {
                ChangeTimeScale(2);
            }
        }
    }
}
