namespace Dalmevia
{
    using UnityEngine;
    using UnityEngine.UI;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Owns the panels: registers them, keeps the stack of panels meant to be open, opens and
    /// closes them through it and sets their render levels.
    /// </summary>
    public class VUIModule : VModule
    {
        private Canvas _templetCanvas;
        private Camera _templetCamera;
        private CanvasScaler _templetCanvasScale;
        private RuntimeAnimatorController _defaultAnimatorController;

        /// <summary>
        /// Panels meant to be open, bottom first; ordered by fixDepth, then by opening order.
        /// </summary>
        private List<VPanel> _openedPanelList = new List<VPanel>();
        private Dictionary<VPanel, Action<VPanel>> _openedCallBackDict = new Dictionary<VPanel, Action<VPanel>>();
        private Dictionary<VPanel, Action<VPanel>> _closedCallBackDict = new Dictionary<VPanel, Action<VPanel>>();

        /// <summary>
        /// Raised for every state change of every registered panel.
        /// </summary>
        public event Action<VPanel, EPanelState> onPanelStateChange;

        public VUIModule()
        {

        }

        /// <summary>
        /// The template canvas is the child named VDefine.UI_CANVAS_NAME of the entry; its world
        /// camera, its scaler and its animator's controller are the templates every panel copies.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _templetCanvas = VEntry.instance.transform.Find(VDefine.UI_CANVAS_NAME).GetComponent<Canvas>();
            _templetCamera = _templetCanvas.worldCamera;
            _templetCanvasScale = _templetCanvas.GetComponent<CanvasScaler>();
            Animator templetAnimator = _templetCanvas.GetComponent<Animator>();
            if (templetAnimator != null)
            {
                _defaultAnimatorController = templetAnimator.runtimeAnimatorController;
            }

            AddLogic<VFirstLoadingPanel>();
            AddLogic<VOtherLoadingPanel>();
        }

        public Canvas templetCanvas
        {
            get { return _templetCanvas; }
        }

        public Camera templetCamera
        {
            get { return _templetCamera; }
        }

        public CanvasScaler templetCanvasScale
        {
            get { return _templetCanvasScale; }
        }

        public RuntimeAnimatorController defaultAnimatorController
        {
            get { return _defaultAnimatorController; }
        }

        /// <summary>
        /// Lower-cased short path of a UI asset, e.g. "bundle_resources/assets/vpanels/home_panel.prefab".
        /// </summary>
        public string GetUIAssetShortPath(string assetName, EUIAsset assetType)
        {
            string root;
            string extension = ".prefab";
            switch (assetType)
            {
                case EUIAsset.Panel:
                    root = VDefine.panel_prefab_root;
                    break;
                case EUIAsset.Component:
                    root = VDefine.component_prefab_root;
                    break;
                case EUIAsset.Atlas:
                    root = VDefine.atlas_prefab_root;
                    break;
                case EUIAsset.Texture:
                    root = VDefine.two_d_texture_root;
                    extension = ".png";
                    break;
                default:
                    Debug.LogError("没有 " + assetType + " 类型的UI资源地址!");
                    return string.Empty;
            }
            return (VDefine.project_resources_bundle_folder_name + "/" + root + "/" + assetName + extension).ToLower();
        }

        /// <summary>
        /// Every registered panel reports its state changes through onPanelStateChange.
        /// </summary>
        protected override bool AddLogic(VLogic logic, bool replaceParent = true)
        {
            VPanel panel = logic as VPanel;
            if (panel != null)
            {
                panel.onPanelStateChange += OnPanelStateChange;
            }
            return base.AddLogic(logic, replaceParent);
        }

        /// <summary>
        /// A registered panel of type T, or of a type derived from T.
        /// </summary>
        public T GetPanel<T>() where T : VPanel
        {
            return GetLogic<T>();
        }

        public VPanel GetPanel(Type panelType)
        {
            return GetLogic(panelType) as VPanel;
        }

        /// <summary>
        /// True while the panel is on the stack, from OpenPanel until ClosePanel.
        /// </summary>
        public bool IsPanelWillOpened(VPanel panel)
        {
            return _openedPanelList.Contains(panel);
        }

        /// <summary>
        /// True when the panel is the highest panel on the stack.
        /// </summary>
        public bool IsPanelOnTop(VPanel panel)
        {
            return _openedPanelList.Count != 0 && _openedPanelList[_openedPanelList.Count - 1] == panel;
        }

