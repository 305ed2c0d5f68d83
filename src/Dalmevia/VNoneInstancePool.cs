/*
 * Caches one loaded object per short path. LoadAsset and GetAsset queue a callback and its args
 * under the path. Unless the path is already cached or already loading, they mark it as loading
 * and ask the load module for its bundles; OnAssetLoadBack then stores the result. Callbacks never
 * run inside the request call: DoUpdate runs them on a later update once the path is cached.
 * UnLoadAsset runs pending callbacks, giving get-callbacks a null asset, then destroys the object
 * and unloads its cached bundle. CleanPool unloads pending and cached paths, skipping paths marked
 * to ignore unless forced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{

    public abstract class VNoneInstancePool : VLogic
    {
        /*****************************************************************
         * 本类是单实例内存池的基类，内存池缓存的都是资源Object，不同的内存池实现可以存储不同类型的UnityEngine.Object,Prefab都是继承自Object类型
         * 单实例内存池用于缓存一些需要复用的资源，如图标，Item或者UI窗体，地图NPC等
        */

        //内存池资源的根节点,所有资源对象(如预制体,图集,音效等)都是缓存起来的,设为内存池的根节点的子节点
        protected GameObject _assetRoot;

        //内存池缓存的资源对象字典 : 相对路径 -- 资源Object
        protected Dictionary<string, UnityEngine.Object> _path2AssetDict = new Dictionary<string, UnityEngine.Object>();

        //资源加载异步回调方法字典 :  资源加载完成后的回调也缓存下来,因为有可能加载过程中发起了多个请求
        protected Dictionary<string, List<Action<string, object[]>>> _path2LoadAssetCallBack = new Dictionary<string, List<Action<string, object[]>>>();
        /// <summary>
        /// Parallel to the load callback list: the args at index i go with the callback at index i.
        /// </summary>
        protected Dictionary<string, List<object[]>> _path2LoadAssetCallBackParams = new Dictionary<string, List<object[]>>();

        //资源异步回调方法字典
        protected Dictionary<string, List<Action<string, UnityEngine.Object, object[]>>> _path2GetAssetCallBack = new Dictionary<string, List<Action<string, UnityEngine.Object, object[]>>>();
        /// <summary>
        /// Parallel to the get-asset callback list, index for index.
        /// </summary>
        protected Dictionary<string, List<object[]>> _path2GetAssetCallBackParams = new Dictionary<string, List<object[]>>();

        //正在加载中的资源路径集合
        protected List<string> _inLoadingPathList = new List<string>();

        //清理时需要忽略的路径
        protected List<string> _ignorePathListWhenClean = new List<string>();

        //临时路径集合
        private List<string> tempPathList = new List<string>();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pollName">内存池名</param>
        public VNoneInstancePool(string pollName)
        {
            // The root is inactive, so everything parented under it, including the instance root
            // of derived pools, stays inactive in the hierarchy.
            _assetRoot = new GameObject(pollName);
            _assetRoot.transform.SetParent(V.PoolModule().poolGroupRoot.transform);
            _assetRoot.SetActive(false);
            _assetRoot.hideFlags = HideFlags.NotEditable;
        }

        //如果设为true,主资源是依赖资源;如果设为false,则主资源不是依赖资源
        protected virtual bool mainAssetIsDependAsset { get { return true; } }

        //如果设为true,主资源加载完成后会缓存在加载器中
        protected virtual bool saveMainAssetBundle { get { return true; } }

        public override void DoUpdate()
        {
            if (_path2LoadAssetCallBack.Count != 0)
            {
                tempPathList = VTools.ToDynList(_path2LoadAssetCallBack.Keys);
            }
            else
            {
                tempPathList.Clear();
            }
            foreach (string interim in tempPathList)
            {

                if (_path2AssetDict.ContainsKey(interim))
                {
                    // The ContainsKey test stops the loop if a callback unloaded this path,
                    // because the entry would then be gone and indexing it would throw.
                    for (int i = 0, iMax = _path2LoadAssetCallBack[interim].Count; i < iMax && _path2LoadAssetCallBack.ContainsKey(interim); i++)
                    {
                        if (_path2LoadAssetCallBack[interim][i] != null)
                        {
                            _path2LoadAssetCallBack[interim][i](interim, _path2LoadAssetCallBackParams[interim][i]);
                        }
                    }
                    _path2LoadAssetCallBack.Remove(interim);
                    _path2LoadAssetCallBackParams.Remove(interim);
                }

            }

            if (_path2GetAssetCallBack.Count != 0)
            {
                tempPathList = VTools.ToDynList(_path2GetAssetCallBack.Keys);
            }
            else
            {
                tempPathList.Clear();
            }
            foreach (string interim in tempPathList)
            {

                if (_path2AssetDict.ContainsKey(interim))
                {
                    for (int i = 0, iMax = _path2GetAssetCallBack[interim].Count; i < iMax; i++)
                    {
                        if (_path2GetAssetCallBack[interim][i] != null)
                        {
                            // Get-callbacks receive the cached object itself, not a copy made by
                            // this class.
                            _path2GetAssetCallBack[interim][i](interim, _path2AssetDict[interim], _path2GetAssetCallBackParams[interim][i]);
                        }
                    }
                    _path2GetAssetCallBack.Remove(interim);
                    _path2GetAssetCallBackParams.Remove(interim);
                }

            }
            // Derived pools call this first, so asset callbacks fire before their instance
            // callbacks.
            base.DoUpdate();
        }

        public override void DoDestroy()
        {
            // A forced clean also unloads ignored paths before the root and its children are
            // destroyed.
            CleanPool(true);
            if (_assetRoot != null)
            {
                GameObject.DestroyImmediate(_assetRoot);
            }

            base.DoDestroy();
        }

        /// <summary>
        /// 预加载一个资源
        /// </summary>
        /// <param name="shortPath">短路径</param>
        /// <param name="callBack">资源加载完成回调</param>
        public virtual void LoadAsset(string shortPath, Action<string, object[]> callBack = null, params object[] args)
        {
            // The callback and its args are appended at the same index, including nulls, so
            // DoUpdate can pair them.
            if (!_path2LoadAssetCallBack.ContainsKey(shortPath))
            {
                _path2LoadAssetCallBack.Add(shortPath, new List<Action<string, object[]>>());
            }

            _path2LoadAssetCallBack[shortPath].Add(callBack);
            if (!_path2LoadAssetCallBackParams.ContainsKey(shortPath))
            {
                _path2LoadAssetCallBackParams.Add(shortPath, new List<object[]>());
            }
            _path2LoadAssetCallBackParams[shortPath].Add(args);

            // A load already in progress serves this request too: it only queues.
            if (_inLoadingPathList.Contains(shortPath))
            {
                return;
            }

            ///已加载的资源可能被Mono置为null了，需要判断下
            if (_path2AssetDict.ContainsKey(shortPath))
            {
                // Unity's overloaded equality treats a destroyed object as null, so a stale entry
                // is removed and the path is loaded again.
                if (_path2AssetDict[shortPath] != null)
                {
                    // The object is already cached, so the queued callback runs in the next
                    // DoUpdate.
                    return;
                }
                else
                {
                    _path2AssetDict.Remove(shortPath);
                }
            }

            // The path is marked before the bundles are requested, so repeated requests only
            // queue.
            _inLoadingPathList.Add(shortPath);

            LoadAssetBundles(shortPath);

        }

        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="shortPath"></param>
        /// <returns></returns>
        public virtual T GetAsset<T>(string shortPath) where T : UnityEngine.Object
        {
            // Returns null when the path is missing or the cached object is not a T. It never
            // triggers a load.
            if (_path2AssetDict.ContainsKey(shortPath))
            {
                return _path2AssetDict[shortPath] as T;
            }
            else
            {
                return null;
            }
        }

        public virtual void GetAsset(string shortPath, Action<string, UnityEngine.Object, object[]> callBack,params object[] callBackArgs)
        {
            if (!_path2GetAssetCallBack.ContainsKey(shortPath))
            {
                _path2GetAssetCallBack.Add(shortPath, new List<Action<string, UnityEngine.Object, object[]>>());
            }

            if (!_path2GetAssetCallBackParams.ContainsKey(shortPath))
            {
                _path2GetAssetCallBackParams.Add(shortPath, new List<object[]>());
            }
            _path2GetAssetCallBack[shortPath].Add(callBack);
            _path2GetAssetCallBackParams[shortPath].Add(callBackArgs);

            // Same flow as LoadAsset, except that the callback later receives the cached object.
            if (_inLoadingPathList.Contains(shortPath))
            {
                return;
            }

            if (_path2AssetDict.ContainsKey(shortPath) && _path2AssetDict[shortPath] != null)
            {
                return;
            }
            else
            {
                if (_path2AssetDict.ContainsKey(shortPath))
                {
                    _path2AssetDict.Remove(shortPath);
                }
            }

            _inLoadingPathList.Add(shortPath);

            LoadAssetBundles(shortPath);

        }

        /// <summary>
        /// 回收资源
        /// </summary>
        /// <param name="asset"></param>
        public virtual void RetrieveAsset(UnityEngine.Object asset)
        {
        }

        public virtual void UnLoadAsset(string shortPath)
        {
            if (string.IsNullOrEmpty(shortPath))
            {
                return;
            }
            // Once the path is off the loading list, a load finishing later is discarded by
            // OnAssetLoadBack.
            if (_inLoadingPathList.Contains(shortPath))
            {
                _inLoadingPathList.Remove(shortPath);
            }

            List<Action<string, object[]>> callBackList;
            // Pending load callbacks run now as if the load had finished. Get-callbacks below
            // receive null instead of an asset.
            if (_path2LoadAssetCallBack.TryGetValue(shortPath, out callBackList))
            {
                for (int i = 0, iMax = callBackList.Count; i < iMax; i++)
                {
                    if (callBackList[i] != null)
                    {
                        callBackList[i](shortPath, _path2LoadAssetCallBackParams[shortPath][i]);
                    }
                }
                _path2LoadAssetCallBack.Remove(shortPath);
                _path2LoadAssetCallBackParams.Remove(shortPath);
            }

            List<Action<string, UnityEngine.Object, object[]>> asyncCallBackList;
            if (_path2GetAssetCallBack.TryGetValue(shortPath, out asyncCallBackList))
            {
                for (int i = 0, iMax = asyncCallBackList.Count; i < iMax; i++)
                {
                    if (asyncCallBackList[i] != null)
                    {
                        asyncCallBackList[i](shortPath, null, _path2GetAssetCallBackParams[shortPath][i]);
                    }
                }
                _path2GetAssetCallBack.Remove(shortPath);
                _path2GetAssetCallBackParams.Remove(shortPath);
            }

            //由Image赋值为空引起的销毁会进来这个判断
            if (_path2AssetDict.ContainsKey(shortPath))
            {
                if (_path2AssetDict[shortPath] != null)
                {
                    // The second argument allows destroying assets, not only scene objects. A
                    // destroyed entry skips this step and is only removed.
                    GameObject.DestroyImmediate(_path2AssetDict[shortPath], true);
                    V.LoadModule().UnLoadCacheBundle(shortPath, true);
                }
                _path2AssetDict.Remove(shortPath);
            }
        }

        /// <summary>
        /// 根据资源卸载一个资源，这种情况一般是不知道短路径时使用，但性能比较差，不推荐使用
        /// </summary>
        /// <param name="asset"></param>
        public void UnLoadAsset(UnityEngine.Object asset)
        {
            //由Image赋值为空引起的销毁会进来这个判断
            if (asset != null)
            {
                Dictionary<string, UnityEngine.Object>.KeyCollection kc = _path2AssetDict.Keys;
                //当池中缓存的资源小于这个map一个档次的时候性能会比较好
                bool Exist = false;
                // The keys are scanned by reference. The break is required because UnLoadAsset
                // removes an entry, and continuing to enumerate a changed dictionary throws.
                foreach (string key in kc)
                {
                    if (_path2AssetDict[key] == asset)
                    {
                        Exist = true;
                        UnLoadAsset(key);
                        break;
                    }
                }
                if (!Exist)
                {
                    // Only an object that is not null and not cached reaches this error; a null
                    // argument is silently ignored.
                    Debug.LogError("使用" + this.GetType().ToString() + ",卸载资源name=" + asset.name + ",type=" + asset.GetType().ToString()+" 失败!");
                }
            }
        }

        public virtual bool MarkAssetIgnoreWhenClean(string shortPath)
        {
            // Duplicates are not added, and the result is true whether or not the path was new.
            if (!_ignorePathListWhenClean.Contains(shortPath))
            {
                _ignorePathListWhenClean.Add(shortPath);
            }
            return true;
        }

        public virtual void CleanPool(bool forceAll = false)
        {

            //先释放正在准备加载的资源
            tempPathList = new List<string>(_inLoadingPathList);
            for (int i = 0, iMax = tempPathList.Count; i < iMax; i++)
            {
                UnLoadAsset(tempPathList[i]);
            }
            // The keys are snapshotted because UnLoadAsset removes entries from the dictionary.
            tempPathList = VTools.ToDynList(_path2AssetDict.Keys);
            for (int i = 0, iMax = tempPathList.Count; i < iMax; i++)
            {
                if (forceAll || !_ignorePathListWhenClean.Contains(tempPathList[i]))//先检查忽略字典
                {
                    UnLoadAsset(tempPathList[i]);
                }
            }
        }

        /// <summary>
        /// 判断该资源是否已经存在
        /// </summary>
        /// <param name="shortPath"></param>
        /// <returns></returns>
        public virtual bool IsAssetExists(string shortPath)
        {
            UnityEngine.Object obj = null;
            if (this._path2AssetDict.TryGetValue(shortPath, out obj))
            {
                // Returns false both for a missing path and for an entry whose object was
                // destroyed.
                return obj != null;//有可能为null
            }
            return false;
        }

        /// <summary>
        /// 触发资源依赖加载
        /// </summary>
        /// <param name="shortPath">短路径</param>
        private void LoadAssetBundles(string shortPath)
        {
            List<VBundleInfo> assetBundleInfoList = VTools.GetAssetDependInfoList(shortPath);
            // Walking backwards requests the dependency entries at higher indices before the main
            // entry at index 0. An empty list requests nothing, so the path stays marked as
            // loading and its queued callbacks keep waiting.
            for (int i = assetBundleInfoList.Count - 1; i >= 0; i--)
            {
                if (i == 0)//如果索引是0,则表示是主文件
                {
                    V.LoadModule().LoadBundle(assetBundleInfoList[i], OnAssetLoadBack, mainAssetIsDependAsset, true, saveMainAssetBundle);//这里为什么传true，因为一定要让asset在加载完成之后再回调，因为防止出现 资源其实已经加载完成了，但是却因为频繁卸载导致没获取到最终资源的情况
                }
                else//否则就是依赖文件
                {
                    // Dependencies are loaded without a callback; only the main entry reports
                    // back.
                    V.LoadModule().LoadBundle(assetBundleInfoList[i], null, true, false, true);
                }
            }
        }

        protected virtual void OnAssetLoadBack(string interim, UnityEngine.Object asset)
        {
            // The result is stored only if the path is still expected. An existing entry is not
            // overwritten.
            if (_inLoadingPathList.Contains(interim))
            {
                if (!_path2AssetDict.ContainsKey(interim))
                {
                    _path2AssetDict.Add(interim, asset);
                }
                _inLoadingPathList.Remove(interim);
            }
            else
            {
                // The path was unloaded while it was loading, for example LoadAsset("a") followed
                // by UnLoadAsset("a"), so the arriving object and its cached bundle are released.
                GameObject.DestroyImmediate(asset, true);
                V.LoadModule().UnLoadCacheBundle(interim, true);
            }
        }
    }
}
