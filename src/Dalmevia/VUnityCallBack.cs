/*
 * One delayed call: Update waits until the given seconds of Time.time have passed, then queues the
 * call and its own removal instead of invoking the call.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VUnityCallBack
    {
        uint _callbackID;
        float _startTime;
        float _lastTime;
        RegisterEvent _event;
        object[] _args;
        bool _isComplete;

        public VUnityCallBack(uint id, float time, RegisterEvent callback, params object[] args)
        {
            _callbackID = id;
            _lastTime = time;
            _startTime = Time.time;
            _event = callback;
            _args = args;
            _isComplete = false;
        }

        public void Update()
        {
            // Keeps the updates between queueing and removal of this id from queueing the call
            // again.
            if (_isComplete)
                return;

            if (Time.time - _startTime >= _lastTime)
            {
                _isComplete = true;

                var eve = new VCallBackEvent();
                eve.eventFunc = _event;
                eve.eventArgs = _args;
                V.CallBackModule().AddEventList(eve);
                V.CallBackModule().AddDestroyList(_callbackID);
            }
        }
    }
}
