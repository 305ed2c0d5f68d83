/*
 * Opened panel state: runs the shared enter steps, which block raycasts and play the "opened"
 * animator state if it exists, then makes the panel interactable.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VBasePanelOpenedState : VBasePanelState
    {

        public override string triggerParams
        {
            get { return "opened"; }
        }

        public VBasePanelOpenedState(VBasePanelMachine machine) : base(machine)
        {
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                // Re-enables the input that the base enter turned off.
                vbasePanelMachine.basePanel.canvasGroup.interactable = true;
                return true;
            }

            return false;
        }
    }
}
