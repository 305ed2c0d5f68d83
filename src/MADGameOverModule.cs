/*
 * Decides after each game over whether to show an interstitial ad, using frequencies read from a
 * remote config string. InitOnlineParams fetches the config under "interstitial_gameover" through
 * MagicSDKUtil, parses an on/off flag and three per-group frequencies, and stores them in static
 * fields. AutoShowGameOverAD then reads those fields on every call. If init has not succeeded, the
 * defaults apply: the flag is 0, so no ad is shown. Init may be called again until one run
 * receives a non-empty config.
 */
using UnityEngine;

//游戏结束时按在线参数的频率弹出插屏广告
public static class MADGameOverModule
{
    const string interstitial_gameover = "interstitial_gameover";
    const string open = "open";
    const string range01_pop = "range01_pop";
    const string range02_pop = "range02_pop";
    const string range03_pop = "range03_pop";



    /// <summary>
    /// 1 turns ads on; any other value turns them off. It starts at 0, so nothing shows until a
    /// config sets it.
    /// </summary>
    static int _Uopen = 0;
    /// <summary>
    /// Each group's value N means an ad on every N-th game over for that group; 0 turns the group
    /// off.
    /// </summary>
    static int _Urange01_pop;
    static int _Urange02_pop;
    static int _Urange03_pop;

        /// <summary>
        /// _inited alone does not block re-initialising; only a run that received a config sets
        /// _initSucceed and stops further attempts.
        /// </summary>
        static bool _inited;
        static bool _initSucceed;

        public static void InitOnlineParams()
        {
        if (!_inited || !_initSucceed)
        {
            _inited = true;

            //去Obvevan后台获取参考参数
            string MagicOnlineConfig = MagicSDKUtil.MagicGetOnlineParam(interstitial_gameover);
            Debug.Log("interstitial_gameover = " + MagicOnlineConfig);

            // An empty config leaves every field as it was and keeps _initSucceed false, so the
            // next call tries again.
            if (string.IsNullOrEmpty(MagicOnlineConfig))
            {

                Debug.Log("Obvevan后台参数为空，运营接锅~");
                _initSucceed = false;
            }
            else
            {
                //解析基本的开关字段
                string OPEN = MagicSDKUtil.ParseUMengOnlineConfig(MagicOnlineConfig, open);
                // A missing open field keeps the earlier value; text that is not a number resets
                // it to 0, which turns ads off.
                if (string.IsNullOrEmpty(OPEN))
                {
                    Debug.Log("Obvevan后台参数为空，open ，运营接锅~");

                }
                else
                {
                    if (!int.TryParse(OPEN, out _Uopen))
                    {
                        _Uopen = 0;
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
                    // A negative frequency becomes 0 and turns the group off; text that is not a
                    // number also gives 0, while an empty field keeps the earlier value. The other
                    // two groups follow the same rules.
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
                        _Urange02_pop = 0;
                    }
                }
                else
                {
                    _Urange02_pop = 0;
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
                        _Urange03_pop = 0;
                    }
                }
                else
                {
                    _Urange03_pop = 0;
                }
                Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);
                // Set even when some fields were missing, so a partial config still ends the
                // retries.
                _initSucceed = true;

            }
        }
        else
        {
            Debug.Log("不要重复初始化");

        }

    }


  

    #region 游戏结束时按频率调用插屏广告
    public static bool AutoShowGameOverAD(MObvevanADModule.ADplayerStyle style,int gameoverCount)
    {
        Debug.Log("gameoverCount = " + gameoverCount);
        Debug.Log("style = " + style);
        Debug.Log("_Uopen = " + _Uopen + ",_Urange01_pop = " + _Urange01_pop + ",_Urange02_pop = " + _Urange02_pop + ",_Urange03_pop = " + _Urange03_pop);
        // With the flag off, every style returns false without showing anything.
        if (_Uopen==1)
        {
            switch (style)
            {
                case MObvevanADModule.ADplayerStyle.Range01:
                    {
                        if (_Urange01_pop>0)
                        {
                            // An ad shows when the count is a multiple of N: N = 3 gives ads on
                            // counts 3, 6, 9 and also on 0. The > 0 check above avoids a modulo by
                            // zero.
                            if (gameoverCount % _Urange01_pop==0)
                            {
                                MagicSDKUtil.MagicShowInterstitial();
                                // true tells the caller an ad was requested; a non-multiple count,
                                // a disabled group or an unknown style falls through to false.
                                return true;
                            }
                        }
                       
                    }
                    break;
                case MObvevanADModule.ADplayerStyle.Range02:
                    {
                        if (_Urange02_pop > 0)
                        {
                            if (gameoverCount % _Urange02_pop == 0)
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
                            if (gameoverCount % _Urange03_pop == 0)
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
