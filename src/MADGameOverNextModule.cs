/*
 * Decides whether to show an interstitial ad when the player starts another round after a game
 * over, using frequencies from the remote config stored under "interstitial_gameover_next".
 * InitOnlineParams parses an on/off flag and three per-group frequencies into static fields
 * through MagicSDKUtil, and AutoShowGameOverNextAD reads them on each call. Its defaults keep ads
 * on without any config: group 2 sees an ad every second count, group 3 on every count, and group
 * 1 none. Init may be repeated until one run receives a non-empty config.
 */
using UnityEngine;

//游戏结束后再来一局时按在线参数的频率弹出插屏广告
public static class MADGameOverNextModule
{
    const string interstitial_gameover_next = "interstitial_gameover_next";
    const string open = "open";
    const string range01_pop = "range01_pop";
    const string range02_pop = "range02_pop";
    const string range03_pop = "range03_pop";



    /// <summary>
    /// Starts at 1, so ads run before init and when no config ever arrives.
    /// </summary>
    static int _Uopen = 1;
    static int _Urange01_pop;
    /// <summary>
    /// Defaults of 2 and 1 give group 2 an ad on every second count and group 3 an ad on every
    /// count.
    /// </summary>
    static int _Urange02_pop = 2;
    static int _Urange03_pop = 1;

    static bool _inited;
    static bool _initSucceed;

    public static void InitOnlineParams()
    {
        if (!_inited || !_initSucceed)
        {
            _inited = true;

            //去Obvevan后台获取参考参数
            string MagicOnlineConfig = MagicSDKUtil.MagicGetOnlineParam(interstitial_gameover_next);
            Debug.Log("interstitial_gameover_next = " + MagicOnlineConfig);

            // An empty config leaves every field, defaults included, as it was and keeps
            // _initSucceed false, so the next call retries.
            if (string.IsNullOrEmpty(MagicOnlineConfig))
            {

                Debug.Log("Obvevan后台参数为空，运营接锅~");
                _initSucceed = false;
            }
            else
            {
                //解析基本的开关字段
                string OPEN = MagicSDKUtil.ParseUMengOnlineConfig(MagicOnlineConfig, open);
                if (string.IsNullOrEmpty(OPEN))
                {
                    Debug.Log("Obvevan后台参数为空，open ，运营接锅~");

                }
                else
                {
                    if (!int.TryParse(OPEN, out _Uopen))
                    {
                        // Text that is not a number falls back to 1, keeping ads on.
                        _Uopen = 1;
                        Debug.Log("-----------------------------------------------");
                    }

                }

                string s1 = MagicSDKUtil.ParseUMengOnlineConfig(MagicOnlineConfig, range01_pop);
                if (string.IsNullOrEmpty(s1))
                {
                    Debug.Log("Obvevan后台参数为空，range01_pop ，运营接锅~");
                }
                else if (int.TryParse(s1, out _Urange01_pop))
                {
                    // Group 1 falls back to 0 (off) for negative or non-numeric values; an empty
                    // field keeps the earlier value.
                    if (_Urange01_pop < 0)
                    {
                        _Urange01_pop = 0;
                    }
                }
                else
                {
                    _Urange01_pop = 0;
                }



                string s2 = MagicSDKUtil.ParseUMengOnlineConfig(MagicOnlineConfig, range02_pop);
                if (string.IsNullOrEmpty(s2))
                {
                    Debug.Log("Obvevan后台参数为空，range02_pop ，运营接锅~");
                }
                else if (int.TryParse(s2, out _Urange02_pop))
                {
                    if (_Urange02_pop < 0)
                    {
                        // Group 2 falls back to its default of 2 for negative or non-numeric
                        // values, not to 0.
                        _Urange02_pop = 2;
                    }
                }
                else
                {
                    _Urange02_pop = 2;
                }

                string s3 = MagicSDKUtil.ParseUMengOnlineConfig(MagicOnlineConfig, range03_pop);
                if (string.IsNullOrEmpty(s3))
                {
                    Debug.Log("Obvevan后台参数为空，range03_pop ，运营接锅~");
                }
                else if (int.TryParse(s3, out _Urange03_pop))
                {
                    if (_Urange03_pop < 0)
                    {
                        // Group 3 falls back to its default of 1, so a bad value gives an ad on
                        // every count.
                        _Urange03_pop = 1;
                    }
                }
                else
                {
                    _Urange03_pop = 1;
                }
                // _initSucceed is set below even when single fields were missing, so a partial
                // config also ends the retries.
                Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);
                _initSucceed = true;

            }
        }
        else
        {
            Debug.Log("不要重复初始化");

        }

    }


    #region 游戏结束再来一局时按频率调用插屏广告
    public static bool AutoShowGameOverNextAD(MObvevanADModule.ADplayerStyle style, int gameovernextCount)
    {
        Debug.Log("gameovernextCount = " + gameovernextCount);
        Debug.Log("style = " + style);
        Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);
        // With the flag at any value other than 1, every style returns false.
        if (_Uopen == 1)
        {
            switch (style)
            {
                case MObvevanADModule.ADplayerStyle.Range01:
                    {
                        if (_Urange01_pop > 0)
                        {
                            // An ad shows when the count is a multiple of N: N = 2 gives ads on
                            // counts 2, 4, 6, and N = 1 on every count, including 0. The > 0 check
                            // avoids a modulo by zero.
                            if (gameovernextCount % _Urange01_pop == 0)
                            {
                                MagicSDKUtil.MagicShowInterstitial();
                                // true tells the caller an ad was requested; every other path ends
                                // in false.
                                return true;
                            }
                        }
                       
                    }
                    break;
                case MObvevanADModule.ADplayerStyle.Range02:
                    {
                        if (_Urange02_pop > 0)
                        {
                            if (gameovernextCount % _Urange02_pop == 0)
                            {
                                MagicSDKUtil.MagicShowInterstitial();
                                return true;
                            }
                        }
                    }
                    break;
                case MObvevanADModule.ADplayerStyle.Range03:
                    {
                        if (_Urange03_pop > 0)
                        {
                            if (gameovernextCount % _Urange03_pop == 0)
                            {
                                MagicSDKUtil.MagicShowInterstitial();
                                return true;
                            }
                        }
                    }
                    break;
               
                default:
                    break;
            }
        }
        
        return false;
    }
    #endregion
}
