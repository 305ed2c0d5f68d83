/*
 * Base for states driven by a VGameObjectMachine. It records when it was entered. When a subclass
 * sets _exitMillSecond to anything other than -1, it marks itself complete once that much
 * wall-clock time has passed. Any Complete phase makes it leave the machine from its own update.
 */
using System;
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public abstract class VGameObjectState : VState
    {

        /// <summary>
        /// Taken from DateTime.Now, so Time.timeScale and game pauses don't affect the timeout.
        /// </summary>
        protected DateTime _enterDT;

        public VGameObjectState(VGameObjectMachine machine) : base(machine)
        {
        }

        public VGameObjectMachine gameObjectMachine
        {
            get { return machine as VGameObjectMachine; }
        }

        /// <summary>
        /// 退出时间，超过这个时间会自动退出(毫秒)
        /// </summary>
        protected virtual int _exitMillSecond
        {
            get { return -1; }
        }

        public virtual void OnAnimatorNormalizedUpdate(bool isInTransition, int layer, AnimatorStateInfo info)
        {
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (gameObjectMachine != null)
            {
                if (base.DoEnter(preState, stateArgs))
                {
                    _enterDT = DateTime.Now;
                    return true;
                }

                return false;
            }

            // Entering under a machine that isn't a VGameObjectMachine reports failure to
            // onComplete.
            DoComplete(stateArgs, false);
            return false;
        }

        public override bool DoMerge(VStateArgs stateArgs)
        {
            if (base.DoMerge(stateArgs))
            {
                _enterDT = DateTime.Now;
                return true;
            }

            return false;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            if (_exitMillSecond != -1)
            {
                // Example: with _exitMillSecond 500, an update 600 ms after entry sees 600 > 500
                // and completes; at exactly 500 ms it keeps waiting.
                if ((DateTime.Now - _enterDT).TotalMilliseconds > _exitMillSecond)
                {
                    if (V.logEnable)
                        Debug.Log("state time out " + _exitMillSecond + " millsecond");

                    _phase = EStatePhase.Complete;
                }
            }

            // Leaving from the Complete phase reports true to onComplete.
            if (_phase == EStatePhase.Complete)
                gameObjectMachine.Leave(GetType());
        }
    }
}
