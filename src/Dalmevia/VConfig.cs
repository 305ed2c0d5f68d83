using System;
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

//  载入配置
namespace Dalmevia
{
    public class VConfig
    {
        public string cdn_url = string.Empty;
        string _pack_asset_root_path;
        string _server_asset_root_path;
        string _local_config_file_path;
        string _server_config_file_path;
        private string separator = "=";
        public EUpdateMode assets_update_mode = EUpdateMode.Wifi;
        public int www_max_num = 20;
        public bool show_log = true;

        public bool show_gui;
        public float time_scale = 1.0f;
        public bool clean_cache;
        public SystemLanguage currentLanguage;

        Dictionary<SystemLanguage, string> systemLanguage2StringDict;

        public VConfig()
        {
            systemLanguage2StringDict = new Dictionary<SystemLanguage, string>();
            foreach (var value in Enum.GetValues(typeof(SystemLanguage)))
            {
                if (!systemLanguage2StringDict.ContainsKey((SystemLanguage) value))
                {
                    systemLanguage2StringDict.Add((SystemLanguage) value,
                        ((SystemLanguage) value).ToString().ToLower());
                }
            }

            _local_config_file_path = Application.streamingAssetsPath + "/config.ini";
            Debug.Log("本机config.ini文件地址:" + _local_config_file_path);

            currentLanguage = Application.systemLanguage;

            if (PlayerPrefs.HasKey(EPlayerPrefs.Pre_language.ToString()))
            {
                currentLanguage = (SystemLanguage) PlayerPrefs.GetInt(EPlayerPrefs.Pre_language.ToString(), (int) SystemLanguage.Chinese);
            }
        }

        public string pack_asset_root_path
        {
            get
            {
                if (string.IsNullOrEmpty(_pack_asset_root_path))
                {
                    _pack_asset_root_path = Application.streamingAssetsPath;
#if UNITY_ANDROID && !UNITY_EDITOR
            _pack_asset_root_path += "/android/";
#elif (UNITY_IOS && !UNITY_EDITOR) || UNITY_EDITOR
                    _pack_asset_root_path += "/ios/";
#else
		    _pack_asset_root_path += "/windows/";
#endif
                    Debug.Log("安装包自带资源目录:" + _pack_asset_root_path);
                }

                return _pack_asset_root_path;
            }
        }

        public string server_asset_root_path
        {
            get
            {
                if (string.IsNullOrEmpty(_server_asset_root_path))
                {
                    if (cdn_url.EndsWith("/"))
                    {
                        _server_asset_root_path = cdn_url;
                    }
                    else
                    {
                        _server_asset_root_path = cdn_url + "/";
                    }

#if UNITY_ANDROID && !UNITY_EDITOR
            _server_asset_root_path += "android/";
#elif (UNITY_IOS && !UNITY_EDITOR) || UNITY_EDITOR
                    _server_asset_root_path += "ios/";
#else
		    _server_asset_root_path += "windows/";
#endif
                    Debug.Log("CDN资源目录:" + _server_asset_root_path);
                }

                return _server_asset_root_path;
            }
        }

        public string local_config_file_path
        {
            get { return _local_config_file_path; }
        }

        public string server_config_file_path
        {
            get
            {
                if (string.IsNullOrEmpty(_server_config_file_path) && !string.IsNullOrEmpty(server_asset_root_path))
                {
                    _server_config_file_path = server_asset_root_path + "config.ini";
                    Debug.Log("服务器config.ini文件地址:" + _server_config_file_path);
                }

                return _server_config_file_path;
            }
        }

        public bool canGetServerAssets
        {
            get
            {
                if (assets_update_mode == EUpdateMode.Request)
                    return true;
                else if (Application.internetReachability == NetworkReachability.NotReachable)
                    return false;
                else if (assets_update_mode == EUpdateMode.Auto)
                    return true;
                else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork &&
                         assets_update_mode == EUpdateMode.Wifi)
                    return true;

                return false;
            }
        }

