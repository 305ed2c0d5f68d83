/*
 * Turns the multi-instance pool into a source of empty GameObjects. Every override that takes a
 * path swaps the caller's path for one fixed key, so all requests share a single cache entry. When
 * a load reports back and no live object is cached under that key, OnAssetLoadBack builds a
 * hidden, empty GameObject that survives scene loads and hands it to the base as the prefab.
 * Instances are clones of that template.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
    public class VGameObjectPool : VMultInstancePool
    {
        private const string GO_TRANSFORM_POOL_whatever = "我是[特批]的TransfromPool允许的假资源地址~";

        public VGameObjectPool()
             : base("GameObject")
        { 

        }

        #region override 派生方法

        public override void LoadAsset(string shortPath, Action<string, object[]> callBack, params object[] args)
        {
            // The caller's path is ignored. For example, LoadAsset("a") and LoadAsset("b") both
            // queue their callbacks under the same key.
            shortPath = GO_TRANSFORM_POOL_whatever;
            base.LoadAsset(shortPath, callBack, args);
        }

        public override T GetAsset<T>(string shortPath)
        {
            shortPath = GO_TRANSFORM_POOL_whatever;
            return base.GetAsset<T>(shortPath);
        }


        public override void GetAsset(string shortPath, Action<string, UnityEngine.Object, object[]> callBack = null, params object[] callBackArgs)
        {
            shortPath = GO_TRANSFORM_POOL_whatever;
            base.GetAsset(shortPath, callBack,callBackArgs);
        }

        #endregion


        #region override 重载方法

        public override void PreInstances(string shortPath, uint count = 1u, Action<string, object[]> callBack = null,params object[] args)
        {
            shortPath = GO_TRANSFORM_POOL_whatever;
            base.PreInstances(shortPath, count, callBack, args);
        }

        public override GameObject GetInstance(string shortPath)
        {
            shortPath = GO_TRANSFORM_POOL_whatever;
            return base.GetInstance(shortPath);
        }

        public override void GetInstance(string shortPath, Action<string, GameObject, object[]> callBack, params object[] callBackParams)
        {
            shortPath = GO_TRANSFORM_POOL_whatever;
            base.GetInstance(shortPath, callBack, callBackParams);
        }

        protected override void OnAssetLoadBack(string interim, UnityEngine.Object asset)
        {
            interim = GO_TRANSFORM_POOL_whatever;
            // A new template is made only while no live object is cached. Otherwise the delivered
            // asset is passed on unchanged, and the base keeps it only if the key is still marked
            // as loading.
            if (!IsAssetExists(GO_TRANSFORM_POOL_whatever))
            {
                asset = new GameObject(GO_TRANSFORM_POOL_whatever);
                asset.hideFlags = HideFlags.HideInHierarchy;
                GameObject.DontDestroyOnLoad(asset);
            }
            base.OnAssetLoadBack(interim, asset);
        }

        public override void UnLoadAsset(string shortPath)
        {
            // Unloading any path unloads the shared key, which destroys every idle and in-use
            // instance tracked under it. Calls made through the base's object-based UnLoadAsset
            // and through CleanPool also land here.
            shortPath = GO_TRANSFORM_POOL_whatever;
            base.UnLoadAsset(shortPath);
        }

        #endregion
    }
}
