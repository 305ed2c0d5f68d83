/*
 * Attaches an instance that a VMultInstancePool delivers later beneath this object's own
 * GameObject. LoadGameObject only records the path and raises a flag. The next DoUpdate sends a
 * single GetInstance call. OnGameObjectLoadComplete attaches the result only if it still matches
 * the stored path. onAsyncGameObjectUpdate is raised both when an instance is detached and when
 * one is attached.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    public abstract class VAsyncGameObject : VSyncGamObject
    {
        private string _asyncBundlePath;
        private GameObject _asyncGameObject;
        private VMultInstancePool _asyncAssetPool;

        /// <summary>
        /// Set by LoadGameObject and cleared by DoUpdate, so several LoadGameObject calls between
        /// two updates produce one request, for the last stored path.
        /// </summary>
        private bool _requestAsyncLoad;

        /// <summary>
        /// A GameObject argument can only match the base constructor that wraps it as this object's
        /// own GameObject. When the argument is null, that constructor takes an empty object from
        /// VGameObjectPool instead.
        /// </summary>
        public VAsyncGameObject(VMultInstancePool asyncAssetPool_, GameObject specifyParentGameObject = null) :
            base(specifyParentGameObject)
        {
            _asyncAssetPool = asyncAssetPool_;

            if (_asyncAssetPool == null)
            {
                Debug.LogError("内存池为空,无法执行加载……");
            }
        }

        public event Action<VAsyncGameObject> onAsyncGameObjectUpdate;

        public GameObject asyncGameObject
        {
            get { return _asyncGameObject; }
        }

        public override VMultInstancePool pool
        {
            get { return _asyncAssetPool; }
        }

        protected void LoadGameObject(string shortPath, bool forceUpdate = false)
        {
            // A repeated path is ignored unless forceUpdate is set. When nothing is attached and
            // shortPath is empty, the old stored path stays and is requested again.
            if (_asyncBundlePath != shortPath || forceUpdate)
            {
                //1,清理之前可能的资源
                if (asyncGameObject != null)
                {
                    CleanGameObject();
                    // Raised after detaching, so listeners see asyncGameObject as null.
                    if (onAsyncGameObjectUpdate != null)
                    {
                        onAsyncGameObjectUpdate(this);
                    }
                }

                //2,判断是否需要异步加载当前的资源
                if (!string.IsNullOrEmpty(shortPath))
                {
                    _asyncBundlePath = shortPath;
                }

                if (!string.IsNullOrEmpty(_asyncBundlePath))
                {
                    _requestAsyncLoad = true;
                }
            }
        }

        private void OnGameObjectLoadComplete(string shortPath, GameObject instance, params object[] args)
        {
            // A result for a path that is no longer current, that arrives after destroy, or that
            // arrives while an instance is already attached, is handed back to the pool instead
            // of being attached.
            if (!isDestroyed && shortPath == _asyncBundlePath && _asyncGameObject == null)
            {
                // A null instance attaches nothing and raises no event.
                _asyncGameObject = instance;
                if (_asyncGameObject != null)
                {
                    InitGameObject();
                    if (onAsyncGameObjectUpdate != null)
                    {
                        onAsyncGameObjectUpdate(this);
                    }
                }
            }
            else
            {
                //返回原先的对象池
                _asyncAssetPool.RetrieveInstance(instance, false);
            }
        }

        protected virtual void CleanGameObject()
        {
            _asyncAssetPool.RetrieveInstance(_asyncGameObject, false);
            _asyncGameObject = null;
            // Clearing the path lets a later LoadGameObject with the same path start a new load
            // instead of being ignored.
            _asyncBundlePath = string.Empty;
        }


        protected virtual void InitGameObject()
        {
            // The instance takes this object's layer and sits at identity local position, rotation
            // and unit scale under this transform.
            VTools.SetLayer(_asyncGameObject, gameobject.layer, true);
            _asyncGameObject.transform.SetParent(transform);
            _asyncGameObject.transform.localPosition = Vector3.zero;
            _asyncGameObject.transform.localEulerAngles = Vector3.zero;
            _asyncGameObject.transform.localScale = Vector3.one;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            if (_requestAsyncLoad)
            {
                //3,执行具体的请求
                _asyncAssetPool.GetInstance(_asyncBundlePath, OnGameObjectLoadComplete);
                _requestAsyncLoad = false;
            }
        }

        public override void DoDestroy()
        {
            // Listeners are dropped first, so detaching during destroy notifies nobody.
            onAsyncGameObjectUpdate = null;

            if (asyncGameObject != null)
            {
                CleanGameObject();
            }

            base.DoDestroy();
        }
    }
}