        //  载入配置
        public void AttachConfigs(string configs, bool fromRemote)
        {
            configs = configs.Replace("\r\n", "\n");
            string[] configList = configs.Split(new string[] {"\n"}, StringSplitOptions.None);
            string[] keyAndValue = null;
            foreach (string s in configList)
            {
                if (s.StartsWith("//"))
                {
                    continue;
                }
                
                keyAndValue = s.Trim().Split(new string[] {separator}, StringSplitOptions.None);
                if (keyAndValue != null && keyAndValue.Length == 2)
                {
                    keyAndValue[0] = keyAndValue[0].Trim();
                    keyAndValue[1] = keyAndValue[1].Trim();
                    try
                    {
                        if (fromRemote)
                            Debug.Log("读取服务器游戏配置 key: " + keyAndValue[0] + " value: " + keyAndValue[1]);
                        else
                            Debug.Log("读取本地游戏配置 key: " + keyAndValue[0] + " value: " + keyAndValue[1]);

                        if (!String.IsNullOrEmpty(keyAndValue[1]))
                        {
                            OnGetOneConfig(keyAndValue[0], keyAndValue[1], fromRemote);
                        }
                    }
                    catch
                    {
                        Debug.LogWarning("解析配置失败," + s);
                    }
                }
                else
                {
                    Debug.LogWarning("无效配置," + s);
                }
            }
        }

        protected virtual bool OnGetOneConfig(string key, string value, bool fromRemote = false)
        {
            bool success = true;
            try
            {
                switch ((EConfig) Enum.Parse(typeof(EConfig), key.ToUpper()))
                {
                    case EConfig.CDN:
                        _server_asset_root_path = string.Empty;
                        cdn_url = value;
                        break;
                    case EConfig.UPDATE_MODE:
                        //  不允许更改资源更新模式
                        if (fromRemote) break;

                        string _updateMode = value;
                        if (_updateMode.ToLower() == EUpdateMode.Request.ToString().ToLower())
                        {
                            assets_update_mode = EUpdateMode.Request;
                        }
                        else if (_updateMode.ToLower() == EUpdateMode.Auto.ToString().ToLower())
                        {
                            assets_update_mode = EUpdateMode.Auto;
                        }
                        else if (_updateMode.ToLower() == EUpdateMode.Wifi.ToString().ToLower())
                        {
                            assets_update_mode = EUpdateMode.Wifi;
                        }
                        else if (_updateMode.ToLower() == EUpdateMode.Off.ToString().ToLower())
                        {
                            assets_update_mode = EUpdateMode.Off;
                        }
                        else
                        {
                            Debug.LogWarning("无效的资源更新模式配置 " + _updateMode);
                        }
                        break;
                    case EConfig.WWW_SYNC_NUM:
                        int.TryParse(value, out www_max_num);
                        www_max_num = Mathf.Clamp(www_max_num, 10, 100);
                        break;
                    case EConfig.SHOW_LOG:
                        bool.TryParse(value, out show_log);
                        break;

                    case EConfig.SHOW_GUI:
                        bool.TryParse(value, out show_gui);
                        break;

                    case EConfig.TIME_SCALE:
                        if (!float.TryParse(value, out time_scale))
                        {
                            time_scale = 1.0f;
                        }

                        Time.timeScale = time_scale;
                        break;
                    case EConfig.CLEAN_CACHE:
                        bool.TryParse(value, out clean_cache);
                        break;
                    case EConfig.FORCE_LANGUAGE:
                        if (!PlayerPrefs.HasKey(EPlayerPrefs.Pre_language.ToString()))
                        {
                            string forceLanguageStr = value.ToLower();
                            if (systemLanguage2StringDict.ContainsValue(forceLanguageStr))
                            {
                                foreach (KeyValuePair<SystemLanguage, string> dict in systemLanguage2StringDict)
                                {
                                    if (dict.Value == forceLanguageStr)
                                    {
                                        currentLanguage = dict.Key;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                currentLanguage = Application.systemLanguage;
                                Debug.LogError("配置的语言 " + value + " 无效,将使用系统语言 " + currentLanguage.ToString());
                            }
                        }

                        break;
                }
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        public void ChangeLanguage(SystemLanguage targetLanguage)
        {
            if (currentLanguage != targetLanguage)
            {
                currentLanguage = targetLanguage;
                PlayerPrefs.SetInt(EPlayerPrefs.Pre_language.ToString(), (int)targetLanguage);
            }
        }
    }
}
