/*
 * Base for time-scale strategies. The clock stays at -1, which DoUpdate treats as idle, until
 * BeginTiming sets it to 0. ChangeTimeScale writes Time.timeScale and notifies listeners only when
 * the level actually changes.
 */
using UnityEngine;

public abstract class AddSpeedStrategy
{
    public System.Action<int> onChangeTimeScale;

    public abstract void DoUpdate();

    protected float _addSpeedTimeClock = -1.0f;
    protected int _addSpeedLevel = 1;

    protected AddSpeedStrategy()
    {

    }

    /// <summary>
    /// Stops the clock and returns to 1x. No event fires if the level is already 1.
    /// </summary>
    public void ResetState()
    {
        _addSpeedTimeClock = -1.0f;
        ChangeTimeScale(1);
    }

    public void BeginTiming()
    {
        _addSpeedTimeClock = 0;
    }

    protected void ChangeTimeScale(int speed)
    {
        if (_addSpeedLevel != speed)
        {
            _addSpeedLevel = speed;
            Time.timeScale = _addSpeedLevel;
            if(onChangeTimeScale != null)
            {
                onChangeTimeScale(_addSpeedLevel);
            }
        }
    }
}
