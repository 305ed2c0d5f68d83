namespace Dalmevia
{
    using System;
    using System.Text;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.Networking;

    public abstract class VAssetsCacheState : VGameState
    {
        protected static uint _pre_manifest_version_code = 0;

        protected bool _hasNewAssetCache = false;

        private VTimer _reCacheTimer;
        protected bool _isFullAsset = true;
        public VAssetsCacheState(VGameMachine machine) : base(machine)
        {

        }

        public static bool preFullAssetsIsRemote
        {
            get
            {
                if (_preFullAssetsIsRemote == -1)
                {
                    _preFullAssetsIsRemote = PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString(),0);
                }
                return _preFullAssetsIsRemote > 0;
            }
        } 
        private static int _preFullAssetsIsRemote = -1;

        protected virtual string _assets_root
        {
            get
            {
                return string.Empty;
            }
        }
        protected virtual bool _force_full_asset
        {
            get
            {
                return false;
            }
        }

        protected virtual int _retry_max_count
        {
            get
            {
                return 3;
            }
        }

        public string currentCheckStateDes
        {
            get
            {
                return _currentCheckStateDes;
            }
        }
        public override float progress
        {
            get
            {
                if (_currentCheckTotalProgress != 0)
                {
                    switch(_checkState)
                    {
                        case ECheckState.CachingManifest:
                            return progressStart + progressTotal * (_fixedProgress + 0.1f * ((_currentCheckLoadedProgress + _currentCheckInLoadingProgress) / _currentCheckTotalProgress));
                        case ECheckState.CachingAssets:
                            return progressStart + progressTotal * ( _fixedProgress + 0.8f * ((_currentCheckLoadedProgress + _currentCheckInLoadingProgress) / _currentCheckTotalProgress));
                    }
                }
                return progressStart + progressTotal * _fixedProgress;
            }
        }
        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            if(base.DoEnter(preState, stateArgs))
            {
                _preFullAssetsIsRemote = PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString(), 0);
                _fixedProgress = 0;
                _isFullAsset = true;
                _hasNewAssetCache = false;
                CacheManifest();
                _enterStartDTime = DateTime.UtcNow;
                return true;
            }    
            return false;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
            while (_waitingCacheList.Count != 0 && _inCachingList.Count < VEntry.instance.config.www_max_num)
            {
                _tempCacheUnit = _waitingCacheList[0];
                if (_tempCacheUnit.cacheCount < _retry_max_count)
                {
                    _tempCacheUnit.DoCahe();
                    if (V.logEnable)
                    {
                        Debug.Log(GetType().ToString() + "> 开始缓存资源 " + _tempCacheUnit.url + " hash128 " + _tempCacheUnit.hash128 + " 是否重新缓存 " + !Caching.IsVersionCached(_tempCacheUnit.url, _tempCacheUnit.hash128));
                    }
                    _inCachingList.Add(_tempCacheUnit);
                }
                else
                {
                    _isFullAsset = false;
                    if (V.GameConfig<VConfig>().show_log)
                    {
                        Debug.LogWarning(GetType().ToString() + " " + _tempCacheUnit.url + " 一直缓存失败,放弃……");
                    }
                }
                _waitingCacheList.RemoveAt(0);
            }

            _currentCheckInLoadingProgress = 0;

            for (int index = 0, count = _inCachingList.Count; index < count; ++index)
            {
                _tempCacheUnit = _inCachingList[index];
                if (_tempCacheUnit.isDone)
                {
                    if(_tempCacheUnit.HasBundle())
                    {
                        switch (_checkState)
                        {
                            case ECheckState.CachingManifest:
                                {
                                    _tempMainfest = _tempCacheUnit.GetAsset<AssetBundleManifest>();
                                    if(null == _tempMainfest)
                                    {
                                        Debug.LogError(GetType() + "> " + _tempCacheUnit.project + " 加载不到 AssetBundleManifest……");
                                    }
                                    _project2MainfestDict.Add(_tempCacheUnit.project, _tempMainfest);
                                }
                                break;
                            case ECheckState.CachingAssets:
                                break;
                        }
                    }
                    else
                    {
                        Debug.LogError(GetType() + "> 重新加载 " + _tempCacheUnit.bundleName);
                        _waitingCacheList.Add(_tempCacheUnit);
                        ++_currentCheckTotalProgress;
                    }
                    _tempCacheUnit.Dispose();
                    _inCachingList.RemoveAt(index);
                    --index;
                    --count;
                    ++_currentCheckLoadedProgress;
                }
                else
                {
                    _currentCheckInLoadingProgress += _tempCacheUnit.progress;
                }
            }



            switch (_checkState)
            {
                case ECheckState.CachingManifest:
                    if(_inCachingList.Count == 0 && _waitingCacheList.Count == 0)
                    {
                        _fixedProgress = 0.2f;
                        CacheAssets();
                    }
                    break;
                case ECheckState.CachingAssets:
                    if (_inCachingList.Count == 0 && _waitingCacheList.Count == 0)
                    {
                        _fixedProgress = 1;
                        if (_isFullAsset)
                        {
                            bool remote = _assets_root.Contains("http");
                            if (remote || !preFullAssetsIsRemote)
                            {
                                PlayerPrefs.SetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString(), remote ? 1 : 0);
                                PlayerPrefs.SetInt(EPlayerPrefs.Valid_full_manifest_version_code.ToString(), (int)_pre_manifest_version_code);
                                PlayerPrefs.Save();
                                _preFullAssetsIsRemote = remote ? 1 : 0;
                                Debug.Log(GetType().ToString() + "> 保存游戏使用的 Manifest version code " + (int)_pre_manifest_version_code);
                            }
                        }
                        else
                        {
                            Debug.LogWarning(GetType().ToString() + "> " + _assets_root +" 没有缓存到完整的可用资源系统……");
                        }
                        _checkState = ECheckState.Complete;
                        _phase = EStatePhase.Complete;
                        Debug.Log(GetType().ToString()+ " 消耗时间:" + (DateTime.UtcNow - _enterStartDTime).TotalMilliseconds + " 毫秒!");
                    }
                    break;
            }
        }

        public override bool DoLeave(VState nextState)
        {
            if(_checkState != ECheckState.Complete)
            {
                return false;
            }
            return base.DoLeave(nextState);
        }

        #region 缓存是否完成检查
        private ECheckState _checkState;
        private float _fixedProgress = 0;

        /// <summary>
        /// 当前检查阶段总数进度
        /// </summary>
        private float _currentCheckTotalProgress = 0;

        /// <summary>
        /// 当前检查阶段读取进度
        /// </summary>
        private float _currentCheckLoadedProgress = 0;

        /// <summary>
        /// 当前检查阶段加载中的进度
        /// </summary>
        private float _currentCheckInLoadingProgress = 0;

        private DateTime _enterStartDTime;
        private AssetBundleManifest _tempMainfest;
        private CacheUnit _tempCacheUnit;

        private string _currentCheckStateDes = "开始验证资源信息……";

        private List<CacheUnit> _waitingCacheList = new List<CacheUnit>();
        private List<CacheUnit> _inCachingList = new List<CacheUnit>();

        private Dictionary<EProject, AssetBundleManifest> _project2MainfestDict = new Dictionary<EProject, AssetBundleManifest>();
        void CacheManifest()
        {
            _pre_manifest_version_code = (uint)PlayerPrefs.GetInt(EPlayerPrefs.Pre_manifest_version_code.ToString(),0);
            ++_pre_manifest_version_code;
            PlayerPrefs.SetInt(EPlayerPrefs.Pre_manifest_version_code.ToString(), (int)_pre_manifest_version_code);

            _currentCheckStateDes = "正在读取Mainfest……";
            _project2MainfestDict.Clear();
            _currentCheckTotalProgress = 0;
            _currentCheckLoadedProgress = 0;
            _currentCheckInLoadingProgress = 0;
            CacheUnit tempUnit;
            var enumerator = VMainfestPool.project2manifestPath.GetEnumerator();
            {
                string manifestFilePath = string.Empty;
                while (enumerator.MoveNext())
                {
                    manifestFilePath = _assets_root + enumerator.Current.Value;
                    if (manifestFilePath.Contains("http"))
                    {
                        manifestFilePath = Uri.EscapeUriString(manifestFilePath);
                    }

                    tempUnit = new CacheUnit(enumerator.Current.Key, "AssetBundleManifest", VTools.GetAssetPathPrefix(enumerator.Current.Key), manifestFilePath, new Hash128(_pre_manifest_version_code,0,0,0));
                    _waitingCacheList.Add(tempUnit);
                }
            }
            _currentCheckTotalProgress = _waitingCacheList.Count;
            _checkState = ECheckState.CachingManifest;
        }

        private void CacheAssets()
        {
            _currentCheckStateDes = "正在缓存资源……";
            _currentCheckTotalProgress = 0;
            _currentCheckLoadedProgress = 0;
            _currentCheckInLoadingProgress = 0;

            CacheUnit tempUnit;
            Hash128 tempHash128;
            string tempUrl;
            string[] tempBundleNamesArray;

            var enumerator = _project2MainfestDict.GetEnumerator();
            StringBuilder builder;
            bool remote = _assets_root.Contains("http");
            while (enumerator.MoveNext())
            {
                if (null != enumerator.Current.Value)
                {
                    tempBundleNamesArray = enumerator.Current.Value.GetAllAssetBundles();
                    foreach (var name in tempBundleNamesArray)
                    {
                        tempHash128 = enumerator.Current.Value.GetAssetBundleHash(name);
                        builder = new StringBuilder(_assets_root);
                        builder.Append(VTools.GetAssetPathPrefix(enumerator.Current.Key));
                        builder.Append("/");
                        builder.Append(name);
                        tempUrl = builder.ToString();
                        if(remote)
                        {
                            tempUrl = Uri.EscapeUriString(tempUrl);
                        }
                        if (!Caching.IsVersionCached(tempUrl, tempHash128))
                        {
                            _hasNewAssetCache = true;

                            tempUnit = new CacheUnit(enumerator.Current.Key, System.IO.Path.GetFileNameWithoutExtension(name), name, tempUrl, tempHash128);
                            _waitingCacheList.Add(tempUnit);
                        }
                    }
                }
                else
                {
                    Debug.LogError(GetType().ToString() + "> 缺少 " + enumerator.Current.Key.ToString() + " 工程的AssetBundleManifest……");
                }
            }
            _currentCheckTotalProgress = _waitingCacheList.Count;
            _checkState = ECheckState.CachingAssets;
        }

        class CacheUnit
        {
            public EProject project;
            public string assetName;
            public string bundleName;
            public string url;
            public Hash128 hash128;
           
            public UnityWebRequest webRequest;

            public int cacheCount = 0;
            private AssetBundle _bundle;

            public CacheUnit(EProject prj, string assetName, string bundleName, string url, Hash128 hash128 = default(Hash128))
            {
                project = prj;
                this.assetName = assetName;
                this.bundleName = bundleName;
                this.url = url;
                this.hash128 = hash128;
            }
            public void DoCahe()
            {
                if (null == webRequest)
                {
                    ++cacheCount;
                    webRequest = UnityWebRequest.GetAssetBundle(this.url, this.hash128, 0);
                    if(url.Contains("http"))
                    {
                        // The timeout bounds the whole download, so it leaves time for a full
                        // bundle on an ordinary connection.
                        webRequest.timeout = 30;
                    }
                    webRequest.SendWebRequest();
                }
            }
            public float progress
            {
                get
                {
                    if (null != this.webRequest)
                    {
                        return Mathf.Clamp01(this.webRequest.downloadProgress);
                    }
                    return 0;
                }
            }
            public bool isDone
            {
                get
                {
                    if (null != this.webRequest)
                    {
                        return this.webRequest.isDone;
                    }
                    return false;
                }
            }

            public bool HasBundle()
            {
                if(null != _bundle)
                {
                    return true;
                }

                if (null != webRequest && webRequest.isDone)
                {
                    if(string.IsNullOrEmpty(webRequest.error))
                    {
                        _bundle = DownloadHandlerAssetBundle.GetContent(webRequest);
                    }
                    else
                    {
                        Debug.LogError(GetType() + "> 加载资源 url " + url+ " error " + webRequest.error);
                    }
                }
                return null != _bundle;
            }
            public T GetAsset<T>() where T :UnityEngine.Object
            {
                if(HasBundle())
                {
                    return _bundle.LoadAsset<T>(assetName);
                }
                return null;
            }

            public void Dispose()
            {
                if(null != _bundle)
                {
                    _bundle.Unload(false);
                }
                _bundle = null;

                if (null != webRequest)
                {
                    if (string.IsNullOrEmpty(webRequest.error))
                    {
                        webRequest.Dispose();
                    }
                    else
                    {
                        webRequest.Abort();
                    }
                }
                webRequest = null;
            }
        }

        enum ECheckState
        {
            CachingManifest,
            CachingAssets,
            Complete,
        }
        #endregion
    }
}
