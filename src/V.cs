/*
 * Gives static shortcuts to the framework objects owned by VEntry.instance: the game state
 * machine, config, IAP instance and modules. Each module accessor keeps a static reference and
 * fetches it again through GetModule when it is null or reports isDestroyed. The generic and
 * non-generic accessors of a module share one cache field. The pool, panel, message-handle and
 * sheet-data helpers go through these cached modules. The two scene helpers enter VLoadingState
 * with different starting progress.
 */
using Dalmevia;
using UnityEngine;
using DG.Tweening;
using System;

public static class V
{

    /// <summary>
    /// Gates the informational logs in VUnityIAP; error logs there ignore it.
    /// </summary>
    public static bool logEnable = true;

    #region 框架入口

    /// <summary>
    /// The as cast returns null when the running state machine is not a T.
    /// </summary>
    public static T GameMachine<T>() where T : VGameMachine//状态机实例对象
    {
        return VEntry.instance.gameMachine as T;
    }

    public static VGameMachine GameMachine()
    {
        return VEntry.instance.gameMachine;
    }

    public static T GameConfig<T>() where T : VConfig//游戏配置项实例对象
    {
        return VEntry.instance.config as T;
    }

    public static VConfig GameConfig()
    {
        return VEntry.instance.config;
    }

    //为了保证游戏正常流畅的应用内购买Unity IAP插件,禁止销毁IAP实例对象
    public static T IAP<T>() where T : VUnityIAP //Unity IAP实例对象
    {
        return VEntry.instance.iap as T;
    }

    //为了保证游戏正常流畅的应用内购买Unity IAP插件,禁止销毁IAP实例对象
    public static VUnityIAP IAP()
    {
        return VEntry.instance.iap;
    }

    //为了提高逻辑效率适当对框架模块做了缓存处理,但是开放出去之后可能会被其他代码销毁,这里需要做对应处理

    //加载器,对各种加载器的封装管理器
    private static VLoadModule _loadModule;
    /// <summary>
    /// If a cached module has been destroyed, the next call fetches a fresh one, so callers should
    /// call this each time and not store the result.
    /// </summary>
    public static VLoadModule LoadModule()
    {
        if ((_loadModule == null) || (_loadModule.isDestroyed))
        {
            _loadModule = VEntry.instance.GetModule<VLoadModule>();
        }
        return _loadModule;
    }
    //回调模块
    private static VCallBackModule _callBackModule;
    public static VCallBackModule CallBackModule()
    {
        if ((_callBackModule == null) || (_callBackModule.isDestroyed))
        {
            _callBackModule = VEntry.instance.GetModule<VCallBackModule>();
        }
        return _callBackModule;
    }
    //音频模块
    private static VAudioModule _audioModule;
    public static VAudioModule AudioModule()
    {
        if ((_audioModule == null) || (_audioModule.isDestroyed))
        {
            _audioModule = VEntry.instance.GetModule<VAudioModule>();
        }
        return _audioModule;
    }
    //缓存池模块
    private static VPoolModule _poolModule;
    /// <summary>
    /// Shares _poolModule with PoolModule(); a live cached instance is not fetched again for a
    /// different T, and the cast then yields null unless that instance is a T.
    /// </summary>
    public static T PoolModule<T>() where T : VPoolModule, new()
    {
        if ((_poolModule == null) || (_poolModule.isDestroyed))
        {
            _poolModule = VEntry.instance.GetModule<T>();
        }
        return _poolModule as T;
    }

    public static VPoolModule PoolModule()
    {
        if ((_poolModule == null) || (_poolModule.isDestroyed))
        {
            _poolModule = VEntry.instance.GetModule<VPoolModule>();
        }
        return _poolModule;
    }
    //UI模块
    private static VUIModule _uiModule;
    /// <summary>
    /// Same shared-cache rule as PoolModule&lt;T&gt;: _uiModule is reused for any T while alive.
    /// </summary>
    public static T UIModule<T>() where T : VUIModule, new()
    {
        if ((_uiModule == null) || (_uiModule.isDestroyed))
        {
            _uiModule = VEntry.instance.GetModule<T>();
        }
        return _uiModule as T;
    }

    public static VUIModule UIModule()
    {
        if ((_uiModule == null) || (_uiModule.isDestroyed))
        {
            _uiModule = VEntry.instance.GetModule<VUIModule>();
        }
        return _uiModule;
    }
    //场景模块
    private static VSceneModule _sceneModule;
    /// <summary>
    /// Shares _sceneModule with the non-generic SceneMudule(), with the same cast rule.
    /// </summary>
    public static T SceneMudule<T>() where T : VSceneModule, new()
    {
        if ((_sceneModule == null) || (_sceneModule.isDestroyed))
        {
            _sceneModule = VEntry.instance.GetModule<T>();
        }
        return _sceneModule as T;
    }

