/*
 * Loads AssetBundles through UnityWebRequest with a throttled, frame-driven state machine; all
 * queues and lookups are static. LoadBundle builds a VLoader and resolves its URL. Paths that are
 * invalid, that failed three times or that gave no bundle skip straight to completion, and so do
 * paths already held with usable content. A loader for a bundle already queued or in flight waits
 * in a side list. DoUpdate runs every other frame. It moves loaders whose dependencies are done
 * into the active list, up to the configured maximum, and steps each through READY, LOADING,
 * LOAD_BUNDLE, LOAD_ASSET and LOAD_COMPLETED. On completion a loader is kept as cached or
 * dependency content, its callback runs, waiters are served, and any other bundle is unloaded.
 * Dependency bundles are unloaded one second after loading goes idle.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Dalmevia
{
	public class VBundleInfo 
	{
		public VBundleInfo(string bundleName_, Hash128 hash128_, VBundleInfo parent_ = null)
		{
			bundleName = bundleName_;
			hash128 = hash128_;
			parentBundle = parent_;
		}

		public string bundleName;

		public Hash128 hash128;

		public string shortPath;

		public bool loadComplete;

		public VBundleInfo parentBundle;

		public List<VBundleInfo> directDependBundles = new List<VBundleInfo>();

		/// <summary>
		/// True only when every direct dependency has finished; an empty dependency list gives
		/// true.
		/// </summary>
		public bool canLoad
		{
			get 
			{ 
				foreach (var bundleInfo in directDependBundles)
				{
					if (!bundleInfo.loadComplete)
					{
						return false;
					}
				}

				return true;
			}
		}
	}

	public class VLoader 
	{
		public VBundleInfo bundleInfo;

		public string fullPath;

        public string urlFullPath;

		public Action<string, Object> loadBack;

		public EBundleLoaderPhase loadState;

		public Object unityObject;

		public float progress;

		/// <summary>
		/// Counts failed downloads; at 3 the path is given up on.
		/// </summary>
		public byte failCount;

		public UnityWebRequest www;

		public AssetBundle bundle;

	    public bool asDepend;

		public bool requestAsset;

		public bool cacheBundle;
		
		public float downloadStartTime;

		/// <summary>
		/// Works only when an asset is wanted, a bundle is present and no object is held yet. A
		/// bundle name with an extension loads the asset named by the file name alone; for example
		/// "ui/panel.prefab" loads "panel". Otherwise the first of all assets is taken. Returns
		/// whether an object is now held.
		/// </summary>
		public bool LoadBundleAsset()
		{
			if (requestAsset && bundle != null && unityObject == null)
			{
				if (Path.HasExtension(bundle.name))
				{
					unityObject = bundle.LoadAsset(Path.GetFileNameWithoutExtension(bundle.name));
				} 
				else 
				{
					Object[] objects = bundle.LoadAllAssets();
					if (objects != null && objects.Length != 0)
					{
						unityObject = objects[0];
					}
					else 
					{
						Debug.LogError("资源包: " + bundle.name + " 不包含任何资源!");
					}
				}
			}

			return unityObject != null;
		}
	}

	public class VLoadModule : VModule
	{
		/// <summary>
		/// Active loaders, pending loaders whose dependencies may not be done, and loaders waiting
		/// on an identical bundle already queued or in flight.
		/// </summary>
		private static List<VLoader> _inLoadingLoaderQueue = new List<VLoader>();
		private static List<VLoader> _needLoadingLoaderQueue = new List<VLoader>();
		private static List<VLoader> _waitBundleLoaderUnits = new List<VLoader>();

		/// <summary>
		/// Paths that failed 3 downloads; later LoadBundle calls for them complete at once without
		/// a download.
		/// </summary>
		private static List<string> _netErrorAssetPathList = new List<string>();
		/// <summary>
		/// Despite the name, this holds paths whose download succeeded but produced no AssetBundle,
		/// so later requests for them also skip the download.
		/// </summary>
		private static List<string> _canLoadBundlePathList = new List<string>();

		/// <summary>
		/// Loaded bundles kept as dependencies are unloaded in bulk once loading is idle; cached
		/// ones stay until UnLoadCacheBundle.
		/// </summary>
		private static Dictionary<string, VLoader> _path2DependBundle = new Dictionary<string, VLoader>();
		private static Dictionary<string, VLoader> _path2CacheBundle  = new Dictionary<string, VLoader>();

        private static VTimer _waitClearDependTimer;

        public void LoadBundle(VBundleInfo bundleInfo, 
                               Action<string, Object> loadCallBack,
                               bool asDepend = false,
                               bool requestAsset = true,
                               bool cacheBundle = false)
        {
            // Shader bundles are always kept in the cache.
            if (!cacheBundle && bundleInfo.shortPath.Contains(".shader"))
            {
                cacheBundle = true;
            }

			VLoader loader = new VLoader();
			if (VAssetsCacheState.preFullAssetsIsRemote)
            {
                loader.fullPath = VEntry.instance.config.server_asset_root_path + bundleInfo.shortPath;
            } 
			else 
			{
                loader.fullPath = loader.urlFullPath = VEntry.instance.config.pack_asset_root_path + bundleInfo.shortPath;
            }

            // Only URLs containing "http" are escaped; local paths are used as given.
            if (loader.fullPath.Contains("http"))
            {
                loader.urlFullPath = Uri.EscapeUriString(loader.fullPath);
            }
            else
            {
                loader.urlFullPath = loader.fullPath;
            }
            loader.bundleInfo = bundleInfo;
			loader.loadBack = loadCallBack;
			loader.progress = 0f;
	        loader.failCount = 0;
	        loader.asDepend = asDepend;
			loader.requestAsset = requestAsset;
			loader.cacheBundle = cacheBundle;

		    // These three cases mark the loader complete without a download. It still goes through
		    // the queue, so its callback fires from DoUpdate with a null object unless one was
		    // found.
		    if (!V.Pool<VMainfestPool>().IsValidShortPath(bundleInfo.shortPath))
		    {
			    loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
			} 
			else if (_netErrorAssetPathList.Contains(bundleInfo.shortPath))
		    {
			    loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
			}
			else if (_canLoadBundlePathList.Contains(bundleInfo.shortPath))
		    {
			    loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
			}

			//如果已经加载完成
			if (loader.loadState != EBundleLoaderPhase.LOAD_COMPLETED)
			{
				VLoader loaderInCache = GetCacheBundle(loader.bundleInfo.shortPath);
				if (loaderInCache != null)
				{
					// Reuse needs a held object or bundle when an asset is requested, and a bundle
					// when it is not.
					if ((requestAsset && (loaderInCache.unityObject != null || loaderInCache.bundle != null))
						|| (!requestAsset && loaderInCache.bundle != null))
					{
						loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
						loader.cacheBundle = true;
						loader.bundle = loaderInCache.bundle;
						loader.unityObject = loaderInCache.unityObject;
						loader.LoadBundleAsset();
					}
				}
			}

			if (loader.loadState != EBundleLoaderPhase.LOAD_COMPLETED)
			{
				VLoader loaderInDepend = GetDependBundle(loader.bundleInfo.shortPath);
				if (loaderInDepend != null)
				{
					if ((requestAsset && (loaderInDepend.unityObject != null || loaderInDepend.bundle != null))
						|| (!requestAsset && loaderInDepend.bundle != null))
					{
						loader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
						loader.asDepend = true;
						loader.bundle = loaderInDepend.bundle;
						loader.unityObject = loaderInDepend.unityObject;
						loader.LoadBundleAsset();
						//如果是缓存资源的话,此时需要从依赖列表中删除,添加到缓存列表中
						if (cacheBundle)
						{
							// The shared loader moves from the dependency table to the cache so
							// ClearDependBundleList will not unload a bundle the caller asked to
							// keep.
							_path2DependBundle.Remove(loaderInDepend.bundleInfo.shortPath);
							_path2CacheBundle.Add(loaderInDepend.bundleInfo.shortPath, loaderInDepend);
						}
					}
				}
			}

			// Finished loaders always join the pending list so their callback runs on the next
			// pass. A bundle already pending or active parks the new loader until CheckWaitList
			// serves it.
			if (loader.loadState == EBundleLoaderPhase.LOAD_COMPLETED || !IsSameAssetInLoading(bundleInfo.shortPath))
            {
                _needLoadingLoaderQueue.Add(loader);
            }
            else
            {
                _waitBundleLoaderUnits.Add(loader);
            }

			if (V.SceneLoaderModule().currentLoader != null)
			{
				V.SceneLoaderModule().currentLoader.AddListenerTarget(loader);
			}
		}

		#region update

		private VLoader updateLoader;

		public override void DoUpdate()
		{
			base.DoUpdate();

			// All queue work runs only on even frames.
			if (UnityEngine.Time.frameCount % 2 == 0)
			{
				//1,首先添加需要进行加载的单元
				if (_inLoadingLoaderQueue.Count < VEntry.instance.config.www_max_num)
				{
					for (int i = 0, count = _needLoadingLoaderQueue.Count; i < count; i++)
					{
						if (_needLoadingLoaderQueue[i].bundleInfo.canLoad)
						{
							_inLoadingLoaderQueue.Add(_needLoadingLoaderQueue[i]);
							// Removing at i and stepping i and count back keeps the scan aligned.
							// Loaders with unfinished dependencies stay pending in their original
							// order.
							_needLoadingLoaderQueue.RemoveAt(i);

							i--;
							count--;

							//数量已经满足情况,不添加
							if (_inLoadingLoaderQueue.Count >= VEntry.instance.config.www_max_num)
							{
								break;
							}
						}
					}
				}

				//2, 更新资源队列
				for (int i = 0, count = _inLoadingLoaderQueue.Count; i < count; i++)
				{
					updateLoader = _inLoadingLoaderQueue[i];

					if (updateLoader == null)
					{
						_inLoadingLoaderQueue.RemoveAt(i);
						i--;
						count--;

						continue;
					}

					switch (updateLoader.loadState)
					{
						case EBundleLoaderPhase.READY:
                            // The bundle hash lets Unity's cache serve a matching version; a CRC
                            // of 0 skips the CRC check.
                            updateLoader.www = UnityWebRequest.GetAssetBundle(updateLoader.urlFullPath, updateLoader.bundleInfo.hash128, 0);
                            updateLoader.progress = 0f;
                            updateLoader.www.SendWebRequest();

                            updateLoader.downloadStartTime = UnityEngine.Time.time;
                        
							updateLoader.loadState = EBundleLoaderPhase.LOADING;
							break;
						case EBundleLoaderPhase.LOADING:
							// Download progress is scaled into 0 to 0.9, leaving 1 for completion
							// or final failure.
							float newProgress = Mathf.Clamp01(updateLoader.www.downloadProgress) * 0.9f;
							if (newProgress > updateLoader.progress)
							{
								// Any rise in progress restarts the stall timer used by the
								// timeout below.
								updateLoader.downloadStartTime = UnityEngine.Time.time;
							}
							updateLoader.progress = newProgress;

							// Remote downloads are aborted after 3 seconds with no progress; local
							// loads have no timeout.
							if (!updateLoader.www.isDone && updateLoader.urlFullPath.Contains("http")
								&& UnityEngine.Time.time - updateLoader.downloadStartTime > 3f)
							{
								updateLoader.www.Abort();
							}

							if (updateLoader.www.isDone)
							{
								if (string.IsNullOrEmpty(updateLoader.www.error))
								{
									updateLoader.loadState = EBundleLoaderPhase.LOAD_BUNDLE;
								}
								else 
								{
									// A failure below 3 sends the loader back to READY, so it
									// retries on the next pass. The third failure records the path
									// and completes with no content.
									++updateLoader.failCount;

									if (updateLoader.failCount >= 3)
									{
										//失败次数过多
										if (!_netErrorAssetPathList.Contains(updateLoader.bundleInfo.shortPath))
										{
											_netErrorAssetPathList.Add(updateLoader.bundleInfo.shortPath);
										}
										Debug.LogError("加载资源出错 error: " + updateLoader.www.error + ", 资源包 full path:" 
														+ updateLoader.fullPath + ",hash:" + updateLoader.bundleInfo.hash128.ToString());

										updateLoader.progress = 1f;
										updateLoader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
									}
									else 
									{
										updateLoader.loadState = EBundleLoaderPhase.READY;
									}

									// The request is disposed on both the retry and the give-up
									// branch.
									updateLoader.www.Dispose();
									updateLoader.www = null;
								}
							}
							break;
						case EBundleLoaderPhase.LOAD_BUNDLE:
							updateLoader.bundle = DownloadHandlerAssetBundle.GetContent(updateLoader.www);

							updateLoader.www.Dispose();
							updateLoader.www = null;

							// A missing bundle still moves on to LOAD_ASSET, where LoadBundleAsset
							// does nothing.
							if (updateLoader.bundle == null && !_canLoadBundlePathList.Contains(updateLoader.bundleInfo.shortPath))
							{
								_canLoadBundlePathList.Add(updateLoader.bundleInfo.shortPath);
							}

							if (updateLoader.bundle == null)
							{
								Debug.LogError("资源包:" + updateLoader.bundleInfo.shortPath + " 加载完成,但是并没有 AssetBundle !!");
							}

							updateLoader.loadState = EBundleLoaderPhase.LOAD_ASSET;
							break;
						case EBundleLoaderPhase.LOAD_ASSET:
							updateLoader.LoadBundleAsset();
							updateLoader.loadState = EBundleLoaderPhase.LOAD_COMPLETED;
							break;
						case EBundleLoaderPhase.LOAD_COMPLETED:
							//如果是缓存资源的话,添加到缓存列表
							if (updateLoader.cacheBundle)
							{
								// Checked first because Dictionary.Add throws on an existing key.
								if (GetCacheBundle(updateLoader.bundleInfo.shortPath) == null)
								{
									_path2CacheBundle.Add(updateLoader.bundleInfo.shortPath, updateLoader);
								}
							}
                            else if (updateLoader.asDepend)//如果是依赖资源,添加到依赖资源列表
							{
                                if (GetDependBundle(updateLoader.bundleInfo.shortPath) == null)
                                    _path2DependBundle.Add(updateLoader.bundleInfo.shortPath, updateLoader);
							}

							// Marking the shared bundle info complete lets loaders that depend on
							// it pass canLoad.
							updateLoader.bundleInfo.loadComplete = true;
							//加载完成
							if (updateLoader.loadBack != null)
							{
								updateLoader.loadBack(updateLoader.bundleInfo.shortPath, updateLoader.unityObject);
							}

							// Waiters are served before the unload below, so they can still read
							// assets from the bundle. CheckWaitList may also promote this loader
							// to cached or dependency, which keeps the bundle loaded.
							CheckWaitList(updateLoader);

							//如果不是缓存和依赖资源,那么reload卸载
							if (updateLoader.bundle != null && GetCacheBundle(updateLoader.bundleInfo.shortPath) == null && GetDependBundle(updateLoader.bundleInfo.shortPath) == null)
							{
								// Unload(false) frees the bundle but keeps objects already loaded
								// from it.
								updateLoader.bundle.Unload(false);
								updateLoader.bundle = null;
							}

							updateLoader.progress = 1f;
							_inLoadingLoaderQueue.RemoveAt(i);
							i--;
							count--;
							break;
						default:
							break;
					}
				}

				// Dependency cleanup starts only when both queues are empty and the game is not in
				// VLoadingState.
				if (_inLoadingLoaderQueue.Count == 0 
                    && _needLoadingLoaderQueue.Count == 0 
                    && !VEntry.instance.gameMachine.isInState<VLoadingState>())
				{
                    if (_path2DependBundle.Count != 0)//之前存在需要回收的资源,预备清理资源
                    {
                        if (_waitClearDependTimer == null)//执行一个计时器,准备清理
                        {
                            _waitClearDependTimer = new VTimer(-1f);
                            _waitClearDependTimer.SetTimer(1f);//延迟一秒进行处理
                        }
                    }

                    // Once expired, the timer is dropped and every dependency bundle is unloaded.
                    if (_waitClearDependTimer != null && _waitClearDependTimer.IsExpired())//计时器有效
                    {
                        _waitClearDependTimer = null;
                        ClearDependBundleList();
                    }
				}
			}
		}

		#endregion

        /// <summary>
        /// 检查等待列表
        /// </summary>
        /// <param name="info"></param>
        private void CheckWaitList(VLoader info)
        {
            VLoader waitLoader = null;
            // Each waiter for the same bundle first upgrades this loader. A waiter asking for
            // caching moves it into the cache, and a waiter asking for dependency adds it to the
            // dependency table. A waiter asking for an asset makes this loader load one. The
            // waiter then takes the bundle and object, completes, and leaves the wait list without
            // passing through DoUpdate itself.
            for (int i = 0, count = _waitBundleLoaderUnits.Count; i < count; i++)
            {
                waitLoader = _waitBundleLoaderUnits[i];
                if (isSameBundle(waitLoader.bundleInfo.shortPath, info.bundleInfo.shortPath))
                {
                    if (!info.cacheBundle && waitLoader.cacheBundle)
                    {
                        info.cacheBundle = true;
                        //从依赖列表中删除,添加到缓存列表
                        if (GetDependBundle(info.bundleInfo.shortPath) != null)
                        {
                            _path2DependBundle.Remove(GetDependBundle(info.bundleInfo.shortPath).bundleInfo.shortPath);
                        }

                        if (GetCacheBundle(info.bundleInfo.shortPath) == null)
                        {
                            _path2CacheBundle.Add(info.bundleInfo.shortPath, info);
                        }
                    }
                    else if (!info.asDepend && waitLoader.asDepend)
                    {
                        info.asDepend = true;
                        if (GetDependBundle(info.bundleInfo.shortPath) == null)
                        {
                            _path2DependBundle.Add(info.bundleInfo.shortPath, info);
                        }
                    }

					if (!info.requestAsset && waitLoader.requestAsset)
					{
						info.requestAsset = true;
						info.LoadBundleAsset();
					}

					waitLoader.bundle = info.bundle;
					waitLoader.unityObject = info.unityObject;
                    waitLoader.progress = 1f;

					waitLoader.LoadBundleAsset();

					waitLoader.bundleInfo.loadComplete = true;
                    //加载完成
                    if (waitLoader.loadBack != null)
                    {
                        // The callback receives this loader's object, not the waiter's own.
                        waitLoader.loadBack(waitLoader.bundleInfo.shortPath, info.unityObject);
                    }

                    _waitBundleLoaderUnits.RemoveAt(i);
                    i--;
                    count--;
                }
            }
        }

        //需要加载的资源,是否正在加载过程中
        private bool IsSameAssetInLoading(string shortPath)
        {
            // Looks only at the active and pending lists, not at the wait list.
            for (int i = 0, count = _inLoadingLoaderQueue.Count; i < count; i++)
            {
                if (isSameBundle(shortPath, _inLoadingLoaderQueue[i].bundleInfo.shortPath))
                {
                    return true;
                }
            }

            for (int i = 0, count = _needLoadingLoaderQueue.Count; i < count; i++)
            {
                if (isSameBundle(shortPath, _needLoadingLoaderQueue[i].bundleInfo.shortPath))
                {
                    return true;
                }
            }

            return false;
        }

        public void ClearDependBundleList()
        {
            List<string> keyList = new List<string>();

            // Unloading runs first and removal afterwards, because changing a Dictionary while
            // enumerating it throws.
            foreach (KeyValuePair<string, VLoader> pair in _path2DependBundle)
            {
                if (pair.Value.bundle != null)
                {
                    pair.Value.bundle.Unload(false);
                }
                else
                {
                    Debug.LogError("assetbundle has already released,path:" + pair.Key);
                }
                keyList.Add(pair.Key);
            }
            foreach (var path in keyList)
            {
                _path2DependBundle.Remove(path);
            }
        }

        public void UnLoadCacheBundle( string shortPath, bool destroyAsset = true)
        {
			VLoader info = GetCacheBundle(shortPath);
            if (info != null)
            {
                // With destroyAsset true the held asset is destroyed immediately and the bundle
                // unloads its objects too. With false both stay in memory and only the cache entry
                // and bundle are released.
                if (info.unityObject != null && destroyAsset)
                {
					UnityEngine.Object.DestroyImmediate(info.unityObject, true);
                    info.unityObject = null;
                }

                if (info.bundle != null)
                {
                    info.bundle.Unload(destroyAsset);
                    info.bundle = null;
                }

                _path2CacheBundle.Remove(info.bundleInfo.shortPath);
            }
        }

        #region temp program

        //shader 资源包路径可能出现不一样的情况
        public bool isSameBundle(string shortPath1, string shortPath2)
        {
            // Exact match, or both paths contain ".shader" with the same file name, so
            // "shaders/common.shader" and "pack/common.shader" count as one bundle.
            if (shortPath1 == shortPath2)
            {
                return true;
            }
			else if (shortPath1.Contains(".shader") && shortPath2.Contains(".shader"))
            {
                return Path.GetFileName(shortPath1) == Path.GetFileName(shortPath2);
            }

            return false;
        }

        public VLoader GetCacheBundle(string shortPath)
        {
            // A linear scan is used instead of a key lookup because of the shader file-name match;
            // the first match wins.
            var itr = _path2CacheBundle.GetEnumerator();
            while(itr.MoveNext())
            {
                if (isSameBundle(itr.Current.Key, shortPath))
                {
                    return itr.Current.Value;
                }
            }

            return null;
        }

        public VLoader GetDependBundle(string shortPath)
        {
            var itr = _path2DependBundle.GetEnumerator();
            while (itr.MoveNext())
            {
                if (isSameBundle(itr.Current.Key, shortPath))
                {
                    return itr.Current.Value;
                }
            }

            return null;
        }

        #endregion

	}
}
