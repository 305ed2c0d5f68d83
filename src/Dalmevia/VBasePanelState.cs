/*
 * Shared base for panel states. Entering any of them makes the panel non-interactive but
 * raycast-blocking, and plays the animator state named by triggerParams when the animator can play
 * it. Re-entering the current state always counts as a merge, so the machine keeps it running
 * instead of restarting it.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public abstract class VBasePanelState : VState
    {
        private VBasePanelMachine _vbasePanelMachine;

        /// <summary>
        /// Empty by default, which skips the animation step.
        /// </summary>
        public virtual string triggerParams
        {
            get { return string.Empty; }
        }

        public VBasePanelState(VBasePanelMachine machine) : base(machine)
        {
            _vbasePanelMachine = machine;
        }

        public VBasePanelMachine vbasePanelMachine
        {
            get { return _vbasePanelMachine; }
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                vbasePanelMachine.basePanel.canvasGroup.interactable = false;
                vbasePanelMachine.basePanel.canvasGroup.blocksRaycasts = true;

                if (_vbasePanelMachine.basePanel.animator != null &&
                    _vbasePanelMachine.basePanel.animator.runtimeAnimatorController != null &&
                    _vbasePanelMachine.basePanel.animator.isActiveAndEnabled &&
                    !string.IsNullOrEmpty(triggerParams) &&
                    _vbasePanelMachine.basePanel.animator.HasState(0, Animator.StringToHash(triggerParams)))
                {
                    // Skips the CrossFade when layer 0 is already in that state, so its animation
                    // isn't restarted.
                    if (!_vbasePanelMachine.basePanel.animator.GetCurrentAnimatorStateInfo(0).IsName(triggerParams))
                    {
                        // A zero duration switches states with no blend.
                        _vbasePanelMachine.basePanel.animator.CrossFade(triggerParams, 0.0f);
                    }
                }

                return true;
            }

            return false;
        }

        public override bool DoMerge(VStateArgs stateArgs)
        {
            base.DoMerge(stateArgs);
            return true;
        }
    }
}
