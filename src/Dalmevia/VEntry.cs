/*
 * Bootstraps the game from a single persistent VEntry and then forwards Unity's per-frame
 * callbacks to a game state machine and to registered modules. Startup runs as a chain: Start, or
 * Update once the launch video ends, loads the local config, then optionally the server config,
 * then Initialize. Initialize registers and initializes modules, builds the state machine, and
 * opens the first loading panel. Its callback then steps through the pack-asset, CDN-asset and
 * loading states. Each state's completion callback enters the next one, ending in the overridable
 * LaunchComplete hook. VDestroy tears everything down so that VLaunchManager can spawn a fresh
 * entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace Dalmevia
{
    public class VEntry : MonoBehaviour
    {
        /// <summary>
        /// Process-wide singleton. Awake sets it and OnDestroy clears it, but OnDestroy only clears
        /// it when the destroyed object is the current instance.
        /// </summary>
        private static VEntry _instance;
        private VGameMachine _gameMachine;
        private VConfig _config;
        private VUnityIAP _iap;
        public bool _playLaunchVideo = true;
        public VLaunchVideo _launchVideoPlayer;
        private bool _dalmevia_start_up = false;
        /// <summary>
        /// Maps each registered module's concrete type to its instance. _typesList holds the same
        /// keys in registration order, and every per-frame loop and GetModule walk that list rather
        /// than the dictionary.
        /// </summary>
        private Dictionary<Type, VModule> _type2ModuleDict = new Dictionary<Type, VModule>();
        private List<Type> _typesList = new List<Type>();

        public static VEntry instance
        {
            get
            {
                return _instance;
            }
        }

        public VGameMachine gameMachine
        {
            get
            {
                return _gameMachine;
            }
        }

        /// <summary>
        /// Lazily built through the overridable CreateConfig. If an override returns null, a plain
        /// VConfig is used instead, so this getter never returns null.
        /// </summary>
        public VConfig config
        {
            get
            {
                if (_config == null)
                {
                    _config = CreateConfig();
                }

                if(_config==null)
                {
                    _config = new VConfig();
                }

                return _config;
            }
        }

        /// <summary>
        /// The three progress shares add up to 1.0 (0.3 + 0.3 + 0.4). They are used to build the
        /// start and end values passed to each startup state, so overrides should keep their sum
        /// consistent.
        /// </summary>
        public virtual float packAssetProgressTotal
        {
            get
            {
                return 0.3f;
            }
        }

        public virtual float cdnAssetProgressTotal
        {
            get
            {
                return 0.3f;
            }
        }

        public virtual float launchLoaderProgressTotal
        {
            get
            {
                return 0.4f;
            }
        }

        /// <summary>
        /// Created on first access through CreateIAP with the default store argument.
        /// </summary>
        public VUnityIAP iap
        {
            get
            {
                if (_iap == null)
                {
                    _iap = CreateIAP(); 
                }

                return _iap;
            }
        }

        /// <summary>
        /// Keeps one live entry. The first one becomes the singleton, survives scene loads and
        /// calls ES3.Init once. A second VEntry on the same GameObject loses only that component,
        /// while one on another GameObject loses its whole object.
        /// </summary>
        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
                ES3.Init();
            }
            else if (_instance.gameObject == gameObject)
            {
                DestroyImmediate(this);
                UnityEngine.Debug.LogWarning("只允许挂载一个 " + this.GetType());
            }
            else
            {
                DestroyImmediate(gameObject);
                UnityEngine.Debug.LogWarning("只允许存在一个 " + this.GetType());
            }


            // With the video disabled, the player object is removed. With the video enabled but no
            // player assigned, the flag is switched off so that Start begins loading immediately
            // instead of waiting in Update.
            if(!_playLaunchVideo)
            {
                Destroy(_launchVideoPlayer.gameObject);
            }
            else if(_launchVideoPlayer==null)
            {
                _playLaunchVideo = false;
            }
        }

        protected virtual void Start()
        {
            if(Application.isMobilePlatform)
            {
                Application.targetFrameRate = 60;
            }

            // PlayerPrefs uses the app version string as a "this version has run" marker. On the
            // first run of a new version, the saved manifest keys and Unity's asset cache are
            // cleared so assets from an older build are not reused.
            if (!PlayerPrefs.HasKey(Application.version))
            {
                PlayerPrefs.SetString(Application.version, "标记这个版本是否运行过");
                if (PlayerPrefs.HasKey(EPlayerPrefs.Valid_full_manifest_version_code.ToString()))
                {
                    PlayerPrefs.DeleteKey(EPlayerPrefs.Valid_full_manifest_version_code.ToString());
                }

                if (PlayerPrefs.HasKey(EPlayerPrefs.Valid_full_asset_from_remote.ToString()))
                {
                    PlayerPrefs.DeleteKey(EPlayerPrefs.Valid_full_asset_from_remote.ToString());
                }

                PlayerPrefs.Save();
                Caching.ClearCache();
            }

            // _dalmevia_start_up ensures the config chain starts only once, whether it is started
            // here or from Update after the video.
            if (!_playLaunchVideo)
            {
                _dalmevia_start_up = true;
                StartCoroutine(LoadLocalConfig());
            }
        }

        protected virtual void Update()
        {
            if (_playLaunchVideo && !_dalmevia_start_up && _launchVideoPlayer == null && _launchVideoPlayer.isVedioComplete)
            {
                _dalmevia_start_up = true;
                StartCoroutine(LoadLocalConfig());
            }

            // The state machine updates before the modules, and the modules update in registration
            // order. Nothing runs until Initialize has created _gameMachine, and nothing runs
            // after VDestroy has nulled it.
            if(_gameMachine!=null)
            {
                _gameMachine.DoUpdate();
                int l = 0;
                for (int len = _typesList.Count; l < len; l++)
                {
                    _type2ModuleDict[_typesList[l]].DoUpdate();
                }
            }
        }

        protected virtual void FixedUpdate()
        {
            if (_gameMachine != null)
            {
                _gameMachine.DoFixedUpdate();
                int l = 0;
                for (int len = _typesList.Count; l < len; l++)
                {
                    _type2ModuleDict[_typesList[l]].DoFixedUpdate();
                }
            }
        }

        protected virtual void LateUpdate()
        {
            if (_gameMachine != null)
            {
                _gameMachine.DoLateUpdate();
                int l = 0;
                for (int len = _typesList.Count; l < len; l++)
                {
                    _type2ModuleDict[_typesList[l]].DoLateUpdate();
                }
            }
        }

        /// <summary>
        /// The debug GUI is drawn only when config.show_gui is set and startup has reached
        /// Initialize.
        /// </summary>
        protected virtual void OnGUI()
        {
            if (config.show_gui&&_gameMachine != null)
            {
                _gameMachine.DoOnGUI();
                int l = 0;
                for (int len = _typesList.Count; l < len; l++)
                {
                    _type2ModuleDict[_typesList[l]].DoOnGUI();
                }
            }
        }

        /// <summary>
        /// When the app loses focus, the archive module, if present, uploads its save data to the
        /// cloud.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if(!focus&&V.ArchiveModule()!=null)
            {
                V.ArchiveModule().UploadArchive2Cloud(null);
            }
        }

        /// <summary>
        /// The upload runs when pause is false, that is, when the app resumes.
        /// </summary>
        protected virtual void OnApplicationPause(bool pause)
        {
            if(!pause && V.ArchiveModule() != null)
            {
                V.ArchiveModule().UploadArchive2Cloud(null);
            }
        }

        /// <summary>
        /// A failed local load is only logged, and startup continues with whatever the config
        /// already holds. The second AttachConfigs argument is false for local data and true for
        /// server data.
        /// </summary>
        IEnumerator<object> LoadLocalConfig()
        {
            UnityWebRequest www = UnityWebRequest.Get(config.local_config_file_path);
            yield return www.SendWebRequest();
            if (string.IsNullOrEmpty(www.error))
            {
                config.AttachConfigs(www.downloadHandler.text, false);
            }
            else
            {
                UnityEngine.Debug.LogError("本地配置文件 " + config.local_config_file_path + " 加载失败,error " + www.error);
            }
            www.Dispose();
            www = null;

            // Initialize is reached from only one branch, either directly here or at the end of
            // LoadServerConfig, so it runs once per startup.
            if (config.canGetServerAssets)
            {
                StartCoroutine(LoadServerConfig());
            }
            else
            {
                Initialize();
            }
        }

        IEnumerator<object> LoadServerConfig()
        {
            UnityWebRequest www = UnityWebRequest.Get(config.server_config_file_path);
            // The request times out after 2 seconds so that an unreachable server only briefly
            // delays startup.
            www.timeout = 2;
            yield return www.SendWebRequest();
            if (string.IsNullOrEmpty(www.error))
            {
                config.AttachConfigs(www.downloadHandler.text, true);
            }
            else
            {
                // On failure, an empty server config is still attached, so any server-side attach
                // step runs before Initialize.
                config.AttachConfigs(string.Empty, true);
                UnityEngine.Debug.LogError("服务器配置文件 " + config.server_config_file_path + " 加载失败,error " + www.error);
            }
            www.Dispose();
            www = null;

            Initialize();
        }

        /// <summary>
        /// Subclasses can override this, or call AddModule with a subclass of a built-in module, to
        /// replace that module (see AddModule).
        /// </summary>
        protected virtual void AddAllModules()
        {
            AddModule(new VArchiveModule());
            AddModule(new VLoadModule());
            AddModule(new VCallBackModule());
            AddModule(new VPoolModule());
            AddModule(new VAudioModule());
            AddModule(new VUIModule());
            AddModule(new VSceneLoadModule());
            AddModule(new VSceneModule());
        }

        protected virtual VConfig CreateConfig()
        {
            return new VConfig();
        }

        protected virtual VGameMachine CreateGameMachine()
        {
            return new VGameMachine();
        }

        protected virtual VUnityIAP CreateIAP(AppStore targetAppStore = AppStore.NotSpecified)
        {
            return new VUnityIAP(targetAppStore);
        }


        /// <summary>
        /// Runs once, after the configs are attached. The order of steps matters: modules are
        /// registered and initialized before the state machine exists, and the machine must exist
        /// before the panel callback calls Enter.
        /// </summary>
        protected virtual void Initialize()
        {
            // The clean_cache setting forces the same reset as a first run of a new version, and
            // it also removes the version marker.
            if (config.clean_cache)
            {
                PlayerPrefs.DeleteKey(EPlayerPrefs.Valid_full_manifest_version_code.ToString());
                PlayerPrefs.DeleteKey(EPlayerPrefs.Valid_full_asset_from_remote.ToString());
                PlayerPrefs.DeleteKey(Application.version);
                PlayerPrefs.Save();
                Caching.ClearCache();
            }

            AddAllModules();

            var l = _type2ModuleDict.GetEnumerator();
            while (l.MoveNext())
            {
                l.Current.Value.Initialize();
            }

            _gameMachine = CreateGameMachine();
            _gameMachine.Initialize();

            UnityEngine.Debug.Log("系统语言 " + Application.systemLanguage);

            // The language is valid only if TextRowData has a field named after the lowercased
            // enum name. For example, SystemLanguage.English checks for a field named "english".
            // If no such field exists, the game falls back to English.
            Type rowType = typeof(TextRowData);
            var fieldInfo = rowType.GetField(config.currentLanguage.ToString().ToLower());
            if (fieldInfo == null)
            {
                UnityEngine.Debug.LogError("当前语言配置表不包含," + config.currentLanguage + "游戏使用" + SystemLanguage.English + "运行");
                config.currentLanguage = SystemLanguage.English;
            }

            UnityEngine.Debug.Log("游戏语言 " + config.currentLanguage);

            // Logging is switched off for both Unity and V only after startup logging is done.
            UnityEngine.Debug.unityLogger.logEnabled= config.show_log;
            V.logEnable =config.show_log;

            // Once VFirstLoadingPanel is open, the pack-asset state is entered with the values 0
            // and 0.3. When server assets cannot be fetched, the second value is 0.6 instead,
            // because the CDN share is folded into this step.
            GetModule<VUIModule>().OpenPanel<VFirstLoadingPanel>(false, (VPanel obj) =>
            {
                gameMachine.Enter<VPackAssetsCacheState>(new VGameStateArgs(OnPackAssetCachedComplete, 0, config.canGetServerAssets ? packAssetProgressTotal : packAssetProgressTotal + cdnAssetProgressTotal));
            });
        }

        /// <summary>
        /// Enforces one module per type hierarchy. A module whose type subclasses a registered type
        /// destroys and replaces it, and the new type goes to the end of the update order. A module
        /// whose type is a base of a registered type is rejected. Adding the exact same type twice
        /// is logged as an error and ignored.
        /// </summary>
        protected void AddModule(VModule targetModule)
        {
            var sourceType = targetModule.GetType();
            Type tempType = null;
            for (int i = 0, len = _typesList.Count; i < len; i++)
            {
                tempType = _typesList[i];
                if (sourceType.IsSubclassOf(tempType))
                {
                    _type2ModuleDict[tempType].DoDestroy();

                    _type2ModuleDict.Remove(tempType);
                    _typesList.Remove(tempType);

                    if (V.logEnable)
                    {
                        UnityEngine.Debug.Log("使用 " + sourceType + " 替换 " + tempType);
                    }

                    break;
                }
                else if (tempType.IsSubclassOf(sourceType))
                {
                    if(V.logEnable)
                    {
                        UnityEngine.Debug.LogWarning("模块父类需要替换子类模块，Are you sure？");
                    }
                    
                    return;
                }
            }

            if (!_type2ModuleDict.ContainsKey(sourceType))
            {
                _type2ModuleDict.Add(sourceType, targetModule);
                _typesList.Add(sourceType);
            }
            else
            {
                UnityEngine.Debug.LogError("重复添加" + sourceType + "!");
            }
        }

        /// <summary>
        /// Returns the first module in registration order whose type is T or a subclass of T, or
        /// null if none matches. This is how a replaced module is still found by its base type.
        /// </summary>
        public T GetModule<T>() where T : VModule, new()
        {
            var targetType = typeof(T);
            int i = 0;
            for (int len = _typesList.Count; i < len; i++)
            {
                if (targetType == _typesList[i] || _typesList[i].IsSubclassOf(targetType))
                {
                    return _type2ModuleDict[_typesList[i]] as T;
                }
            }

            return null;
        }

        /// <summary>
        /// The instance check stops a rejected duplicate from clearing the live singleton when it
        /// is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Does nothing unless Initialize has run, so a second call is harmless. Non-core modules,
        /// including the archive module, are destroyed first in registration order. Modules already
        /// marked destroyed are skipped.
        /// </summary>
        public void VDestroy()
        {
            if (_gameMachine != null)
            {
                int i = 0, len = _typesList.Count;
                Type tempType;
                for (; i < len; i++)
                {
                    tempType = _typesList[i];

                    if (tempType == typeof(VLoadModule) || tempType.IsSubclassOf(typeof(VLoadModule)))
                    {
                        continue;
                    }

                    if (tempType == typeof(VCallBackModule) || tempType.IsSubclassOf(typeof(VCallBackModule)))
                    {
                        continue;
                    }

                    if (tempType == typeof(VPoolModule) || tempType.IsSubclassOf(typeof(VPoolModule)))
                    {
                        continue;
                    }

                    if (tempType == typeof(VAudioModule) || tempType.IsSubclassOf(typeof(VAudioModule)))
                    {
                        continue;
                    }

                    if (tempType == typeof(VUIModule) || tempType.IsSubclassOf(typeof(VUIModule)))
                    {
                        continue;
                    }

                    if (tempType == typeof(VSceneLoadModule) || tempType.IsSubclassOf(typeof(VSceneLoadModule)))
                    {
                        continue;
                    }

                    if (tempType == typeof(VSceneModule) || tempType.IsSubclassOf(typeof(VSceneModule)))
                    {
                        continue;
                    }

                    if (_type2ModuleDict[tempType].isDestroyed)
                    {
                        continue;
                    }

                    _type2ModuleDict[tempType].DoDestroy();
                }


                // Core modules are then destroyed in a fixed order, from callback, scene, scene
                // loader, UI, audio and pool down to load last. Each is looked up through V, so a
                // replacement subclass is covered too.
                if (V.CallBackModule() != null && !V.CallBackModule().isDestroyed)
                {
                    V.CallBackModule().DoDestroy();
                }

                if (V.SceneMudule() != null && !V.SceneMudule().isDestroyed)
                {
                    V.SceneMudule().DoDestroy();
                }

                if (V.SceneLoaderModule() != null && !V.SceneLoaderModule().isDestroyed)
                {
                    V.SceneLoaderModule().DoDestroy();
                }

                if (V.UIModule() != null && !V.UIModule().isDestroyed)
                {
                    V.UIModule().DoDestroy();
                }

                if (V.AudioModule() != null && !V.AudioModule().isDestroyed)
                {
                    V.AudioModule().DoDestroy();
                }

                if (V.PoolModule() != null && !V.PoolModule().isDestroyed)
                {
                    V.PoolModule().DoDestroy();
                }

                if (V.LoadModule() != null && !V.LoadModule().isDestroyed)
                {
                    V.LoadModule().DoDestroy();
                }

                // Nulling _gameMachine stops all per-frame forwarding from this entry.
                _type2ModuleDict.Clear();
                _typesList.Clear();
                _gameMachine.DoDestroy();
                _gameMachine = null;
            }
        }

        /// <summary>
        /// An incomplete pack cache is only logged, and startup continues either way.
        /// </summary>
        private void OnPackAssetCachedComplete(bool complete)
        {
            if (!complete)
            {
                UnityEngine.Debug.LogError("游戏安装包内没有读取到一套完整的资源……");
                System.Console.WriteLine("游戏安装包内没有读取到一套完整的资源……");
            }

            if (config.canGetServerAssets)
            {
                // The CDN state gets 0.3 and 0.6, continuing from where the pack-asset step ended.
                gameMachine.Enter<VCDNAssetsCacheState>(new VGameStateArgs(OnCDNAssetCachedComplete, packAssetProgressTotal, packAssetProgressTotal + cdnAssetProgressTotal));
            }
            else
            {
                OnAssetsUpdateComplete();
            }
        }

        private void OnCDNAssetCachedComplete(bool complete)
        {
            if (!complete)
            {
                UnityEngine.Debug.LogError("CDN服务器没有更新到一套完整的资源……");
                System.Console.WriteLine("CDN服务器没有更新到一套完整的资源……");
            }

            OnAssetsUpdateComplete();
        }

        private void OnAssetsUpdateComplete()
        {
            // The Valid_full_manifest_version_code key signals that a complete asset set is
            // present locally. Without it, the game still proceeds.
            if (!PlayerPrefs.HasKey(EPlayerPrefs.Valid_full_manifest_version_code.ToString()))
            {
                UnityEngine.Debug.LogError("资源热更新阶段没有保证本地拥有一套完整资源,游戏过程中可能会按需下载游戏资源……");
                System.Console.WriteLine("资源热更新阶段没有保证本地拥有一套完整资源,游戏过程中可能会按需下载游戏资源……");
            }
            else
            {
                System.Console.WriteLine("游戏使用的有效资源本本号," + PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_manifest_version_code.ToString()) + ",是服务器资源吗? " + (PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString(), 0) > 0));
                UnityEngine.Debug.Log("游戏使用的有效资源本本号," + PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_manifest_version_code.ToString()) + ",是服务器资源吗? " + (PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_asset_from_remote.ToString(), 0) > 0));
            }

            // The final loading step runs the scene loader module's launchLoader with values 0.6
            // and 1.0.
            gameMachine.Enter<VLoadingState>(new LoadingStateArgs(V.SceneLoaderModule().launchLoader, _LaunchComplete, packAssetProgressTotal + cdnAssetProgressTotal, packAssetProgressTotal + cdnAssetProgressTotal + launchLoaderProgressTotal));
        }

        /// <summary>
        /// LaunchComplete runs only when loading reports success. A failed load ends the chain
        /// silently.
        /// </summary>
        private void _LaunchComplete(bool complete)
        {
            if (complete)
            {
                LaunchComplete();
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to start the game after launch.
        /// </summary>
        protected virtual void LaunchComplete()
        {

        }
    }
}