    public static VSceneModule SceneMudule()
    {
        if ((_sceneModule == null) || (_sceneModule.isDestroyed))
        {
            _sceneModule = VEntry.instance.GetModule<VSceneModule>();
        }
        return _sceneModule;
    }

    //场景加载器模块
    private static VSceneLoadModule _sceneLoaderModule;
    public static T SceneLoaderModule<T>() where T : VSceneLoadModule, new()
    {
        if ((_sceneLoaderModule == null) || (_sceneLoaderModule.isDestroyed))
        {
            _sceneLoaderModule = VEntry.instance.GetModule<T>();
        }
        return _sceneLoaderModule as T;
    }

    public static VSceneLoadModule SceneLoaderModule()
    {
        if ((_sceneLoaderModule == null) || (_sceneLoaderModule.isDestroyed))
        {
            _sceneLoaderModule = VEntry.instance.GetModule<VSceneLoadModule>();
        }
        return _sceneLoaderModule;
    }

    //消息管理模块
    private static VMsgHandleModule _msgHandleModule;
    public static T MsgHandleModule<T>() where T : VMsgHandleModule, new()
    {
        if ((_msgHandleModule == null) || (_msgHandleModule.isDestroyed))
        {
            _msgHandleModule = VEntry.instance.GetModule<T>();
        }
        return _msgHandleModule as T;
    }

    public static VMsgHandleModule MsgHandleModule()
    {
        if ((_msgHandleModule == null) || (_msgHandleModule.isDestroyed))
        {
            _msgHandleModule = VEntry.instance.GetModule<VMsgHandleModule>();
        }
        return _msgHandleModule;
    }

    //存储模块
    private static VArchiveModule _dataModule;
    /// <summary>
    /// Backed by _dataModule, which the non-generic ArchiveModule() shares.
    /// </summary>
    public static T ArchiveModule<T>() where T : VArchiveModule, new()
    {
        if ((_dataModule == null) || (_dataModule.isDestroyed))
        {
            _dataModule = VEntry.instance.GetModule<T>();
        }
        return _dataModule as T;
    }
    public static VArchiveModule ArchiveModule()
    {
        if ((_dataModule == null) || (_dataModule.isDestroyed))
        {
            _dataModule = VEntry.instance.GetModule<VArchiveModule>();
        }
        return _dataModule;
    }


    //特定模块的便捷获取方式

    public static T Pool<T>() where T : VNoneInstancePool, new()
    {
        // Goes through the non-generic pool accessor, while Pool(Type) uses
        // PoolModule<VPoolModule>(); both read the same cache.
        return PoolModule().GetPool<T>();
    }

    public static VNoneInstancePool Pool(Type t)
    {
        return PoolModule<VPoolModule>().GetPool(t);
    }

    public static T Module<T>() where T : VModule, new()
    {
        // Calls GetModule directly on each use, with none of the static caches.
        return VEntry.instance.GetModule<T>();
    }

    public static T Panel<T>() where T : VPanel, new()
    {
        return UIModule<VUIModule>().GetPanel<T>();
    }
    public static VPanel Panel(Type t)
    {
        return UIModule<VUIModule>().GetPanel(t);
    }

    public static T MsgHandle<T>() where T : VMsgHandle, new()
    {
        return MsgHandleModule<VMsgHandleModule>().GetMsgHandle<T>();
    }
    public static VMsgHandle MsgHandle(Type t)
    {
        return MsgHandleModule<VMsgHandleModule>().GetMsgHandle(t);
    }

    /// <summary>
    /// 获取Xlsx数据
    /// </summary>
    public static T SheetData<T>(string xlsxName = "") where T : class
    {
        // Goes through the sheet-data pool; xlsxName is passed through unchanged.
        return V.Pool<VSheetDataPool>().GetSheet<T>(xlsxName);
    }
    #endregion

    #region 工具方法


    public static void Loading2Scene(VSceneLoader loader, VScene scene, string sceneBundlePath, Action<bool> cb, params object[] args)
    {
        // Enters the loading state only in the panel-open callback, so the panel exists before
        // loading starts; starting progress is 0.
        UIModule<VUIModule>().OpenPanel<VOtherLoadingPanel>(false, delegate (VPanel obj)
        {
            GameMachine().Enter<VLoadingState>(new LoadingStateArgs(loader, scene, sceneBundlePath, cb, 0, 1, args));
        });
    }


    public static void Launch2Scene(VSceneLoader loader, VScene scene, string sceneBundlePath, Action<bool> cb, params object[] args)
    {
        // Starts progress at the sum of the pack, CDN and launch-loader progress totals, where
        // Loading2Scene starts from 0.
        float launchAssetStrs = VEntry.instance.packAssetProgressTotal + VEntry.instance.cdnAssetProgressTotal + VEntry.instance.launchLoaderProgressTotal;
        GameMachine().Enter<VLoadingState>(new LoadingStateArgs(loader, scene, sceneBundlePath, cb, launchAssetStrs, 1, args));
    }

    #endregion
}
