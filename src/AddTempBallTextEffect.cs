/*
 * Counts from a start value up to start plus an added amount and reports each frame's value
 * through onUpdateTextEffect until the target is reached. BeginShowEffect starts it.
 */
using UnityEngine;
using Dalmevia;

public class AddTempBallTextEffect : VLogic
{
    public System.Action<int> onUpdateTextEffect;

    private int _preBallCount = 0;
    private int _addBallCount = 0;
    private int _maxBallCount = 0;
    private bool _textEffectShowing = false;

    public AddTempBallTextEffect() : base()
    {

    }

    public override void DoUpdate()
    {
        if (_textEffectShowing)
        {
            // The counter grows by about addcount per real second, and by at least 1 per frame
            // when addcount is positive. With addcount 30 and a 0.02 s frame, ceil(0.6) adds 1.
            _preBallCount += Mathf.CeilToInt(Time.unscaledDeltaTime * _addBallCount);
            if(_preBallCount >= _maxBallCount)
            {
                _preBallCount = _maxBallCount;
                _textEffectShowing = false;
            }
            if (onUpdateTextEffect != null)
            {
                onUpdateTextEffect(_preBallCount);
            }
        }
    }

    public void BeginShowEffect(int begincount, int addcount)
    {
        _textEffectShowing = true;
        _preBallCount = begincount;
        _addBallCount = addcount;
        _maxBallCount = begincount + addcount;
    }
}
