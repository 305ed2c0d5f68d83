/*
 * Owns the shared root object for pools and registers the pool types as logics of this module. The
 * constructor finds or creates that root. Initialize adds the pools in a fixed order beginning
 * with the manifest pool, and GetPool later returns them by type.
 */
using UnityEngine;
using System;

namespace Dalmevia
{
    public class VPoolModule : VModule
    {
        public const string POOL_GAMEOBJECT_NAME = "Pool";

        GameObject _poolGroupRoot;

        public VPoolModule()
        {
            _poolGroupRoot = GameObject.Find(POOL_GAMEOBJECT_NAME);
            // An existing object named Pool is reused; a newly created one is hidden from the
            // hierarchy, and either way it survives scene loads.
            if (_poolGroupRoot == null)
            {
                _poolGroupRoot = new GameObject(POOL_GAMEOBJECT_NAME);
                _poolGroupRoot.hideFlags = HideFlags.HideInHierarchy;
            }
            GameObject.DontDestroyOnLoad(_poolGroupRoot);
        }

        public GameObject poolGroupRoot { get { return _poolGroupRoot; } }

        /// <summary>
        /// 初始化丢池子这个过程必须按顺序进行
        /// 因为获取资源的路径中有的加载时需要依赖 MainFest 中的信息
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            AddLogic<VMainfestPool>(true);
            AddLogic<VSheetDataPool>(true);
            AddLogic<VShaderPool>(true);
            AddLogic<VGameObjectPool>(true);
            AddLogic<VTexturePool>(true);
            AddLogic<VAudioPool>(true);
            AddLogic<VComponentPool>(true);
            AddLogic<VPanelPool>(true);
            AddLogic<VAtlasPool>(true);
            AddLogic<VPrefabPool>(true);
            AddLogic<VEffectPool>(true);
            AddLogic<VUIEffectPool>(true);
        }

        protected override bool AddLogic(VLogic logic, bool replaceParent = true)
        {
            // A pool is driven each update only after the base class has accepted it.
            if (base.AddLogic(logic, replaceParent))
            {
                AddToDirveList(logic);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取指定类型的池子
        /// </summary>
        public T GetPool<T>() where T : VNoneInstancePool, new()
        {
            return GetLogic<T>();
        }
        /// <summary>
        /// 获取指定类型的池子
        /// </summary>
        public VNoneInstancePool GetPool(Type t)
        {
            // Returns null when the logic is not a VNoneInstancePool.
            return GetLogic(t) as VNoneInstancePool;
        }
    }
}
