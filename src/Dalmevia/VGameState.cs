/*
 * Adds progress ranges to game states. The args clamp a start and end into 0..1, and every game
 * state exposes that range, defaulting to 0..1 when entered without args. DoEnter accepts only
 * null or these args, and otherwise reports failure through DoComplete.
 */
namespace Dalmevia
{
    using UnityEngine;

    using System;

    public class VGameStateArgs : VStateArgs
    {
        public float progressStart;
        public float progressEnd;
        public float progressTotal;
        /// <summary>
        /// Start is clamped to 0..1 and end to start..1, so the range is never inverted; for
        /// example, start 0.6 and end 0.4 give end 0.6 and total 0.
        /// </summary>
        public VGameStateArgs(Action<bool> complete_, float progressStart_ = 0, float progressEnd_ = 1) : base(complete_)
        {
            progressStart = Mathf.Clamp01(progressStart_);
            progressEnd = Mathf.Clamp(progressEnd_, progressStart, 1);
            progressTotal = progressEnd - progressStart;
        }
    }
    public abstract class VGameState : VState
    {
        public VGameState( VGameMachine machine) : base(machine){}

        public VGameMachine gameMachine
        {
            get
            {
                return machine as VGameMachine;
            }
        }
        /// <summary>
        /// Overridden by states that track their own progress; 0 here.
        /// </summary>
        public virtual float progress
        {
            get
            {
                return 0;
            }
        }
        #region 进度统计信息
        public float progressStart
        {
            get
            {
                if(null != _gameStateArgs)
                {
                    return _gameStateArgs.progressStart;
                }
                return 0;
            }
        }
        public float progressEnd
        {
            get
            {
                if (null != _gameStateArgs)
                {
                    return _gameStateArgs.progressEnd;
                }
                return 1;
            }
        }
        public float progressTotal
        {
            get
            {
                if (null != _gameStateArgs)
                {
                    return _gameStateArgs.progressTotal;
                }
                return 1;
            }
        }
        private VGameStateArgs _gameStateArgs;
        #endregion

        
        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            // Null args are allowed, which leaves the stored args null so the range getters return
            // their defaults.
            if(stateArgs is VGameStateArgs || null == stateArgs)
            {
                if (base.DoEnter(preState, stateArgs))
                {
                    _gameStateArgs = stateArgs as VGameStateArgs;
                    return true;
                }
            }
            else
            {
                Debug.LogError("参数错误");
            }
            // Reached both for wrong args and when base.DoEnter refuses, so DoComplete is told
            // false in either case.
            DoComplete(stateArgs, false);
            return false;

        }
    }
}
