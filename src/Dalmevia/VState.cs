/*
 * Defines the base state type used by VStateMachine and the arguments passed when entering one. A
 * state goes from Empty to Doing on DoEnter and back to Empty on DoLeave. The onComplete callback
 * from the entering args is reported through V.CallBackModule().AddCallBack with zero delay,
 * either when entering fails or when the state leaves.
 */
using System;
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VStateArgs
    {
        public Action<bool> onComplete;
        public object[] args;

        public VStateArgs(Action<bool> callback_, params object[] args_)
        {
            onComplete = callback_;
            args = args_;
            // An explicit null args array is replaced with an empty one, so readers get an empty
            // array.
            if (args == null)
                args = new object[0];
        }
    }

    public abstract class VState : VLogic
    {
        private VStateMachine _machine;

        protected EStatePhase _phase;

        private VStateArgs _wStateArgs;

        public VState(VStateMachine machine)
        {
            _machine = machine;
        }

        /// <summary>
        /// 状态机
        /// </summary>
        public VStateMachine machine
        {
            get { return _machine; }
        }

        /// <summary>
        /// 状态级别
        /// </summary>
        public virtual EStateLevel level
        {
            get { return EStateLevel.Trunk; }
        }

        /// <summary>
        /// 状态流程
        /// </summary>
        public virtual EStatePhase phase
        {
            get { return _phase; }
        }

        /// <summary>
        /// 进入一个状态
        /// </summary>
        public virtual bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            // Entering fails when the state is already Doing or has been detached by DoDestroy.
            if (_machine != null && _phase != EStatePhase.Doing)
            {
                _wStateArgs = stateArgs;
                _phase = EStatePhase.Doing;

                return true;
            }

            DoComplete(stateArgs, false);
            return false;
        }

        /// <summary>
        /// 当状态是已进入或已回终结时，再次进入触发合并逻辑
        /// </summary>
        public virtual bool DoMerge(VStateArgs stateArgs)
        {
            return false;
        }

        /// <summary>
        /// 离开一个状态
        /// </summary>
        public virtual bool DoLeave(VState nextState)
        {
            // The phase before leaving decides the result: only a state that reached Complete
            // reports true, while Doing or Break reports false.
            var destryCompleteCallBack = _phase;
            if (_phase != EStatePhase.Empty)
            {
                _phase = EStatePhase.Empty;

                DoComplete(_wStateArgs, destryCompleteCallBack == EStatePhase.Complete);
                return true;
            }

            return false;
        }

        public override void DoDestroy()
        {
            _phase = EStatePhase.Empty;
            // A destroyed state can no longer be entered.
            _machine = null;
            base.DoDestroy();
        }

        protected void DoComplete(VStateArgs stateArgs, bool isComplete)
        {
            if (stateArgs != null && stateArgs.onComplete != null)
            {
                // The zero delay defers the call instead of invoking it inside the current enter
                // or leave.
                V.CallBackModule().AddCallBack(0f, (object[] args) =>
                {
                    stateArgs.onComplete.Invoke(isComplete);
                });
            }
        }
    }
}
