/*
 * Shows a waiting panel that closes itself once it has been open for more than 30 seconds of
 * counted time.
 */
using Dalmevia;
using UnityEngine;
/// <summary>
/// 等待界面
/// 等待时间过长后，自动隐藏
/// </summary>
public class MWaitingPanel : MPanel
{
    const float LimitTime = 30.0f;
    /// <summary>
    /// A value of -1 means the panel is not timing; Open starts the count at 0.
    /// </summary>
    float _openedTime = -1.0f;
    public MWaitingPanel() : base("waiting_panel")
    {
    }

    public override void Open(bool direct=false, params object[] args)
    {
        base.Open(direct, args);

        _openedTime = 0.0f;

    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (_openedTime >= 0.0f)
        {
            float elapsed = Time.unscaledDeltaTime;
            // Frame gaps of one second or more are not counted, so a 5-second stall adds nothing
            // toward the 30-second limit.
            if (elapsed < 1.0f)
            {
                _openedTime += elapsed;
            }

            if (_openedTime > LimitTime)
            {
                _openedTime = -1.0f;
                V.UIModule().ClosePanel<MWaitingPanel>();
            }           
        }
    }

    
}
