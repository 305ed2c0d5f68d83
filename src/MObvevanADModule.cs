/*
 * Sorts players into activity styles by unlocked level, using two thresholds from the "user_range"
 * online table. The ad modules branch on the style that GetPlayerStyle returns. If
 * InitOnlineParams has not succeeded, the built-in thresholds of 20 and 49 apply.
 */
using UnityEngine;
using UnityEngine.UI;

public class MObvevanADModule
{
    private const string user_range = "user_range";
    private const string range01 = "range01";
    private const string range02 = "range02";

    private static int Urange01 = 20;

    private static int Urange02 = 49;


    private static bool _inited;
    private static bool _initSucceed;

    public static void InitOnlineParams()
    {
        // An empty table leaves _initSucceed false, so later calls retry.
        if (_inited && _initSucceed)
            return;

        _inited = true;

        string str_user_range = MagicSDKUtil.MagicGetOnlineParam(user_range);
        Debug.Log("user_range = " + str_user_range);

        if (string.IsNullOrEmpty(str_user_range))
        {
            Debug.Log("Obvevan后台参数为空，运营接锅~");
            _initSucceed = false;
            return;
        }

        string str_range01 = MagicSDKUtil.ParseUMengOnlineConfig(str_user_range, range01);

        // A missing key yields an empty result, which fails TryParse and falls back like a bad
        // value. Zero and negative values fall back as well.
        if (int.TryParse(str_range01, out Urange01))
        {
            if (Urange01 <= 0)
                Urange01 = 20;
        }
        else
        {
            Urange01 = 20;
        }

        string str_range02 = MagicSDKUtil.ParseUMengOnlineConfig(str_user_range, range02);

        if (int.TryParse(str_range02, out Urange02))
        {
            if (Urange02 <= 0)
                Urange02 = 20;
        }
        else
        {
            Urange02 = 20;
        }

        _initSucceed = true;
    }

    public enum ADplayerStyle
    {
        None,
        Range01,
        Range02,
        Range03
    }

    /// <summary>
    /// 根据关卡进度获取玩家用户活跃度取值
    /// </summary>
    /// <param name="unlocklevel"></param>
    /// <returns></returns>
    public static ADplayerStyle GetPlayerStyle(int unlocklevel)
    {
        // Example with thresholds 20 and 49: level 50 or above gives Range03, levels 21–49 give
        // Range02, and 20 or below gives Range01. None is never returned.
        if (unlocklevel >= Urange02 + 1)
        {
            return ADplayerStyle.Range03;
        }
        else if (unlocklevel <= Urange02 && unlocklevel > Urange01)
        {
            return ADplayerStyle.Range02;
        }
        else
        {
            return ADplayerStyle.Range01;
        }
    }

}
