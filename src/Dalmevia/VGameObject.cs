/*
 * Base for logic objects that hold a GameObject and an optional state machine. Each update, GUI
 * and destroy call runs the base logic first and then forwards to the machine. The machine's state
 * entry and leave events are routed to two virtual hooks.
 */
using System;
using UnityEngine;

namespace Dalmevia {
	public abstract class VGameObject : VLogic {
		protected GameObject       _gameobject;
		private   VGameObjectMachine _machine;

		public VGameObject() {
			// CreateMachine is virtual and is called from this constructor, so a subclass override
			// runs before that subclass's constructor body.
			_machine = CreateMachine();
			if (_machine != null) {
				_machine.Initialize();
				_machine.onEnterState += OnEnterState;
				_machine.onLeaveState += OnLeaverState;
			}
		}

		public virtual string name {
			// Defaults to the runtime type's full name; the setter discards the value.
			get { return GetType().ToString(); }
			set { }
		}

		public Transform transform {
			get { return _gameobject != null ? _gameobject.transform : null; }
		}

		public GameObject gameobject {
			get { return _gameobject; }
		}

		public VGameObjectMachine machine {
			get { return _machine; }
		}

		protected virtual VGameObjectMachine CreateMachine() {
			return null;
		}

		protected virtual void OnEnterState(Type stateType) {
		}

		protected virtual void OnLeaverState(Type stateType) {
		}

		public override void DoUpdate() {
			base.DoUpdate();

			if (_machine != null) {
				_machine.DoUpdate();
			}
		}

		public override void DoFixedUpdate() {
			base.DoFixedUpdate();

			if (_machine != null) {
				_machine.DoFixedUpdate();
			}
		}

		public override void DoLateUpdate() {
			base.DoLateUpdate();

			if (_machine != null) {
				_machine.DoLateUpdate();
			}
		}

		public override void DoOnGUI() {
			base.DoOnGUI();

			if (_machine != null) {
				_machine.DoOnGUI();
			}
		}

		public override void DoDestroy() {
			// The guard makes the unsubscribe and the machine teardown happen once, even if
			// DoDestroy is called again.
			if (!isDestroyed) {
				if (_machine != null) {
					_machine.onEnterState -= OnEnterState;
					_machine.onLeaveState -= OnLeaverState;

					_machine.DoDestroy();
				}

				_machine = null;
			}

			base.DoDestroy();
		}
	}
}
