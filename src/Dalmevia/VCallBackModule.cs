/*
 * Runs delayed callbacks. AddCallBack wraps each one in a VUnityCallBack keyed by an increasing
 * id. Each DoUpdate first removes the ids queued for removal, then updates each stored callback,
 * then fires the events that became due. Due callbacks put their event and id on the two wait
 * lists rather than acting directly, so the dictionary is never changed while it is being
 * enumerated.
 */
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VCallBackModule : VModule
    {
        bool _isClear;
        uint _currentIndex = 0;
        Dictionary<uint, VUnityCallBack> _callbackDict = new Dictionary<uint, VUnityCallBack>();
        List<uint> _waitDestroyIDList = new List<uint>();
        List<VCallBackEvent> _waitCompleteEventList = new List<VCallBackEvent>();

        /// <summary>
        /// time is in seconds of Time.time; 0 means the callback is due on the first update after
        /// it is added.
        /// </summary>
        public uint AddCallBack(float time, RegisterEvent callback, params object[] args)
        {
            // Ids start at 1. If a wrapped counter reaches an id still in the dictionary, the
            // callback is not stored but the id is still returned.
            _currentIndex++;
            var cb = new VUnityCallBack(_currentIndex, time, callback, args);
            if (!_callbackDict.ContainsKey(_currentIndex))
            {
                _callbackDict.Add(_currentIndex, cb);
            }

            return _currentIndex;
        }

        public void RemoveCallBack(uint dwIndex)
        {
            if (_callbackDict.ContainsKey(dwIndex))
            {
                _callbackDict.Remove(dwIndex);
            }
        }

        public void AddDestroyList(uint id)
        {
            if (!_waitDestroyIDList.Contains(id))
                _waitDestroyIDList.Add(id);
        }

        public void AddEventList(VCallBackEvent eve)
        {
            if (!_waitCompleteEventList.Contains(eve))
                _waitCompleteEventList.Add(eve);
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
            if (_isClear)
            {
                DoDestroy();
                _isClear = false;
                return;
            }

            var count = _waitDestroyIDList.Count;
            if (count > 0)
            {
                // A callback that fired in one update has its id removed here on the next update.
                for (int i = 0; i < count; i++)
                {
                    RemoveCallBack(_waitDestroyIDList[i]);
                }

                _waitDestroyIDList.Clear();
            }

            if (_callbackDict.Count > 0)
            {
                var enumerator = _callbackDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Value.Update();
                }
            }

            count = _waitCompleteEventList.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // Events already marked complete are skipped, so adding the same instance
                    // again can't fire it twice.
                    if (_waitCompleteEventList[i].isComplete == false)
                    {
                        _waitCompleteEventList[i].isComplete = true;
                        _waitCompleteEventList[i].eventFunc(_waitCompleteEventList[i].eventArgs);
                    }
                }

                _waitCompleteEventList.Clear();
            }
        }

        public override void DoDestroy()
        {
            // Pending callbacks and unfired events are dropped.
            _callbackDict.Clear();
            _waitDestroyIDList.Clear();
            _waitCompleteEventList.Clear();
            base.DoDestroy();
        }
    }
}
