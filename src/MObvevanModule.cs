/*
 * Reads remote settings from the online parameter tables for a Facebook event icon, an in-game
 * promotional icon, an upgrade prompt and festival post links. Most getters fetch a table through
 * MagicSDKUtil.MagicGetOnlineParam, pick one key with ParseUMengOnlineConfig, and cache the value
 * in a field. The field's sentinel, string.Empty or -1, marks it as not yet loaded. The icon
 * counters and icon version live in MArchiveModule, so the limits hold across sessions. The
 * festival getters and CheckAPKVerson read the table fresh on every call.
 */
using System;
using UnityEngine;
using Dalmevia;
public class MObvevanModule : VModule
{

    public const string FB_EVENT_ICON_SWT = "FB_event_icon_swt";
    public const string IN_GAME_OPTS = "in_game_opts";
    public const string FREE_COIN_SWT = "free_coin_swt";
    public const string CHAN_UNLOCK = "challenge_accu_unlock";
    public const string PROP_UNLOCK = "prop_accu_unlock";
    public const string IN_GAME_URL = "in_game_url";
    public const string GUIDE_ICON_URL_HOME = "guide_icon_url_home";
    public const string GUIDE_ICON_URL_RESULT = "guide_icon_url_result";
    public const string FB_EVENT_ICON_URL = "FB_event_icon_url";

    public const string VERSON_UPGRATE_TIPS = "upgrade_tips";
    public const string VERSON_UPGRATE_TIPS_VERSION = "version";

    public const string FESTIVAL = "festival";
    public const string FESTIVAL_FB_01 = "fb01";

    public const string FESTIVAL_FB_02 = "fb02";

    /// <summary>
    /// string.Empty and -1 mean a value has not been read yet. Once a real value is set, it stays
    /// cached for the life of the module.
    /// </summary>
    string _facebookEvent_URL = string.Empty;
    int _showFBEventType = -1;
    int _iconShowRate = -1;
    int _maxClickTime = -1;
    int _maxShowTime = -1;
    string _IconVerson = string.Empty;
    string _iconReward = string.Empty;

    private const string Probability = "icon_show_rate";
    private const string ClickMax = "icon_click_max";
    private const string ShowMax = "icon_show_max";
    private const string IconVerson = "icon_ver";




    /// <summary>
    /// 获取 FacebookEvent 图片链接
    /// </summary>
    /// <returns></returns>
    public string GetFacebookEventURL()
    {
        // If the parsed URL is empty, the field stays empty and the next call fetches it again.
        if (_facebookEvent_URL == string.Empty)
        {

            string str_event_url = MagicSDKUtil.MagicGetOnlineParam(IN_GAME_URL);
            Debug.Log("in_game_url = " + str_event_url);
            _facebookEvent_URL = MagicSDKUtil.ParseUMengOnlineConfig(str_event_url, FB_EVENT_ICON_URL);
        }

        return _facebookEvent_URL;
    }

    /// <summary>
    /// 在棋盘左上角是否展示 FacebookEvent图标
    /// </summary>
    /// <returns></returns>
    public bool IsShowFacebookEvent()
    {
        if (_showFBEventType == -1)
        {
            // The switch is read from the "in_app_opts" table, not from the table named by
            // IN_GAME_OPTS.
            string str_event_show_type = MagicSDKUtil.MagicGetOnlineParam("in_app_opts");
            Debug.Log("in_app_opts = " + str_event_show_type);
            string str_temp = MagicSDKUtil.ParseUMengOnlineConfig(str_event_show_type, FB_EVENT_ICON_SWT);
            // A missing key caches 0, which hides the icon; a non-numeric value makes int.Parse
            // throw. The value is cached after the first read, so later changes during the session
            // are not seen.
            _showFBEventType = string.IsNullOrEmpty(str_temp) ? 0 : int.Parse(str_temp);
        }

        return _showFBEventType > 0;
    }

