/*
 * Decides whether to show an interstitial ad when the player leaves a game in progress.
 * InitOnlineParams reads the "interstitial_pause_exit" online parameter table and stores an on/off
 * switch and one pop interval per player style in static fields. AutoShowInGameLeaveAD takes the
 * caller's style, as produced by MObvevanADModule.GetPlayerStyle, and a running leave count, and
 * shows the ad when the count is a multiple of that style's interval. Until initialization
 * succeeds, the field initializers act as the settings.
 */
using UnityEngine;
using UnityEngine.UI;

public static class MADInGameLeaveModule
{

    private const string interstitial_pause_exit = "interstitial_pause_exit";
    private const string open = "open";
    private const string range01_pop = "range01_pop";
    private const string range02_pop = "range02_pop";
    private const string range03_pop = "range03_pop";

    /// <summary>
    /// Defaults used when the online table is missing or lacks a key: the switch is on, Range01's
    /// interval is 0 so it never shows, Range02 shows every 2nd leave and Range03 every leave.
    /// </summary>
    private static int _Uopen = 1;
    private static int _Urange01_pop;
    private static int _Urange02_pop = 2;
    private static int _Urange03_pop = 1;

    private static bool _inited;
    private static bool _initSucceed;

    public static void InitOnlineParams()
    {
        // Only a complete run blocks re-entry. An empty table leaves _initSucceed false, so a
        // later call fetches the table again.
        if (_inited && _initSucceed) {
            Debug.Log("不要重复初始化");
            return;
        }
        _inited = true;

        string str = MagicSDKUtil.MagicGetOnlineParam(interstitial_pause_exit);
        Debug.Log("interstitial_pause_exit = " + str);

        if (string.IsNullOrEmpty(str)) {
            Debug.Log("Obvevan后台参数为空，运营接锅~");
            _initSucceed = false;
            return;
        }

        string str_open = MagicSDKUtil.ParseUMengOnlineConfig(str, open);
        if (string.IsNullOrEmpty(str_open))
            Debug.Log("Obvevan后台参数为空，open ，运营接锅~");
        
        else
        {

            // TryParse writes straight into the static field and stores 0 when it fails, so the
            // else branch has to put the default of 1 back. Any parsed value other than 1 turns
            // the ad off.
            if (int.TryParse(str_open, out _Uopen))
            {
            }

            else
            {
                _Uopen = 1;
                Debug.Log("-----------------------------------------------");
            }
        }

        //range01
        string str_range01 = MagicSDKUtil.ParseUMengOnlineConfig(str, range01_pop);
        if (string.IsNullOrEmpty(str_range01))
            Debug.Log("Obvevan后台参数为空，range01_pop ，运营接锅~");
        else
        {

            // Negative or unparsable values become 0, which disables Range01. A 0 from the table
            // is kept and also disables it.
            if (int.TryParse(str_range01, out _Urange01_pop))
            {
                if (_Urange01_pop < 0)
                    _Urange01_pop = 0;
            }
            else
            {
                _Urange01_pop = 0;
            }
        }

        //range02
        string str_range02 = MagicSDKUtil.ParseUMengOnlineConfig(str, range02_pop);
        if (string.IsNullOrEmpty(str_range02))
            Debug.Log("Obvevan后台参数为空，range02_pop ，运营接锅~");
        else
        {
            if (int.TryParse(str_range02, out _Urange02_pop))
            {
                // Unlike Range01, negative or unparsable values here fall back to the default
                // interval of 2, not to 0.
                if (_Urange02_pop < 0)
                    _Urange02_pop = 2;
            }

            else
                _Urange02_pop = 2;
        }

        //range03
        string str_range03 = MagicSDKUtil.ParseUMengOnlineConfig(str, range03_pop);
        if (string.IsNullOrEmpty(str_range03))
            Debug.Log("Obvevan后台参数为空，range03_pop ，运营接锅~");
        else
        {
            if (int.TryParse(str_range03, out _Urange03_pop))
            {
                if (_Urange03_pop < 0)
                    _Urange03_pop = 1;
            }

            else
                _Urange03_pop = 1;
        }

        Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);

        _initSucceed = true;

    }

    public static bool AutoShowInGameLeaveAD(MObvevanADModule.ADplayerStyle style, int ingameLeaveCount)
    {
        Debug.Log("ingameLeaveCount = " + ingameLeaveCount);
        Debug.Log("style = " + style);
        Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);

        {
            // Example: style Range02 with interval 2 and count 6 gives 6 % 2 == 0, so the
            // interstitial is requested and true is returned; count 5 returns false. The > 0 check
            // keeps a zero interval from dividing by zero.
            if (_Uopen == 1)
            {

                switch (style)
                {
                    case MObvevanADModule.ADplayerStyle.Range01:
                        if (_Urange01_pop > 0 && ingameLeaveCount % _Urange01_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                    case MObvevanADModule.ADplayerStyle.Range02:

                        if (_Urange02_pop > 0 && ingameLeaveCount % _Urange02_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                    case MObvevanADModule.ADplayerStyle.Range03:
                        if (_Urange03_pop > 0 && ingameLeaveCount % _Urange03_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                }

            }

        }
        // Also reached for style None, for a switch value other than 1, and for a count that isn't
        // a multiple of the interval.
        return false;
    }

 
}
