using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    /// <summary>
    /// Plays the "closing" animation, then moves on to the closed state.
    /// </summary>
    public class VBasePanelClosingState : VBasePanelState
    {

        private AnimatorStateInfo _currentStateInfo;

        public override string triggerParams
        {
            get { return "closing"; }
        }

        public VBasePanelClosingState(VBasePanelMachine machine) : base(machine)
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

            // If there is no usable animator there is nothing to wait for, so the panel goes
            // straight to closed on the next update.
            if (vbasePanelMachine.basePanel.animator == null ||
                vbasePanelMachine.basePanel.animator.runtimeAnimatorController == null ||
                !vbasePanelMachine.basePanel.animator.isActiveAndEnabled)
            {
                machine.Enter<VBasePanelClosedState>(null);
            }
            else
            {
                _currentStateInfo = vbasePanelMachine.basePanel.animator.GetCurrentAnimatorStateInfo(0);

                // Leaves only once the base layer is in the "closing" state and has played it at
                // least once (normalizedTime 1.0 or more); if that state is missing, the panel goes
                // straight to closed.
                if (!vbasePanelMachine.basePanel.animator.HasState(0, Animator.StringToHash(triggerParams)) ||
                    (_currentStateInfo.IsName(triggerParams) && _currentStateInfo.normalizedTime >= 1.0f))
                {
                    machine.Enter<VBasePanelClosedState>(null);
                }
            }
        }
    }
}