    /// <summary>
    /// The table is re-read on each call while any of the four values is still unset, for example
    /// when a key is missing from it. An empty table returns false before any counters are touched.
    /// </summary>
    public bool IsNeed2ShowIcon()
    {
        //获取图标的展示
        if (string.IsNullOrEmpty(_IconVerson) || _iconShowRate == -1 || _maxClickTime == -1 || _maxShowTime == -1)
        {
            string str_event_param = MagicSDKUtil.MagicGetOnlineParam(IN_GAME_OPTS);
            //In Gameholder  attribute icon_show_rate => 0–100, icon_click_max => Integer (No Limit, 0 == No Show), 
            //icon_show_max => Integer (No Limit, 0 == No Show), icon_ver => Integer (No Limit, when Updated will refesh user's state)
            if (string.IsNullOrEmpty(str_event_param)) return false;
            Debug.Log(" IsNeed2ShowIcon: " + str_event_param);
            string str_temp = MagicSDKUtil.ParseUMengOnlineConfig(str_event_param, Probability);
            if (!string.IsNullOrEmpty(str_temp))
                _iconShowRate = int.Parse(str_temp);

            str_temp = MagicSDKUtil.ParseUMengOnlineConfig(str_event_param, ClickMax);
            if (!string.IsNullOrEmpty(str_temp))
                _maxClickTime = int.Parse(str_temp);

            str_temp = MagicSDKUtil.ParseUMengOnlineConfig(str_event_param, ShowMax);
            if (!string.IsNullOrEmpty(str_temp))
                _maxShowTime = int.Parse(str_temp);

            str_temp = MagicSDKUtil.ParseUMengOnlineConfig(str_event_param, IconVerson);
            if (!string.IsNullOrEmpty(str_temp))
                _IconVerson = str_temp;
        }

        //恢复图标展示状态
        // V.Module<MArchiveModule>().ClickIconVerson  =缓存  ，_IconVerson = 服务器配置
        if (V.Module<MArchiveModule>().ClickIconVerson != _IconVerson)
        {
            // A new icon version from the server resets the stored click and show counters, which
            // gives every player a fresh allowance.
            V.Module<MArchiveModule>().ClickIconVerson = _IconVerson;
            V.Module<MArchiveModule>().ClickIconTrack = 0;
            V.Module<MArchiveModule>().ShowIconTrack = 0;
            Debug.Log("IconVerson Changed");
        }

        // A limit still at -1 makes this check fail, because the stored counters start at 0.
        // Example: with max clicks 3, max shows 5, and counters at 1 and 4, the random roll
        // decides.
        if (V.Module<MArchiveModule>().ClickIconTrack < _maxClickTime && V.Module<MArchiveModule>().ShowIconTrack < _maxShowTime)
        {
            // Random.Range(0, 100) with ints returns 0–99. A rate of 100 or more always shows the
            // icon; otherwise it shows when the roll is at most the rate.
            bool isNeedShow = _iconShowRate >= UnityEngine.Random.Range(0, 100);
            Debug.Log("isNeedShow : " + isNeedShow);
            return isNeedShow;
        }
        else
        {
            return false;
        }
    }

    public bool IsNeed2GetIconReward()
    {
        if (string.IsNullOrEmpty(_iconReward))
        {
            string str_event_param = MagicSDKUtil.MagicGetOnlineParam(IN_GAME_OPTS);
            if (!string.IsNullOrEmpty(str_event_param))
            {
                _iconReward = MagicSDKUtil.ParseUMengOnlineConfig(str_event_param, FREE_COIN_SWT);
            }
            Debug.Log("_iconReward = " + _iconReward + "  ||  " + str_event_param);
        }

        //只有第一次的点击才给奖励
        if (V.Module<MArchiveModule>().ClickIconTrack == 0 && !string.IsNullOrEmpty(_iconReward) && int.Parse(_iconReward) > 0)
        {
            // True only for the first click under the current icon version: ClickIconTrack must be
            // 0 and the free_coin_swt value must be positive. A non-numeric value makes int.Parse
            // throw.
            return true;
        }
        else
        {
            return false;
        }
    }

    //table_teip = {“version” : 1}
    public bool CheckAPKVerson()
    {
        string str_apk = MagicSDKUtil.MagicGetOnlineParam(VERSON_UPGRATE_TIPS);

        if (!string.IsNullOrEmpty(str_apk))
        {
            string _version = MagicSDKUtil.ParseUMengOnlineConfig(str_apk, VERSON_UPGRATE_TIPS_VERSION);
            if (!string.IsNullOrEmpty(_version))
            {
                // Convert.ToInt32 throws on a non-numeric version string.
                int _result = Convert.ToInt32(_version);// string --> int
                if (_result > 0)
                {
                    // Example: with 3 stored and 4 remote, 4 is stored and true is returned; the
                    // next call with 4 returns false. On the first run nothing is stored yet, so
                    // the remote version is saved and false is returned.
                    if (PlayerPrefs.HasKey("check2updateurl"))
                    {
                        int _local = PlayerPrefs.GetInt("check2updateurl");
                        if (_result > _local)
                        {
                            PlayerPrefs.SetInt("check2updateurl", _result);
                            return true;
                        }
                    }
                    else
                    {
                        PlayerPrefs.SetInt("check2updateurl", _result);
                    }
                }
            }
        }

        return false;
    }

    public string GetFestivalFB01URL()
    {
        string _festivalFB01 = "https://www.facebook.com/100000000000001/posts/";
        string _table_festival = MagicSDKUtil.MagicGetOnlineParam(FESTIVAL);
        Debug.Log("festival = " + _table_festival);
        // The post id from the festival table is appended to the fixed prefix, followed by a
        // trailing slash. A missing id leaves only the prefix plus "/".
        _festivalFB01 += MagicSDKUtil.ParseUMengOnlineConfig(_table_festival, FESTIVAL_FB_01) + "/";
        Debug.Log("FB01URL = " + _festivalFB01);
        return _festivalFB01;
    }

    public string GetFestivalFB02URL()
    {
        string _festivalFB02 = "https://www.facebook.com/100000000000001/posts/";
        string _table_festival = MagicSDKUtil.MagicGetOnlineParam(FESTIVAL);
        Debug.Log("festival = " + _table_festival);
        // Built the same way as the FB01 link but with the fb02 key. Nothing is cached, so the
        // table is read on each call.
        _festivalFB02 += MagicSDKUtil.ParseUMengOnlineConfig(_table_festival, FESTIVAL_FB_02) + "/";
        Debug.Log("FB02URL = " + _festivalFB02);
        return _festivalFB02;
    }
}
