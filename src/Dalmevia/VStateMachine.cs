/*
 * Manages one exclusive trunk state plus any number of concurrent branch states, chosen by each
 * registered state's level. Enter and Leave switch states immediately and record each change in
 * two parallel lists. DoUpdate drains those lists in order into onEnterState and onLeaveState. It
 * then removes states whose phase has ended and calls WhileThunkStateIsNull when no trunk state
 * remains. Failures to enter are reported to the entering args' onComplete as false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public abstract class VStateMachine : VModule
    {
        private VState _trunkState;

        /// <summary>
        /// Each change appends a type here and, at the same index in _stateMarkList, true for an
        /// enter or false for a leave; the two lists must stay the same length.
        /// </summary>
        private List<Type> _changeStateList = new List<Type>();
        private List<bool> _stateMarkList = new List<bool>();

        protected List<VState> _branchStates = new List<VState>();

        public event Action<Type> onEnterState;

        public event Action<Type> onLeaveState;

        public VState trunkState
        {
            get { return _trunkState; }
        }

        public List<VState> branchStates
        {
            get { return _branchStates; }
        }

        /// <summary>
        /// 注册一个状态
        /// </summary>
        protected bool RegistState(VState targetState)
        {
            return AddLogic(targetState, true);
        }

        /// <summary>
        /// 进入一个状态
        /// </summary>
        public virtual bool Enter(Type targetType, VStateArgs stateArgs = null)
        {
            var needCallback = false;

            var targetState = GetState(targetType);
            if (targetState != null)
            {
                if (targetState.level == EStateLevel.Trunk)
                {
                    // Entering the current trunk state first offers a merge. If the state
                    // declines, it is left and entered again, which queues a leave event and then
                    // an enter event.
                    if (_trunkState == targetState && _trunkState.DoMerge(stateArgs))
                        return true;

                    var preState = _trunkState;

                    // If the current trunk refuses to leave, it stays active and the caller's
                    // onComplete gets false.
                    if (_trunkState == null || _trunkState.DoLeave(targetState))
                    {
                        _trunkState = null;

                        if (preState != null)
                        {
                            RemoveFromDirveList(new VLogic[] { preState }, false, false);

                            _changeStateList.Add(preState.GetType());
                            _stateMarkList.Add(false);
                        }

                        // The base VState.DoEnter reports its own failure, so needCallback is not
                        // set here. With no trunk left, the hook runs on the next DoUpdate.
                        if (targetState.DoEnter(preState, stateArgs))
                        {
                            _trunkState = targetState;

                            AddToDirveList(_trunkState);

                            _changeStateList.Add(_trunkState.GetType());
                            _stateMarkList.Add(true);

                            return true;
                        }
                    }
                    else
                    {
                        needCallback = true;
                    }
                }
                else
                {
                    // A branch that is already active is merged if it accepts. Otherwise it is
                    // left, removed and re-entered at the end of the list, and only the enter is
                    // queued as an event.
                    if (_branchStates.Contains(targetState) && targetState.DoMerge(stateArgs))
                        return true;

                    var canDoDrive = true;

                    if (_branchStates.Contains(targetState))
                    {
                        if (targetState.DoLeave(null))
                        {
                            RemoveFromDirveList(new VLogic[] { targetState }, false, false);
                            _branchStates.Remove(targetState);
                        }
                        else
                            canDoDrive = false;
                    }

                    if (canDoDrive)
                    {
                        if (targetState.DoEnter(null, stateArgs))
                        {
                            _branchStates.Add(targetState);
                            AddToDirveList(targetState);

                            _changeStateList.Add(targetState.GetType());
                            _stateMarkList.Add(true);

                            return true;
                        }
                    }
                    else
                    {
                        needCallback = true;
                    }
                }
            }
            else
            {
                needCallback = true;
                Debug.LogWarning("进入一个未注册的状态!");
            }

            // Deferred through V.CallBackModule() in the same way as VState's own reports.
            if (needCallback && stateArgs != null && stateArgs.onComplete != null)
            {
                V.CallBackModule().AddCallBack(0f, (object[] args) => { stateArgs.onComplete.Invoke(false); });
            }

            return false;
        }

        public virtual bool Enter<T>(VStateArgs stateArgs = null) where T : VState
        {
            return Enter(typeof(T), stateArgs);
        }

        /// <summary>
        /// 离开一个状态
        /// </summary>
        public virtual bool Leave(Type targetType)
        {
            // The trunk is matched by exact type or subclass. If it matches but refuses to leave,
            // the branches are not searched.
            if (_trunkState != null)
            {
                if (_trunkState.GetType() == targetType || _trunkState.GetType().IsSubclassOf(targetType))
                {
                    if (_trunkState.DoLeave(null))
                    {
                        // The event records targetType, which can be a base type rather than the
                        // state's own type.
                        _changeStateList.Add(targetType);
                        _stateMarkList.Add(false);

                        RemoveFromDirveList(new VLogic[] { _trunkState }, false, false);
                        _trunkState = null;

                        return true;
                    }
                    else
                        return false;
                }
            }

            Type _leaveType = null;
            // Stops at the first matching branch that leaves, so one call removes at most one
            // state.
            for (int i = 0, max = _branchStates.Count; i < max; i++)
            {
                _leaveType = _branchStates[i].GetType();
                if (_leaveType == targetType || _leaveType.IsSubclassOf(targetType))
                {
                    if (_branchStates[i].DoLeave(null))
                    {
                        _changeStateList.Add(targetType);
                        _stateMarkList.Add(false);

                        RemoveFromDirveList(new VLogic[] { _branchStates[i] }, false, false);
                        _branchStates.RemoveAt(i);
                        return true;
                    }
                }
            }

            return false;
        }

        public virtual bool Leave<T>() where T : VState
        {
            return Leave(typeof(T));
        }

        protected virtual void WhileThunkStateIsNull()
        {
        }

        public VState GetState(Type targetType)
        {
            return GetLogic(targetType) as VState;
        }

        public T GetState<T>() where T : VState
        {
            return GetLogic<T>();
        }

        /// <summary>
        /// Resolves T to a registered type: T itself if registered, otherwise the first registered
        /// subclass in list order. Only that one type is then compared exactly against the active
        /// states. Example: with subclasses A and B of T registered in that order and B active,
        /// this returns false.
        /// </summary>
        public bool isInState<T>() where T : VState
        {
            Type stateType = null;

            Type subType = typeof(T);
            if (logicTypeList.Contains(typeof(T)))
            {
                stateType = subType;
            }
            else
            {
                for (int i = 0, max = logicTypeList.Count; i < max; i++)
                {
                    if (logicTypeList[i].IsSubclassOf(subType))
                    {
                        stateType = logicTypeList[i];
                        break;
                    }
                }
            }

            if (_trunkState != null)
            {
                if(_trunkState.GetType() == stateType)
                {
                    return true;
                }
            }

            foreach (var branchState in _branchStates)
            {
                if (branchState.GetType() == stateType)
                {
                    return true;
                }
            }

            return false;
        }

        public override void DoUpdate()
        {
            // Count is re-read on each pass, so changes queued by a handler (for example, one
            // calling Enter) are delivered in this same loop.
            while (_changeStateList.Count != 0)
            {
                if (_stateMarkList[0])
                {
                    if (onEnterState != null)
                        onEnterState(_changeStateList[0]);
                }
                else
                {
                    if (onLeaveState != null)
                        onLeaveState(_changeStateList[0]);
                }

                _changeStateList.RemoveAt(0);
                _stateMarkList.RemoveAt(0);
            }

            if (_trunkState != null)
            {
                // Break ends the trunk just as Complete does, but leaving reports false to
                // onComplete, since only Complete reports true.
                if (_trunkState.phase == EStatePhase.Complete || _trunkState.phase == EStatePhase.Break)
                {
                    Leave(_trunkState.GetType());
                }
            }

            for (int i = 0, max = _branchStates.Count; i < max; i++)
            {
                // RemoveAt shifts later branches down, so the index and bound step back to recheck
                // the same slot. A non-Doing branch whose leave fails stays in the list and is
                // checked again next update.
                if (_branchStates[i].phase != EStatePhase.Doing && Leave(_branchStates[i].GetType()))
                {
                    i -= 1;
                    max -= 1;
                }
            }

            if (_trunkState == null)
            {
                // Runs after the removals above, so a trunk that ended in this update can be
                // replaced in the same update (the panel machine enters closed here).
                WhileThunkStateIsNull();
            }

            base.DoUpdate();
        }

        public override void DoDestroy()
        {
            // Each active state is left, reporting to onComplete, before it is destroyed; event
            // subscribers are then dropped.
            if (_trunkState != null)
            {
                _trunkState.DoLeave(null);
                _trunkState.DoDestroy();
            }

            _trunkState = null;

            foreach (var branch in _branchStates)
            {
                branch.DoLeave(null);
                branch.DoDestroy();
            }

            _branchStates.Clear();

            onEnterState = null;
            onLeaveState = null;

            base.DoDestroy();
        }
    }
}
