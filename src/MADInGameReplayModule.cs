/*
 * Decides whether to show an interstitial ad when the player replays a game. It mirrors the leave
 * module: InitOnlineParams reads the "interstitial_pause_replay" table into a switch and three
 * per-style intervals. AutoShowInGameReplayAD then shows an interstitial when the caller's replay
 * count is a multiple of the interval for the player's style. The defaults differ from the leave
 * module only in Range01, which here defaults and falls back to 2 instead of 0.
 */
using UnityEngine;
using UnityEngine.UI;

public static class MADInGameReplayModule
{

    private const string interstitial_pause_replay = "interstitial_pause_replay";
    private const string open = "open";
    private const string range01_pop = "range01_pop";
    private const string range02_pop = "range02_pop";
    private const string range03_pop = "range03_pop";

    /// <summary>
    /// Defaults: the switch is on, Range01 and Range02 show every 2nd replay and Range03 every
    /// replay. They stay in force for any key the table lacks.
    /// </summary>
    private static int _Uopen = 1;
    private static int _Urange01_pop = 2;
    private static int _Urange02_pop = 2;
    private static int _Urange03_pop = 1;
    private static bool _inited;
    private static bool _initSucceed;

    public static void InitOnlineParams()
    {
        
        // The guard passes only after a complete run. An empty table keeps _initSucceed false, so
        // the next call retries.
        if (_inited && _initSucceed) {
            Debug.Log("不要重复初始化");
            return;
        }

        _inited = true;

        string str = MagicSDKUtil.MagicGetOnlineParam(interstitial_pause_replay);
        Debug.Log("interstitial_pause_replay = " + str);

        if (string.IsNullOrEmpty(str)) {
            Debug.Log("Obvevan后台参数为空，运营接锅~");
            _initSucceed = false;
            return;
        }

        string str_open = MagicSDKUtil.ParseUMengOnlineConfig(str, open);
        if (string.IsNullOrEmpty(str_open))
            Debug.Log("Obvevan后台参数为空，open ，运营接锅~");
 else {

            // A failed parse has already stored 0 in _Uopen through the out argument, so the
            // default of 1 is restored.
            if (int.TryParse(str_open, out _Uopen))
            {
            }
       else {
                _Uopen = 1;
                Debug.Log("-----------------------------------------------");
            }
        }

        //range01
        string str_range01 = MagicSDKUtil.ParseUMengOnlineConfig(str, range01_pop);
        if (string.IsNullOrEmpty(str_range01))
            Debug.Log("Obvevan后台参数为空，range01_pop ，运营接锅~");
      else {

            // Negative or unparsable values fall back to 2. An explicit 0 from the table is kept
            // and switches this style off.
            if (int.TryParse(str_range01, out _Urange01_pop))
            {
                if (_Urange01_pop < 0)
                    _Urange01_pop = 2;
            }
       else {
                _Urange01_pop = 2;
            }
        }

        //range02
        string str_range02 = MagicSDKUtil.ParseUMengOnlineConfig(str, range02_pop);
        if (string.IsNullOrEmpty(str_range02))
            Debug.Log("Obvevan后台参数为空，range02_pop ，运营接锅~");
      else {
            if (int.TryParse(str_range02, out _Urange02_pop))
            {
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
     else {
            // Range03 falls back to 1, which means an ad on every replay.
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

    public static bool AutoShowInGameReplayAD(MObvevanADModule.ADplayerStyle style, int ingamereplayCount)
    {
        Debug.Log("ingamereplayCount = " + ingamereplayCount);
        Debug.Log("style = " + style);
        Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);

        {
            // Only a switch value of exactly 1 enables ads. Example: with a Range01 interval of 2,
            // counts 2, 4 and 6 show the ad, while 1, 3 and 5 return false. The positive check
            // avoids a modulo by zero.
            if (_Uopen == 1)
            {

                switch (style)
                {
                    case MObvevanADModule.ADplayerStyle.Range01:
                        if (_Urange01_pop > 0 && ingamereplayCount % _Urange01_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                    case MObvevanADModule.ADplayerStyle.Range02:

                        if (_Urange02_pop > 0 && ingamereplayCount % _Urange02_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                    case MObvevanADModule.ADplayerStyle.Range03:
                        if (_Urange03_pop > 0 && ingamereplayCount % _Urange03_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                }

            }

        }
        // Also returned for style None.
        return false;
    }
}
