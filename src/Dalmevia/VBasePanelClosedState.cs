/*
 * Closed panel state: after the shared enter steps it stops the panel catching raycasts and makes
 * it the first sibling, so it draws behind its siblings.
 */
using UnityEngine;
using Dalmevia;

namespace Dalmevia
{
    public class VBasePanelClosedState : VBasePanelState
    {

        public override string triggerParams
        {
            get { return "closed"; }
        }

        public VBasePanelClosedState(VBasePanelMachine machine) : base(machine)
        {
        }

        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if (base.DoEnter(preState, stateArgs))
            {
                // Overrides the raycast blocking that the base enter turned on.
                vbasePanelMachine.basePanel.canvasGroup.blocksRaycasts = false;
                vbasePanelMachine.basePanel.gameobject.transform.SetAsFirstSibling();

                return true;
            }

            return false;
        }
    }
}
