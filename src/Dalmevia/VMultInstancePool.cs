/*
 * Extends the single-asset pool so it hands out clones of a cached prefab. For each path it tracks
 * which clones are idle, parked under an inactive instances root, and which are in use. Prefabs
 * arrive through the base load path. PreInstances records a target clone count that is filled
 * either at once or by OnAssetLoadBack. Asynchronous GetInstance queues callbacks that DoUpdate
 * answers once the prefab is cached. RetrieveInstance moves a clone from in-use back to idle or
 * destroys it, and it finds only clones this pool handed out. UnLoadAsset and CleanPool destroy
 * clones before the base releases the prefabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    /*****************************************************************
     * 本类是多实例内存池的基类，内存池缓存的都是GameObject实例，用于缓存一些反复被加载的prefab，如子弹，小怪，角色，弹孔等
    */

    public abstract class VMultInstancePool : VNoneInstancePool
    {

        //内存池实例Gameobject的统一存放根节点,该根节点下所有Gameobject预设都是缓存起来的,设为内存池的根节点的子节点
        protected GameObject _instanceRoot;

        //临时GameObject
        private GameObject tempGameObject;

        //预加载资源回调方法,本字段每次使用后需要手动清理
        private Action<string, object[]> tempPreInstanceCallBack;

        //资源获取异步回调方法,本字段每次使用后需要手动清理
        private Action<string, GameObject, object[]> tempGetInstanceCallBack;

        //相对路径 -- 预加载资源回调方法字典 : 资源预加载完成后的回调也缓存下来,因为有可能预加载完成之前已经销毁,但是回调仍需要还原
        protected Dictionary<string, List<Action<string, object[]>>> _path2PreInstanceCallBack = new Dictionary<string, List<Action<string, object[]>>>();
        /// <summary>
        /// Parallel to the pre-instance callback list: the args at index i belong to the callback
        /// at index i.
        /// </summary>
        protected Dictionary<string, List<object[]>> _path2PreInstanceCallBackParams = new Dictionary<string, List<object[]>>();

        //路径 -- 异步回调方法字典
        protected Dictionary<string, List<Action<string, GameObject, object[]>>> _path2GetInstanceCallBack = new Dictionary<string, List<Action<string, GameObject, object[]>>>();
        /// <summary>
        /// Parallel to the get-instance callback list, index for index.
        /// </summary>
        protected Dictionary<string, List<object[]>> _path2GetInstanceCallBackParams = new Dictionary<string, List<object[]>>();

        //路径 -- 空闲状态的GameObjects字典
        private Dictionary<string, List<GameObject>> _path2IdleGameObjectListDict = new Dictionary<string, List<GameObject>>();

        //路径 -- 使用中的GameObjects字典
        private Dictionary<string, List<GameObject>> _path2UsingGameObjectListDict = new Dictionary<string, List<GameObject>>();

        //内存池预加载实例数量记录字典
        protected Dictionary<string, uint> _path2PreInstanceCountDict = new Dictionary<string, uint>();

        //临时路径集合
        private List<string> tempPathList = new List<string>();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pollName">内存池名</param>
        public VMultInstancePool(string pollName)
            : base(pollName)
        {
            // The instances root sits under the base's inactive asset root, so every parked clone
            // is inactive in the hierarchy until it is unparented.
            _instanceRoot                = new GameObject("Instances");
            _instanceRoot.transform.SetParent(_assetRoot.transform);
            VTools.SetLayer(_instanceRoot, _assetRoot.layer, true);
        }

        /// <summary>
        /// The base runs first, so load and get-asset callbacks fire before the pre-instance and
        /// get-instance callbacks of the same frame.
        /// </summary>
        public override void DoUpdate()
        {
            base.DoUpdate();
            if (_path2PreInstanceCallBack.Count != 0)
            {
                // The keys are snapshotted so that entries can be removed while looping.
                tempPathList = VTools.ToDynList(_path2PreInstanceCallBack.Keys);
            }
            else
            {
                tempPathList.Clear();
            }

            foreach (string interim in tempPathList)
            {
                // A missing count entry means the clones for this path were created, or the count
                // was cleared by CleanPool. Only then are the waiting pre-instance callbacks run
                // and dropped.
                if (!_path2PreInstanceCountDict.ContainsKey(interim))
                {
                    for (int i = 0, iMax = _path2PreInstanceCallBack[interim].Count; i < iMax; i++)
                    {
                        tempPreInstanceCallBack = _path2PreInstanceCallBack[interim][i];
                        if (tempPreInstanceCallBack != null)
                        {
                            tempPreInstanceCallBack(interim, _path2PreInstanceCallBackParams[interim][i]);
                        }
                    }
                    _path2PreInstanceCallBack.Remove(interim);
                    _path2PreInstanceCallBackParams.Remove(interim);
                }
            }

            if (_path2GetInstanceCallBack.Count != 0)
            {
                tempPathList = VTools.ToDynList(_path2GetInstanceCallBack.Keys);
            }
            else
            {
                tempPathList.Clear();
            }
            foreach (string interim in tempPathList)
            {
                // A request is served only once the prefab sits in the base cache; until then its
                // callbacks stay queued for a later frame.
                if (_path2AssetDict.ContainsKey(interim))
                {
                    List<Action<string, GameObject, object[]>> callBackList = _path2GetInstanceCallBack[interim];
                    List<object[]> callBackParamsList = _path2GetInstanceCallBackParams[interim];
                    // Entries are taken out before the callbacks run, so requests made from a
                    // callback are queued afresh and handled next frame.
                    _path2GetInstanceCallBack.Remove(interim);
                    _path2GetInstanceCallBackParams.Remove(interim);
                    for (int i = 0, iMax = callBackList.Count; i < iMax; i++)
                    {
                        tempGetInstanceCallBack = callBackList[i];
                        // Idle clones are used first. For example, with three queued callbacks and
                        // one idle clone, the first callback gets the idle clone and the other two
                        // get fresh clones.
                        if (_path2IdleGameObjectListDict[interim].Count != 0)
                        {
                            tempGameObject = _path2IdleGameObjectListDict[interim][0];
                            // Detaching from the inactive instances root lets the clone become
                            // active in the hierarchy again.
                            tempGameObject.transform.SetParent(null, false);
                            _path2IdleGameObjectListDict[interim].RemoveAt(0);
                        }
                        else
                        {
                            tempGameObject = GameObject.Instantiate(_path2AssetDict[interim]) as GameObject;
                        }
                        tempGameObject.SetActive(true);
                        _path2UsingGameObjectListDict[interim].Add(tempGameObject);
                        // Each queued request gets its own instance, recorded as in use before the
                        // callback sees it.
                        tempGetInstanceCallBack(interim, tempGameObject, callBackParamsList[i]);
                    }
                }
            }

        }

        /// <summary>
        /// 预加载多个实例
        /// </summary>
        /// <param name="shortPath">短路径</param>
        /// <param name="callBack">资源加载完成回调</param>
        public virtual void PreInstances(string shortPath, uint count = 1u, Action<string, object[]> callBack = null, params object[] args)
        {
            // The target count only grows and is capped at 1000. For example, with an existing
            // target of 5, a request for 3 keeps 5, and a request for 2000 stores 1000.
            if (!_path2PreInstanceCountDict.ContainsKey(shortPath))
            {
                _path2PreInstanceCountDict.Add(shortPath, 0);
            }
            _path2PreInstanceCountDict[shortPath] = (uint)Mathf.Max((int)_path2PreInstanceCountDict[shortPath], (int)count);
            _path2PreInstanceCountDict[shortPath] = Math.Min(1000u, _path2PreInstanceCountDict[shortPath]);

            if (!_path2PreInstanceCallBack.ContainsKey(shortPath))
            {
                _path2PreInstanceCallBack.Add(shortPath, new List<Action<string, object[]>>());
            }
            // Null callbacks are stored to keep the index pairing with the args list; DoUpdate
            // skips them when it runs the list.
            _path2PreInstanceCallBack[shortPath].Add(callBack);
            if (!_path2PreInstanceCallBackParams.ContainsKey(shortPath))
            {
                _path2PreInstanceCallBackParams.Add(shortPath, new List<object[]>());
            }
            _path2PreInstanceCallBackParams[shortPath].Add(args);

            if (!_path2IdleGameObjectListDict.ContainsKey(shortPath))
            {
                _path2IdleGameObjectListDict.Add(shortPath, new List<GameObject>());
            }
            if (!_path2UsingGameObjectListDict.ContainsKey(shortPath))
            {
                _path2UsingGameObjectListDict.Add(shortPath, new List<GameObject>());
            }

            //资源由父类处理

            if (_path2AssetDict.ContainsKey(shortPath))
            {
                // The prefab is already cached, so the idle list is topped up to the target right
                // away.
                GameObject asset = _path2AssetDict[shortPath] as GameObject;
                int idleGameObjectCount = _path2IdleGameObjectListDict[shortPath].Count;
                int preInstanceCount = (int)_path2PreInstanceCountDict[shortPath];
                if (preInstanceCount > idleGameObjectCount)
                {
                    // Only the shortfall is cloned. For example, a target of 4 with 1 idle clone
                    // creates 3 new clones.
                    for (int i = preInstanceCount - idleGameObjectCount; i > 0; i--)
                    {
                        GameObject newGameObject = GameObject.Instantiate(asset);
                        newGameObject.transform.SetParent(_instanceRoot.transform, false);
                        _path2IdleGameObjectListDict[shortPath].Add(newGameObject);
                    }
                }

                // Removing the count marks this path as done, so DoUpdate runs its callbacks on
                // the next update.
                _path2PreInstanceCountDict.Remove(shortPath);
            }
            else
            {
                // The load ends in OnAssetLoadBack, which creates the clones and removes the
                // count.
                LoadAsset(shortPath);//会触发OnAssetLoadBack
            }


        }

        /// <summary>
        /// 获取一个实例,一定让调用者提供预制体路径,防止不同的预制体获取相同的实例
        /// </summary>
        /// <param name="shortPath">预制体短路径</param>
        public virtual GameObject GetInstance(string shortPath)
        {
            // Returns null for an empty path, or when there is neither an idle clone nor a cached
            // prefab. This call never starts a load.
            GameObject instance = null;
            if (string.IsNullOrEmpty(shortPath))
            {
                return instance;
            }
            //如果该预制体没有缓存实例集合,则新建一个
            if (!_path2IdleGameObjectListDict.ContainsKey(shortPath))
            {
                _path2IdleGameObjectListDict.Add(shortPath, new List<GameObject>());
            }
            if (!_path2UsingGameObjectListDict.ContainsKey(shortPath))
            {
                _path2UsingGameObjectListDict.Add(shortPath, new List<GameObject>());
            }

            //优先从当前缓存中获取
            if (_path2IdleGameObjectListDict[shortPath].Count > 0)
            {
                instance = _path2IdleGameObjectListDict[shortPath][0];
                _path2IdleGameObjectListDict[shortPath].RemoveAt(0);
                // Unparenting keeps the world position and makes the clone active in the hierarchy
                // if its own active flag is set.
                instance.transform.SetParent(null);
            }

            //如果缓存中没有可用的实例则进行实例化
            if (instance == null)
            {
                // Only an already cached prefab is used; callers wanting a load must use the
                // callback overload or PreInstances first.
                GameObject asset = GetAsset<GameObject>(shortPath);
                if (asset != null)
                {
                    instance = GameObject.Instantiate<GameObject>(asset);
                }
            }

            //记录实例
            if (instance != null)
            {
                _path2UsingGameObjectListDict[shortPath].Add(instance);
            }

            return instance;
        }

        /// <summary>
        /// 异步获取一个实例
        /// </summary>
        /// <param name="shortPath">短路径</param>
        /// <param name="callBack">回调函数</param>
        /// <param name="callBackParams">回调参数</param>
        public virtual void GetInstance(string shortPath, Action<string, GameObject, object[]> callBack, params object[] callBackParams)
        {
            // Without a callback, nothing is queued and no load is started.
            if (callBack == null)
            {
                return;
            }
            if (!_path2IdleGameObjectListDict.ContainsKey(shortPath))
            {
                _path2IdleGameObjectListDict.Add(shortPath, new List<GameObject>());
            }

            if (!_path2UsingGameObjectListDict.ContainsKey(shortPath))
            {
                _path2UsingGameObjectListDict.Add(shortPath, new List<GameObject>());
            }

            if (!_path2GetInstanceCallBack.ContainsKey(shortPath))
            {
                _path2GetInstanceCallBack.Add(shortPath, new List<Action<string, GameObject, object[]>>());
            }
            _path2GetInstanceCallBack[shortPath].Add(callBack);
            if (!_path2GetInstanceCallBackParams.ContainsKey(shortPath))
            {
                _path2GetInstanceCallBackParams.Add(shortPath, new List<object[]>());
            }
            _path2GetInstanceCallBackParams[shortPath].Add(callBackParams);

            // The null callback asks the base to load the prefab only if it is needed; the base
            // DoUpdate skips null callbacks, and this class's DoUpdate then serves the queued
            // requests.
            GetAsset(shortPath, null);
        }

        /// <summary>
        /// 回收一个实例
        /// </summary>
        /// <param name="instance">回收实例</param>
        /// <param name="destroy">回收过程中是否直接销毁该资源，如果设为true则无视内存池的实际情况直接销毁资源，如果设为false则实例会根据情况转移到内存池中进行复用 </param>
        public virtual void RetrieveInstance(GameObject instance, bool destroy = false)
        {
            // A null instance is ignored.
            if (instance != null)
            {
                // The search is linear over every path's in-use list; the first match decides
                // which path the instance belongs to.
                tempPathList = VTools.ToDynList(_path2UsingGameObjectListDict.Keys);
                List<GameObject> tmpGameobjectList = null;
                foreach(string path in tempPathList)
                {
                    tmpGameobjectList = _path2UsingGameObjectListDict[path];
                    for(int i=0,imax= tmpGameobjectList.Count;i< imax; i++)
                    {
                        if(tmpGameobjectList[i] == instance)
                        {
                            _path2UsingGameObjectListDict[path].Remove(instance);
                            if (destroy)
                            {
                                UnityEngine.Object.Destroy(instance);
                            }
                            else
                            {
                                // SetParent without a worldPositionStays argument keeps the
                                // clone's world position while it is parked.
                                instance.transform.SetParent(_instanceRoot.transform);
                                _path2IdleGameObjectListDict[path].Add(instance);
                            }
                            // The return is needed because the loop indices are stale after Remove
                            // has shortened the list.
                            return;
                        }
                    }
                }

                if (destroy)
                {
                    UnityEngine.Object.Destroy(instance);
                }
                else
                {
                    // The instance was not handed out by this pool, so it is left as it is.
                    Debug.LogError(this.GetType() + " 回收资源失败~");
                }

            }


        }

        /// <summary>
        /// Pending pre-instance and get-instance callbacks are dropped without being called, unlike
        /// the base, which calls its own pending callbacks.
        /// </summary>
        public override void UnLoadAsset(string shortPath)
        {
            if (string.IsNullOrEmpty(shortPath))
            {
                return;
            }
            if (_path2PreInstanceCountDict.ContainsKey(shortPath))
            {
                _path2PreInstanceCountDict.Remove(shortPath);
            }
            _path2PreInstanceCallBack.Remove(shortPath);
            _path2PreInstanceCallBackParams.Remove(shortPath);
            _path2GetInstanceCallBack.Remove(shortPath);
            _path2GetInstanceCallBackParams.Remove(shortPath);

            //删除该游戏对象缓存下来的实例
            if (_path2IdleGameObjectListDict.ContainsKey(shortPath))
            {
                foreach (var item in _path2IdleGameObjectListDict[shortPath])
                {
                    GameObject.Destroy(item);
                }
                _path2IdleGameObjectListDict[shortPath].Clear();
                _path2IdleGameObjectListDict.Remove(shortPath);
            }

            //删除该游戏对象缓存下来的实例
            if (_path2UsingGameObjectListDict.ContainsKey(shortPath))
            {
                // Clones still held by callers are destroyed too, so any references the callers
                // keep will see destroyed objects.
                foreach (var item in _path2UsingGameObjectListDict[shortPath])
                {
                    GameObject.Destroy(item);
                }
                _path2UsingGameObjectListDict[shortPath].Clear();
                _path2UsingGameObjectListDict.Remove(shortPath);
            }

            base.UnLoadAsset(shortPath);//资源由父类处理
        }

        /// <summary>
        /// Without forceAll, target counts survive only for paths marked to ignore. A removed count
        /// lets DoUpdate run that path's waiting pre-instance callbacks, unless the base unload
        /// below drops them first.
        /// </summary>
        public override void CleanPool(bool forceAll = false)
        {
            if (!forceAll)
            {
                tempPathList = VTools.ToDynList(_path2PreInstanceCountDict.Keys);
                foreach (string key in tempPathList)
                {
                    if (!_ignorePathListWhenClean.Contains(key))
                    {
                        _path2PreInstanceCountDict.Remove(key);
                    }
                }
            }
            else
            {
                _path2PreInstanceCountDict.Clear();
            }

            //清理IDLE列表
            tempPathList = VTools.ToDynList(_path2IdleGameObjectListDict.Keys);
            List<GameObject> tmpGameobjectList = null;
            for (int i = 0, imax = tempPathList.Count; i < imax; i++)
            {
                // Ignored paths keep both their idle and in-use clones unless the clean is forced.
                if(!forceAll && _ignorePathListWhenClean.Contains(tempPathList[i]))
                {
                    continue;
                }
                if (_path2IdleGameObjectListDict.TryGetValue(tempPathList[i],out tmpGameobjectList))
                {
                    for (int j = 0, jmax = tmpGameobjectList.Count; j < jmax; j++)
                    {
                        GameObject.Destroy(tmpGameobjectList[j]);
                    }
                    _path2IdleGameObjectListDict.Remove(tempPathList[i]);
                }      
            }

            //清理使用中列表
            tempPathList = VTools.ToDynList(_path2UsingGameObjectListDict.Keys);
            tmpGameobjectList = null;
            for (int i = 0, imax = tempPathList.Count; i < imax; i++)
            {
                if (!forceAll && _ignorePathListWhenClean.Contains(tempPathList[i]))
                {
                    continue;
                }
                if (_path2UsingGameObjectListDict.TryGetValue(tempPathList[i], out tmpGameobjectList))
                {
                    for (int j = 0, jmax = tmpGameobjectList.Count; j < jmax; j++)
                    {
                        GameObject.DestroyObject(tmpGameobjectList[j]);
                    }
                    _path2UsingGameObjectListDict.Remove(tempPathList[i]);
                }
            }

            // The base unloads through the virtual UnLoadAsset, so each of those paths also passes
            // through this class's override.
            base.CleanPool(forceAll);//资源由父类处理

        }

        protected override void OnAssetLoadBack(string interim, UnityEngine.Object asset)
        {
            // The base runs first, so the dictionary holds an entry only if the load was still
            // expected or the path was already cached.
            base.OnAssetLoadBack(interim, asset);
            if (_path2AssetDict.ContainsKey(interim))
            {
                // The prefab is parented under the inactive asset root so it stays out of the
                // active scene.
                if (asset is GameObject)
                {
                    (asset as GameObject).transform.SetParent(_assetRoot.transform,false);
                    //处理预加载的情况
                    if (_path2PreInstanceCountDict.ContainsKey(interim))
                    {
                        uint preInstanceCount = _path2PreInstanceCountDict[interim];
                        // Exactly the target count is cloned here, without subtracting clones that
                        // are already idle. This relies on PreInstances having created the idle
                        // list.
                        for (int i = 0; i < preInstanceCount; i++)
                        {
                            GameObject ins = GameObject.Instantiate(asset) as GameObject;
                            ins.transform.SetParent(_instanceRoot.transform);
                            _path2IdleGameObjectListDict[interim].Add(ins);
                        }
                        // Removing the count signals DoUpdate to run this path's pre-instance
                        // callbacks.
                        _path2PreInstanceCountDict.Remove(interim);
                    }
                }
                else if (asset != null)
                {
                    // A non-GameObject asset stays cached in the base, but no clones are made for
                    // it.
                    Debug.LogError("非GameObject类型用了多实例内存池!");
                }
            }
        }
    }
}