        public void OpenPanel<T>(bool direct = false, Action<VPanel> callBack = null, params object[] loadArgs) where T : VPanel
        {
            OpenPanel(typeof(T), direct, callBack, loadArgs);
        }

        /// <summary>
        /// Puts the panel on top of its depth on the stack, preloads it, then opens it with the
        /// arguments; callBack runs once it is opened (at once when it already is).
        /// </summary>
        public void OpenPanel(Type panelType, bool direct = false, Action<VPanel> callBack = null, params object[] loadArgs)
        {
            VPanel panel = GetPanel(panelType);
            if (panel == null)
            {
                Debug.LogError("界面 " + panelType + " 没有注册!");
                return;
            }

            _openedPanelList.Remove(panel);
            int index = _openedPanelList.Count;
            while (index > 0 && _openedPanelList[index - 1].fixDepth > panel.fixDepth)
            {
                --index;
            }
            _openedPanelList.Insert(index, panel);
            for (int i = 0; i < _openedPanelList.Count; i++)
            {
                _openedPanelList[i].UpdateLevels(i);
            }

            panel.PreLoad(delegate (VPanel loaded)
            {
                // Closed again before its assets arrived.
                if (!_openedPanelList.Contains(loaded))
                {
                    return;
                }
                AddToDirveList(loaded);
                if (loaded.isOpened)
                {
                    if (callBack != null)
                    {
                        callBack(loaded);
                    }
                }
                else
                {
                    AddCallBack(_openedCallBackDict, loaded, callBack);
                    loaded.Open(direct, loadArgs);
                }
            }, loadArgs);
        }

        public void ClosePanel<T>(bool direct = false, Action<VPanel> callBack = null) where T : VPanel
        {
            ClosePanel(GetPanel<T>(), direct, callBack);
        }

        public void ClosePanel(Type panelType, bool direct = false, Action<VPanel> callBack = null)
        {
            ClosePanel(GetPanel(panelType), direct, callBack);
        }

        /// <summary>
        /// Takes the panel off the stack and closes it; callBack runs once it is closed (at once
        /// when it is not open).
        /// </summary>
        public void ClosePanel(VPanel panel, bool direct = false, Action<VPanel> callBack = null)
        {
            if (panel == null)
            {
                return;
            }
            _openedPanelList.Remove(panel);
            _openedCallBackDict.Remove(panel);
            if (panel.isOpened || panel.isOpening || panel.isClosing)
            {
                AddCallBack(_closedCallBackDict, panel, callBack);
                panel.Close(direct);
            }
            else if (callBack != null)
            {
                callBack(panel);
            }
        }

        /// <summary>
        /// Closes every panel on the stack except those whose type is in ignoreTypes.
        /// </summary>
        public void ClosePanel(Type[] ignoreTypes = null, bool direct = false)
        {
            VPanel[] panels = _openedPanelList.ToArray();
            for (int i = 0; i < panels.Length; i++)
            {
                if (ignoreTypes == null || Array.IndexOf(ignoreTypes, panels[i].GetType()) < 0)
                {
                    ClosePanel(panels[i], direct);
                }
            }
        }

        private void OnPanelStateChange(VPanel panel, EPanelState state)
        {
            if (onPanelStateChange != null)
            {
                onPanelStateChange(panel, state);
            }
            if (state == EPanelState.Opened)
            {
                InvokeCallBack(_openedCallBackDict, panel);
            }
            else if (state == EPanelState.Closed)
            {
                InvokeCallBack(_closedCallBackDict, panel);
            }
        }

        private void AddCallBack(Dictionary<VPanel, Action<VPanel>> callBackDict, VPanel panel, Action<VPanel> callBack)
        {
            if (callBack != null)
            {
                Action<VPanel> preCallBack;
                callBackDict.TryGetValue(panel, out preCallBack);
                callBackDict[panel] = preCallBack + callBack;
            }
        }

        private void InvokeCallBack(Dictionary<VPanel, Action<VPanel>> callBackDict, VPanel panel)
        {
            Action<VPanel> callBack;
            if (callBackDict.TryGetValue(panel, out callBack))
            {
                callBackDict.Remove(panel);
                callBack(panel);
            }
        }
    }
}
