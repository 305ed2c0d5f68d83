/*
 * Opening panel state: the shared enter steps start the "opening" animation, and each update polls
 * the animator until that animation has played through, then switches the machine to the opened
 * state.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VBasePanelOpeningState : VBasePanelState
    {

        /// <summary>
        /// Reused each update to hold layer 0's current state info.
        /// </summary>
        private AnimatorStateInfo _currentStateInfo;

        public override string triggerParams
        {
            get { return "opening"; }
        }

        public VBasePanelOpeningState(VBasePanelMachine machine) : base(machine)
        {
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                return true;
            }

            return false;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            // With no usable animator (missing, no controller, or inactive) there is nothing to
            // wait for, so the first update after entering moves straight to opened.
            if (vbasePanelMachine.basePanel.animator == null ||
                vbasePanelMachine.basePanel.animator.runtimeAnimatorController == null ||
                !vbasePanelMachine.basePanel.animator.isActiveAndEnabled)
            {
                machine.Enter<VBasePanelOpenedState>(null);
            }
            else
            {
                // If layer 0 reports any other current state, the panel stays in opening and
                // checks again on a later update.
                _currentStateInfo = vbasePanelMachine.basePanel.animator.GetCurrentAnimatorStateInfo(0);

                // Waits for the "opening" state on layer 0 to reach normalizedTime 1.0; if that
                // state is missing, the panel goes straight to opened.
                if (!vbasePanelMachine.basePanel.animator.HasState(0, Animator.StringToHash(triggerParams)) ||
                    (_currentStateInfo.IsName(triggerParams) && _currentStateInfo.normalizedTime >= 1.0f))
                {
                    machine.Enter<VBasePanelOpenedState>(null);
                }
            }
        }
    }
}
