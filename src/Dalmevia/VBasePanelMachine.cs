/*
 * Trunk-only state machine for one VBasePanel. It registers the four panel states, and whenever an
 * update finds no trunk state active, it puts the panel into the closed state.
 */
using UnityEngine;
using Dalmevia;

/// <summary>
/// BasePanel状态机
/// </summary>
namespace Dalmevia
{
    public class VBasePanelMachine : VStateMachine
    {
        private VBasePanel _basePanel;



        public VBasePanelMachine(VBasePanel panel)
        {
            _basePanel = panel;
        }

        public VBasePanel basePanel
        {
            get { return _basePanel; }
        }

        /// <summary>
        /// 初始化状态机
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // All four states keep the default Trunk level, so at most one is active at a time.
            RegistState(new VBasePanelClosedState(this));
            RegistState(new VBasePanelClosingState(this));
            RegistState(new VBasePanelOpenedState(this));
            RegistState(new VBasePanelOpeningState(this));
        }

        protected override void WhileThunkStateIsNull()
        {
            Enter<VBasePanelClosedState>(null);
            base.WhileThunkStateIsNull();
        }
    }
}
