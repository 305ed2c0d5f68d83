/*
 * Decides whether to show an interstitial ad when a level starts, using the
 * "intestitial_start_level" online table. Unlike the leave and replay modules, every default and
 * fallback here is 0. No ad appears until the table both sets open to 1 and supplies a positive
 * interval for the player's style. InitOnlineParams has to run before AutoShowStartLevelAD for the
 * online values to take effect.
 */
using UnityEngine;
using UnityEngine.UI;

public static class MADStartLevelModule {
 

    private const string intestitial_start_level = "intestitial_start_level";
    private const string open = "open";
    private const string range01_pop = "range01_pop";
    private const string range02_pop = "range02_pop";
    private const string range03_pop = "range03_pop";

    /// <summary>
    /// All zero: the switch is off and every style's interval is disabled.
    /// </summary>
    private static int _Uopen = 0;
    private static int _Urange01_pop = 0;
    private static int _Urange02_pop = 0;
    private static int _Urange03_pop = 0;

    private static bool _inited;
    private static bool _initSucceed;
 

    public static void InitOnlineParams()
    {
        // Only a complete run blocks re-entry. An empty table leaves _initSucceed false, so the
        // next call retries.
        if (_inited && _initSucceed) {
            Debug.Log("不要重复初始化");
            return;
        }

        _inited = true;

        string str = MagicSDKUtil.MagicGetOnlineParam(intestitial_start_level);
        Debug.Log("intestitial_start_level = " + str);

        if (string.IsNullOrEmpty(str)) {
            Debug.Log("Obvevan后台参数为空，运营接锅~");
            _initSucceed = false;
            return;
        }

        string str_open = MagicSDKUtil.ParseUMengOnlineConfig(str, open);
        if (string.IsNullOrEmpty(str_open))
            Debug.Log("Obvevan后台参数为空，start_level ，运营接锅~");
      else {

            // A failed parse leaves 0 in the field through the out argument, and the else branch
            // sets it to 0 explicitly, so the switch stays off.
            if (int.TryParse(str_open, out _Uopen))
            {
            }

     else {
                _Uopen = 0;
                Debug.Log("-----------------------------------------------");
            }
        }

        //range01
        string str_range01 = MagicSDKUtil.ParseUMengOnlineConfig(str, range01_pop);
        if (string.IsNullOrEmpty(str_range01))
            Debug.Log("Obvevan后台参数为空，range01_pop ，运营接锅~");
        else
        {

            // Negative or unparsable values become 0, which disables Range01. The same rule
            // applies to Range02 and Range03 below.
            if (int.TryParse(str_range01, out _Urange01_pop))
            {
                if (_Urange01_pop < 0)
                    _Urange01_pop = 0;
            }
       else {
                _Urange01_pop = 0;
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
                    _Urange02_pop = 0;
            }

          else
                _Urange02_pop = 0;
        }

        //range03
        string str_range03 = MagicSDKUtil.ParseUMengOnlineConfig(str, range03_pop);
        if (string.IsNullOrEmpty(str_range03))
            Debug.Log("Obvevan后台参数为空，range03_pop ，运营接锅~");
      else {
            if (int.TryParse(str_range03, out _Urange03_pop))
            {
                if (_Urange03_pop < 0)
                    _Urange03_pop = 0;
            }

     else
                _Urange03_pop = 0;
        }

        Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);

        _initSucceed = true;

    }

    public static bool AutoShowStartLevelAD(MObvevanADModule.ADplayerStyle style, int startlevelCount)
    {
        Debug.Log("startlevelCount = " + startlevelCount);
        Debug.Log("style = " + style);
        Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);

        {
            // Example: with open set to 1 and a Range03 interval of 3, count 9 gives 9 % 3 == 0
            // and shows the ad; count 10 does not. With the zero defaults the interval check fails
            // first, so the modulo never divides by zero.
            if (_Uopen == 1)
            {

                switch (style)
                {
                    case MObvevanADModule.ADplayerStyle.Range01:
                        if (_Urange01_pop > 0 && startlevelCount % _Urange01_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                    case MObvevanADModule.ADplayerStyle.Range02:

                        if (_Urange02_pop > 0 && startlevelCount % _Urange02_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                    case MObvevanADModule.ADplayerStyle.Range03:
                        if (_Urange03_pop > 0 && startlevelCount % _Urange03_pop == 0)
                        {
                            MagicSDKUtil.MagicShowInterstitial();
                            return true;
                        }
                        break;
                }

            }

        }
        // Returned whenever the switch is off, the style is None, or the count misses the
        // interval.
        return false;
    }

}
