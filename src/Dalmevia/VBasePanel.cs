/*
 * Base logic for a UI panel whose lifecycle is driven by a `VBasePanelMachine` state machine. The
 * machine is created and initialized in the constructor. The opened, closed, opening and closing
 * queries are read from the machine's current state. `Open` and `Close` enter an animated state or
 * jump straight to the final one. When the prefab arrives, `OnPrefabLoadBack` caches the root
 * object and its components, then calls `DoStart`. The four per-frame hooks are forwarded to the
 * machine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Dalmevia {
    /// <summary>
    /// 这个东西被用来继承单独实现一个界面,独立于VPanel推荐使用,VPanel是化经系统专门特化了一部分面板
    /// </summary>
    public abstract class VBasePanel : VLogic {
        private GameObject _gameobject;
        private RectTransform _rectTransform;
        private VUIView _view;
        private Animator _animator;
        private CanvasGroup _canvasGroup;
        private VBasePanelMachine _machine;

        public VBasePanel() : base(){
            // `CreateMachine` is virtual and runs here, so an override runs before the derived
            // constructor's body.
            _machine = CreateMachine();
            if(_machine != null) {
                _machine.Initialize();
            } else {
                Debug.LogError("WBasePanel 的状态机为 null !");
            }
        }

        public GameObject gameobject {
            get { return _gameobject; }
        }
        public RectTransform rectTransform {
            get { return _rectTransform; }
        }

        public T GetView<T>() where T : VUIView{
            return _view as T;
        }

        public bool isOpened {
            get {
                // With no current state the panel counts as neither opened nor opening, but
                // `isClosed` reports true.
                return _machine.trunkState != null && _machine.isInState<VBasePanelOpenedState>();
            }
        }

        public bool isClosed {
            get {
                return _machine.trunkState == null || _machine.isInState<VBasePanelClosedState>();
            }
        }

        public bool isOpening { 
            get {
                return _machine.trunkState != null && _machine.isInState<VBasePanelOpeningState>();
            }
        }

        public bool isClosing {
            get {
                return _machine.trunkState != null && _machine.isInState<VBasePanelClosingState>();
            }
        }
        
        public Animator animator {
            get { return _animator; }
        }
        public CanvasGroup canvasGroup { 
            get { return _canvasGroup; }
        }

        public VBasePanelMachine machine {
            get { return _machine; }
        }

        protected virtual VBasePanelMachine CreateMachine() {
            return new VBasePanelMachine(this);
        }

        public virtual void OnPrefabLoadBack(string shortPath, UnityEngine.Object asset, params object[] args) {
            _gameobject = asset as GameObject;
            if(_gameobject != null) {
                _rectTransform = _gameobject.transform as RectTransform;
                // `GetComponentInParent` checks the object itself first, then its ancestors.
                _view = _gameobject.GetComponentInParent<VUIView>();
                _canvasGroup = _gameobject.GetComponent<CanvasGroup>();
                // A `CanvasGroup` and an `Animator` are added if they are missing, so later code
                // can rely on both being present.
                if(_canvasGroup == null) {
                    _canvasGroup = _gameobject.AddComponent<CanvasGroup>();
                }
                // Input starts disabled on a freshly loaded panel.
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                _animator = _gameobject.GetComponent<Animator>();
                if(_animator == null) {
                    _animator = _gameobject.AddComponent<Animator>();
                }
                // Only an empty controller is replaced with the UI module's default; an existing
                // controller is kept.
                if(_animator.runtimeAnimatorController == null) {
                    _animator.runtimeAnimatorController = V.UIModule<VUIModule>().defaultAnimatorController;
                }
                _animator.enabled = true;
                // `DoStart` runs only after every cached reference is set. A null asset logs an
                // error and skips it.
                DoStart();
            } else {
                Debug.LogError("界面" + this.GetType() + "的GameObjec不存在！");
            }
        }

        public virtual void DoStart() { }

        public override void DoUpdate() {
            base.DoUpdate();
            if(_machine != null) {
                _machine.DoUpdate();
            }
        }

        public override void DoFixedUpdate() {
            base.DoFixedUpdate();
            if(_machine != null) {
                _machine.DoFixedUpdate();
            }
        }

        public override void DoLateUpdate() {
            base.DoLateUpdate();
            if(_machine != null) {
                _machine.DoLateUpdate();
            }
        }

        public override void DoOnGUI() {
            base.DoOnGUI();
            if(_machine != null) {
                _machine.DoOnGUI();
            }
        }

        /// <summary>
        /// These three preload lists are empty by default. Subclasses return asset paths for
        /// `VPanel.PreLoad` to fetch.
        /// </summary>
        public virtual List<string> PreLoadTextures(params object[] args) {
            return new List<string>();
        }

        public virtual List<string> PreLoadUIEffects(params object[] args) {
            return new List<string>();
        }

        public virtual List<string> PreLoadComponents(params object[] args) {
            return new List<string>();
        }

        public virtual void Open(bool direct = false, params object[] args) {
            if(direct) {
                // A direct open skips the opening state and goes straight to opened; `Close` does
                // the same with the closed state.
                _machine.Enter<VBasePanelOpenedState>(null);
            } else {
                _machine.Enter<VBasePanelOpeningState>(null);
            }
        }

        /// <summary>
        /// 界面打开后被调用
        /// </summary>
        public virtual void Opened() { }

        public virtual void Close(bool direct = false) {
            if(direct) {
                _machine.Enter<VBasePanelClosedState>(null);
            } else {
                _machine.Enter<VBasePanelClosingState>(null);
            }
        }

        /// <summary>
        /// 界面关闭完成后被调用
        /// </summary>
        public virtual void Closed() { }
    }
}
