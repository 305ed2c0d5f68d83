/*
 * A full-screen panel that owns its own canvas, scaler, raycaster and camera, all copied from the
 * UI module's templates. Assets are requested through object pools by `PreLoad`, which tracks
 * pending paths and runs the queued callbacks once all paths have returned. Open and close
 * requests are carried out here only when the UI module agrees, and are otherwise routed back
 * through that module. Sub-panels are registered with `AddSubPanel`; they follow this panel's open
 * and close calls, updates and destruction. Entering the closed state parks the camera and canvas
 * and removes the panel from the module's drive list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Dalmevia {
    public abstract class VPanel : VBasePanel {
        private string _prefabName = string.Empty;
        /// <summary>
        /// `int.MinValue` is the default when no depth is given; the loading panels pass 1000.
        /// </summary>
        private int _fixDepth = int.MinValue;
        private Canvas _canvas;
        private CanvasScaler _canvasScale;
        private Camera _camera;
        private GraphicRaycaster _graphicRaycaster;
        
        protected List<VSubPanel> _subPanels = new List<VSubPanel>();
        /// <summary>
        /// Records, per sub-panel, whether it opens together with this panel.
        /// </summary>
        private Dictionary<VSubPanel, bool> _subPanels2isDirectOpen = new Dictionary<VSubPanel, bool>();

        /// <summary>
        /// Asset paths still being loaded; completion fires when this list empties.
        /// </summary>
        private List<string> _inPreloadingAssetPathList = new List<string>();
        private List<Action<VPanel>> _preloadCallBackList = new List<Action<VPanel>>();

        public event Action<VPanel, EPanelState> onPanelStateChange;

        public VPanel(string prefabName = "", int fixDepth = int.MinValue) {
            machine.onEnterState += OnMachineEnter;
            _prefabName = prefabName;
            _fixDepth = fixDepth;
            string canvasName;
            // An empty prefab name falls back to the type name, giving names such as
            // "MyPanel_canvas".
            if(string.IsNullOrEmpty(this.prefabName)) {
                canvasName = this.GetType().ToString() + "_canvas";
            } else {
                canvasName = this.prefabName + "_canvas";
            }
            // A canvas with this name beside the template canvas is reused, so two panels with the
            // same prefab name share one canvas object.
            var canvasTransform = V.UIModule().templetCanvas.transform.parent.Find(canvasName);
            if(canvasTransform != null) {
                _canvas = canvasTransform.GetComponent<Canvas>();
                if(_canvas == null) {
                    _canvas = canvasTransform.gameObject.AddComponent<Canvas>();
                }
            } else {
                _canvas = new GameObject(canvasName).AddComponent<Canvas>();
            }
            VTools.SetLayer(_canvas.gameObject, 5, true);
            _canvas.transform.SetParent(V.UIModule().templetCanvas.transform.parent, false);
            // The canvas starts disabled; `Open` enables it.
            _canvas.renderMode = RenderMode.ScreenSpaceCamera;
            _canvas.pixelPerfect = V.UIModule().templetCanvas.pixelPerfect;
            _canvas.worldCamera = V.UIModule().templetCanvas.worldCamera;
            _canvas.enabled = false;

            string cameraName;
            if(string.IsNullOrEmpty(this.prefabName)) {
                cameraName = this.GetType() + "_camera";
            } else {
                cameraName = this.prefabName + "_camera";
            }
            // A camera is created for each panel, at y = -100, drawing only layer 5 (mask 1 << 5 =
            // 32) and clearing depth alone. This lets panels stack on top of one another.
            _camera = new GameObject(cameraName).AddComponent<Camera>();
            _camera.enabled = false;
            _camera.transform.SetParent(_canvas.transform.parent, false);
            _camera.transform.position = Vector3.down * 100f;
            _camera.clearFlags = CameraClearFlags.Depth;
            _camera.cullingMask = 1 << 5;
            _camera.farClipPlane = 200f;
            _camera.orthographic = V.UIModule().templetCamera.orthographic;
            _camera.orthographicSize = V.UIModule().templetCamera.orthographicSize;
            _camera.useOcclusionCulling = false;
            _camera.allowHDR = false;
            _camera.allowMSAA = false;
            _camera.allowDynamicResolution = false;
            // This replaces the template camera assigned a few lines above.
            _canvas.worldCamera = _camera;

            _canvasScale = _canvas.gameObject.GetComponent<CanvasScaler>();
            if(_canvasScale == null) {
                _canvasScale = _canvas.gameObject.AddComponent<CanvasScaler>();
            }
            _canvasScale.uiScaleMode = V.UIModule().templetCanvasScale.uiScaleMode;
            _canvasScale.referenceResolution = V.UIModule().templetCanvasScale.referenceResolution;
            _canvasScale.matchWidthOrHeight = V.UIModule().templetCanvasScale.matchWidthOrHeight;
            _canvasScale.referencePixelsPerUnit = V.UIModule().templetCanvasScale.referencePixelsPerUnit;
            _graphicRaycaster = _canvas.gameObject.GetComponent<GraphicRaycaster>();
            if(_graphicRaycaster == null) {
                _graphicRaycaster = _canvas.gameObject.AddComponent<GraphicRaycaster>();
            }
            // The raycaster stays off until `Open`, so a hidden panel takes no clicks.
            _graphicRaycaster.enabled = false;
        }

        /// <summary>
        /// prefab名称，实际的prefab路径是通过名称和中介自动拼接出来的 
        /// </summary>
        public string prefabName {
            get { return _prefabName; }
        }

        /// <summary>
        /// 相对深度
        /// </summary>
        public int fixDepth {
            get { return _fixDepth; }
        }
        
        public Canvas canvas {
            get { return _canvas; }
        }

        public CanvasScaler canvasScale {
            get { return _canvasScale; }
        }

        public Camera camera {
            get { return _camera; }
        }

        public GraphicRaycaster graphicRaycaster {
            get { return _graphicRaycaster; }
        }

        private void OnMachineEnter(Type stateType) {
            // Subclasses of the opened and closed states are matched as well.
            if(stateType == typeof(VBasePanelOpenedState) || stateType.IsSubclassOf(typeof(VBasePanelOpenedState))){
                Opened();
            } else if(stateType == typeof(VBasePanelClosedState) || stateType.IsSubclassOf(typeof(VBasePanelClosedState))) {
                // Teardown happens only while the panel root is on layer 5.
                if(gameobject.layer == 5) {
                    Closed();
                    if(!isDestroyed) {
                        //实质性关闭界面
                        _camera.enabled = false;
                        // Depth 50 and y = -100 match what `UpdateLevels(0)` would give, except
                        // that z is reset to 0.
                        _camera.depth = 50f;
                        _camera.transform.position = new Vector3(0f, -100f, 0f);
                        _canvas.enabled = false;
                        _canvas.transform.localPosition = new Vector3(0f, -100f, 0f);
                        //卸载界面逻辑
                        V.UIModule().RemoveFromDirveList(new VLogic[] { this }, false, false);
                    }
                }
            }
        }

        public override void OnPrefabLoadBack(string shortPath, UnityEngine.Object asset, params object[] args) {
            GameObject g = asset as GameObject;
            // A missing asset is replaced by an empty GameObject named after the prefab, so the
            // base setup always receives an object.
            if(g == null) {
                g = new GameObject(prefabName);
            }
            g.transform.SetParent(_canvas.transform);
            VTools.SetLayer(g.gameObject, _canvas.gameObject.layer, true);
            RectTransform t = g.transform as RectTransform;
            // The panel is stretched to fill the whole canvas, with anchors from 0 to 1 and zero
            // size delta.
            if(t != null) {
                t.anchoredPosition3D = Vector3.zero;
                t.sizeDelta = Vector2.zero;
                t.anchorMin = Vector2.zero;
                t.anchorMax = Vector2.one;
                t.pivot = Vector2.one * 0.5f;
                t.localEulerAngles = Vector3.zero;
                t.localScale = Vector3.one;
            } else {
                g.transform.localPosition = Vector3.zero;
                g.transform.localRotation = Quaternion.identity;
                g.transform.localScale = Vector3.one;
            }
            g.gameObject.SetActive(true);
            // The base call runs only after the object is parented and laid out, so `DoStart` sees
            // its final transform.
            base.OnPrefabLoadBack(shortPath, g, args);

            //修改Animator对Time.scale的依赖
            Animator animatorRoot = g.GetComponent<Animator>();
            if(animatorRoot != null) {
                // Animators and particles are switched to unscaled time, so the UI keeps moving
                // while `Time.timeScale` is 0.
                animatorRoot.updateMode = AnimatorUpdateMode.UnscaledTime;
            }
            Animator[] animators = g.GetComponentsInChildren<Animator>(true);
            foreach(Animator animator in animators) {
                animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            }
            //修改Particle对Time.scale的依赖
            ParticleSystem particleRoot = g.GetComponent<ParticleSystem>();
            if(particleRoot != null) {
                ParticleSystem.MainModule main = particleRoot.main;
                main.useUnscaledTime = true;
            }
            ParticleSystem[] particles = g.GetComponentsInChildren<ParticleSystem>();
            foreach(var item in particles) {
                ParticleSystem.MainModule main = item.main;
                main.useUnscaledTime = true;
            }
            for(int i = 0; i < _subPanels.Count; i++) {
                // Sub-panels receive the same arguments that were passed in here.
                _subPanels[i].OnPrefabLoadBack(shortPath, asset, args);
            }
        }

        public override List<string> PreLoadComponents(params object[] args) {
            // Each list holds this panel's own paths followed by every sub-panel's paths; the
            // sub-panels are called without arguments.
            var ass = base.PreLoadComponents(args);
            for(int i = 0; i < _subPanels.Count; i++) {
                ass.AddRange(_subPanels[i].PreLoadComponents());
            }
            return ass;
        }

        public override List<string> PreLoadTextures(params object[] args) {
            var ass = base.PreLoadTextures(args);
            for(int i = 0; i < _subPanels.Count; i++) {
                ass.AddRange(_subPanels[i].PreLoadTextures());
            }
            return ass;
        }

        public override List<string> PreLoadUIEffects(params object[] args) {
            var ass = base.PreLoadUIEffects(args);
            for(int i = 0; i < _subPanels.Count; i++) {
                ass.AddRange(_subPanels[i].PreLoadUIEffects());
            }
            return ass;
        }

        public virtual void PreLoad(Action<VPanel> callback = null, params object[] args) {
            // Each call queues its callback, and all queued callbacks run at the next completion.
            if(callback != null) _preloadCallBackList.Add(callback);
            //预加载主体
            if(gameobject == null) {
                // A panel object already placed under the entry's "<prefabName>_canvas" is not
                // requested from the pool.
                var entryCanvas = VEntry.instance.transform.Find(prefabName + "_canvas");
                var panelTransform = (entryCanvas != null) ? entryCanvas.Find(prefabName) : null;
                if(panelTransform == null) {                    
                    string shortPath = V.UIModule<VUIModule>().GetUIAssetShortPath(_prefabName, EUIAsset.Panel);
                    // Paths already pending are skipped, so repeated `PreLoad` calls do not
                    // request the same asset twice.
                    if(!string.IsNullOrEmpty(_prefabName) && !_inPreloadingAssetPathList.Contains(shortPath)) {
                        //获取对象
                        V.Pool<VPanelPool>().PreInstances(shortPath, 1, OnPreloadingCallBack);
                        _inPreloadingAssetPathList.Add(shortPath);
                    }                    
                }
            }
            //预加载组件
            var ass = this.PreLoadComponents(args);
            for(int i = 0,iMax = ass.Count; i < iMax; i++) {
                if(!_inPreloadingAssetPathList.Contains(ass[i])) {
                    // Instance counts per pool: 10 for components, 1 for the panel and for
                    // effects; textures are loaded, not instanced.
                    V.Pool<VComponentPool>().PreInstances(ass[i], 10, OnPreloadingCallBack);
                    _inPreloadingAssetPathList.Add(ass[i]);
                }
            }
            //预加载材质
            ass = this.PreLoadTextures(args);
            for(int i = 0, iMax = ass.Count; i < iMax; i++) {
                if(!_inPreloadingAssetPathList.Contains(ass[i])) {
                    V.Pool<VTexturePool>().LoadAsset(ass[i], OnPreloadingCallBack);
                    _inPreloadingAssetPathList.Add(ass[i]);
                }
            }
            //预加载特效
            ass = this.PreLoadUIEffects(args);
            for(int i = 0, iMax = ass.Count; i < iMax; i++) {
                if(!_inPreloadingAssetPathList.Contains(ass[i])) {
                    V.Pool<VUIEffectPool>().PreInstances(ass[i], 1, OnPreloadingCallBack);
                    _inPreloadingAssetPathList.Add(ass[i]);
                }
            }
            // With nothing pending, completion is scheduled through the callback module with zero
            // delay, so callbacks still run outside this call.
            if(_inPreloadingAssetPathList.Count == 0) {
                V.CallBackModule().AddCallBack(0f, (args2) => {
                    PreLoadComplete();
                });
            }
        }

        private void OnPreloadingCallBack(string shortPath, object[] args) {
            if(_inPreloadingAssetPathList.Contains(shortPath)) {
                _inPreloadingAssetPathList.Remove(shortPath);
            }
            // For example, with three paths pending, only the third return empties the list and
            // triggers completion.
            if(_inPreloadingAssetPathList.Count == 0) {
                PreLoadComplete();
            }
        }

        private void PreLoadComplete() {
            //预加载主体
            if(gameobject == null) {
                string shortPath = V.UIModule<VUIModule>().GetUIAssetShortPath(_prefabName, EUIAsset.Panel);
                // An object already under this panel's canvas is used before a new one is taken
                // from the pool.
                Transform t = _canvas.transform.Find(prefabName);
                if(t != null) {
                    OnPrefabLoadBack(shortPath, t.gameObject);
                } else {
                    OnPrefabLoadBack(shortPath, V.Pool<VPanelPool>().GetInstance(shortPath));
                }
            }
            //通知预加载完成
            var ss = new Action<VPanel>[_preloadCallBackList.Count];
            // The callbacks are copied and the list cleared before any run. A callback that calls
            // `PreLoad` again is then queued for the next round instead of changing the list being
            // iterated.
            _preloadCallBackList.CopyTo(ss);
            _preloadCallBackList.Clear();
            foreach(var item in ss) {
                item(this);
            }
        }

        public virtual void UpdateLevels(int index) {
            // For example, index 0 gives depth 50 at (0, -100, -200), and index 2 gives depth 70
            // at (0, -100, -600). Higher levels draw later and sit further back.
            _camera.depth = 50 + index * 10;
            _camera.transform.position = Vector3.back * (index + 1) * 200f + Vector3.down * 100f;
        }

        public override void Open(bool direct = false, params object[] args) {
            // Repeated opens are ignored while the panel is opening or already open.
            if(isOpened || isOpening) return;
            // When the UI module is not expecting this panel, the request goes to the module's
            // `OpenPanel` by type instead.
            if(V.UIModule<VUIModule>().IsPanelWillOpened(this)) {
                _canvas.enabled = true;
                _graphicRaycaster.enabled = true;
                _camera.enabled = true;
                base.Open(direct, args);
                for(int i = 0; i < _subPanels.Count; i++) {
                    // Only sub-panels registered with `isDirectOpen` true open here; the others
                    // must be opened separately.
                    if(_subPanels2isDirectOpen.ContainsKey(_subPanels[i]) && _subPanels2isDirectOpen[_subPanels[i]]) {
                        _subPanels[i].Open(direct, args);
                    }
                }
                if(onPanelStateChange != null) onPanelStateChange(this, EPanelState.Opening);
            } else {
                V.UIModule<VUIModule>().OpenPanel(this.GetType(), false, null, args);
            }
        }

        public override void DoUpdate() {
            base.DoUpdate();
            for(int i = 0; i < _subPanels.Count; i++) {
                if(!_subPanels[i].isClosed) {
                    _subPanels[i].DoUpdate();
                }
            }
        }

        public override void DoFixedUpdate() {
            base.DoFixedUpdate();
            for(int i = 0; i < _subPanels.Count; i++) {
                if(!_subPanels[i].isClosed) {
                    _subPanels[i].DoFixedUpdate();
                }
            }
        }

        public override void DoLateUpdate() {
            base.DoLateUpdate();
            for(int i = 0; i < _subPanels.Count; i++) {
                if(!_subPanels[i].isClosed) {
                    _subPanels[i].DoLateUpdate();
                }
            }
        }

        public override void DoOnGUI() {
            base.DoOnGUI();
            for(int i = 0; i < _subPanels.Count; i++) {
                if(!_subPanels[i].isClosed) {
                    _subPanels[i].DoOnGUI();
                }
            }
        }
        
        public override void Opened() {
            base.Opened();
            for(int i = 0; i < _subPanels.Count; i++) {
                if(_subPanels[i].isOpened || _subPanels[i].isOpening) {
                    _subPanels[i].Opened();
                }
            }
            if(onPanelStateChange != null) onPanelStateChange(this, EPanelState.Opened);
        }

        public override void Close(bool direct = false) {
            if(isOpened || isOpening) {
                if(!V.UIModule<VUIModule>().IsPanelWillOpened(this)) {
                    // The raycaster is turned off before the close animation, so the panel ignores
                    // input while it closes.
                    _graphicRaycaster.enabled = false;
                    base.Close(direct);
                    for(int i = 0; i < _subPanels.Count; i++) {
                        if(_subPanels[i].isOpened || _subPanels[i].isOpening) {
                            _subPanels[i].Close(direct);
                        }
                    }
                    if(onPanelStateChange != null)
                        onPanelStateChange(this, EPanelState.Closing);
                } else {
                    V.UIModule<VUIModule>().ClosePanel(this.GetType(), false, null);
                }
            }
        }

        public override void Closed() {
            base.Closed();
            for(int i = 0; i < _subPanels.Count; i++) {
                if(_subPanels[i].isOpened || _subPanels[i].isOpening) {
                    _subPanels[i].Closed();
                }
            }
            if(onPanelStateChange != null)
                onPanelStateChange(this, EPanelState.Closed);
        }

        public override void DoDestroy() {
            if(_camera != null) {
                UnityEngine.Object.Destroy(_camera.gameObject);
            }
            _camera = null;
            // Destruction order: camera, event subscribers, sub-panels, then the root returned to
            // the panel pool with `true`, and finally the base class.
            onPanelStateChange = null;
            for(int i = 0; i < _subPanels.Count; i++) {
                _subPanels[i].DoDestroy();
            }
            _subPanels.Clear();
            V.Pool<VPanelPool>().RetrieveInstance(gameobject, true);
            base.DoDestroy();
        }

        /// <summary>
        /// 添加一个子界面
        /// </summary>
        /// <param name="sub">子界面实例</param>
        /// <param name="isDirectOpen">是否随主界面打开一同打开</param>
        protected void AddSubPanel(VSubPanel sub, bool isDirectOpen = true) {
            // Adding a sub-panel twice has no effect, and the first `isDirectOpen` value is kept.
            if(!_subPanels.Contains(sub)) {
                _subPanels.Add(sub);
            }
            if(!_subPanels2isDirectOpen.ContainsKey(sub)) {
                _subPanels2isDirectOpen.Add(sub, isDirectOpen);
            }
        }

        /// <summary>
        /// 获取该界面的子界面
        /// </summary>
        /// <returns>存在返回子界面,不存在返回null</returns>
        public T GetSubPanel<T>() where T : VSubPanel {
            foreach(var item in _subPanels) {
                // The type must match exactly; subclasses of `T` do not match, and the first match
                // is returned.
                if(item.GetType() == typeof(T)) {
                    return item as T;
                }
            }
            return null;
        }

        /// <summary>
        /// 子界面是否已打开或正在打开
        /// </summary>
        /// <typeparam name="T">子界面实例类型</typeparam>
        public bool IsSubPanelOpened<T>() where T : VSubPanel {
            foreach(var item in _subPanels) {
                if(item.GetType() == typeof(T)) {
                    return item.isOpened || item.isOpening;
                }
            }
            return false;
        }
    }
}
