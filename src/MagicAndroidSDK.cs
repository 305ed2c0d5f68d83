/*
 * Receives ad, exit and task-reward messages that the Android side sends as plain strings, and
 * turns them into C# calls. Callers register handlers per ad kind through SetVideoCallBack and
 * SetIntertialADClosedCallback, which are kept in two dictionaries keyed by message type.
 * GetSDKMessage splits each comma-separated message, runs the matching dictionary handler first
 * and then the matching static Action event. The object is a persistent singleton, so registered
 * handlers stay in place across scene changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// unity调用安卓sdk方法 
/// </summary>
public class MagicAndroidSDK : MagicSingleton<MagicAndroidSDK>
{

    /// <summary>
    /// 获取任务奖励回调函数
    /// </summary>
    public static System.Action<string, int> OnGetTaskRewardsCallBack;

    /// <summary>
    /// 插页广告点击事件回调函数
    /// 参数为广告点击查看类型
    /// </summary>
    public static System.Action<string, string> OnClickInterstitialADCallBack;
    /// <summary>
    /// 插页广告关闭事件回调函数
    /// 参数为广告点击查看类型
    /// </summary>
    public static System.Action<string, string> OnCloseInterstitialADCallBack;

    /// <summary>
    /// 视频广告点击查看回调
    /// 参数为广告点击查看类型
    /// </summary>
    public static System.Action<string, string> OnClickVideoADCallBack;
    /// <summary>
    /// 视频广告奖励领取回调
    /// 参数为广告点击查看类型
    /// </summary>
    public static System.Action<string, string> OnRewardVideoADCallBack;
    /// <summary>
    /// 视频广告关闭回调
    /// 参数为广告点击查看类型
    /// </summary>
    public static System.Action<string, string> OnCloseVideoADCallBack;

    /// <summary>
    /// 视频广告回调函数列表
    /// </summary>
    Dictionary<string, System.Action> _dict2VideoCallBack = new Dictionary<string, System.Action>();
    /// <summary>
    /// 插页广告回调函数列表
    /// </summary>
    Dictionary<string, System.Action> _dict2IsAdCallBack = new Dictionary<string, System.Action>();

    #region 单例对象生命周期事件
    private void Start()
    {
        // Keeps this object across scene loads, so the handlers stored in the dictionaries are not
        // lost when the scene changes.
        GameObject.DontDestroyOnLoad(gameObject);
    }
    #endregion


    #region 视频广告回调函数管理
    /// <summary>
    /// 设置视频广告回调函数
    /// </summary>
    /// <param name="rewardedAction"></param>
    /// <param name="closedAciton"></param>
    public void SetVideoCallBack(System.Action rewardedAction, System.Action closedAciton)
    {
        // Replaces rather than adds: whether or not the key exists, the entry ends up holding
        // exactly rewardedAction (null if null is passed), so calling this again never makes one
        // reward fire twice.
        if (!_dict2VideoCallBack.ContainsKey(AdConstants.MT_onRewarded))//不存在
        {
            _dict2VideoCallBack.Add(AdConstants.MT_onRewarded, null);
            _dict2VideoCallBack[AdConstants.MT_onRewarded] += rewardedAction;
        }
        else
        {
            _dict2VideoCallBack[AdConstants.MT_onRewarded] = null;
            _dict2VideoCallBack[AdConstants.MT_onRewarded] += rewardedAction;
        }

        // Same replace logic for the close handler; a later reward message clears this entry
        // again, see GetSDKMessage.
        if (!_dict2VideoCallBack.ContainsKey(AdConstants.MT_onAdClosed))//不存在
        {
            _dict2VideoCallBack.Add(AdConstants.MT_onAdClosed, null);
            _dict2VideoCallBack[AdConstants.MT_onAdClosed] += closedAciton;
        }
        else
        {
            _dict2VideoCallBack[AdConstants.MT_onAdClosed] = null;
            _dict2VideoCallBack[AdConstants.MT_onAdClosed] += closedAciton;
        }
    }
    #endregion

    #region 插页广告回调函数管理

    /// <summary>
    /// 设置插页广告被关闭的回调函数
    /// </summary>
    /// <param name="action"></param>
    public void SetIntertialADClosedCallback(System.Action action)
    {
        string adcontsMT = AdConstants.MT_onAdClosed;
        // Any earlier close handler is dropped before the new one is combined in. It is not
        // removed after running, so it fires on every later interstitial close until it is
        // replaced.
        if (!_dict2IsAdCallBack.ContainsKey(adcontsMT))//不存在
        {
            _dict2IsAdCallBack.Add(adcontsMT, null);
        }
        else
        {
            _dict2IsAdCallBack[adcontsMT] = null;
        }
        _dict2IsAdCallBack[adcontsMT] += action;
    }
    #endregion

    #region 安卓调用Unity方法们

    /// <summary>
    /// Sdk回调函数
    /// 获取Android SDK返回数据，调用的回调函数
    /// </summary>
    /// <param name="str"></param>
    public void GetSDKMessage(string str)
    {
        // Fields by index: 0 message type, 1 ad type, 2 reward text (only logged at the end). A
        // string with fewer than four fields makes the indexing throw IndexOutOfRangeException.
        // Example: "onAdClosed,interstitial,a,b" runs the interstitial close handler, then
        // OnCloseInterstitialADCallBack.
        string[] strTemp = str.Split(new char[] { ',' });
        string messageType = strTemp[0];
        string type = strTemp[1];
        string rewardMsg = strTemp[2];
        string msg = strTemp[3];
        string key = messageType;
        // Other message types such as onAdError or onAdShow, and ad types other than interstitial
        // and video, reach only the final log.
        if (type == AdConstants.TYPE_INTERSTITIAL)
        {
            if (key == AdConstants.MT_onAdClosed)//插页广告关闭事件
            {
                if (_dict2IsAdCallBack.ContainsKey(key) && _dict2IsAdCallBack[key]!=null)
                {
                    _dict2IsAdCallBack[key]();
                }

                if (OnCloseInterstitialADCallBack!=null)
                {
                    OnCloseInterstitialADCallBack(type,key);
                }
            }
            else if (key == AdConstants.MT_onAdClicked)//插页广告点击事件
            {
                if (OnClickInterstitialADCallBack!=null)
                {
                    OnClickInterstitialADCallBack(type, key);
                }
            }
        }

        if (type == AdConstants.TYPE_VIDEO)
        {
            if (key == AdConstants.MT_onRewarded)//视频奖励领取
            {
                if (_dict2VideoCallBack.ContainsKey(key) && _dict2VideoCallBack[key] != null)
                {
                    _dict2VideoCallBack[key]();
                    // After a reward the video close handler is wiped, so the close message that
                    // follows the same video does not also run the close action. Example:
                    // SetVideoCallBack(give, back), then "onRewarded,video,a,b" runs give, and a
                    // later "onAdClosed,video,a,b" runs only OnCloseVideoADCallBack. The wipe
                    // happens only when a reward handler was registered.
                    if (_dict2VideoCallBack.ContainsKey(AdConstants.MT_onAdClosed))
                    {
                        _dict2VideoCallBack[AdConstants.MT_onAdClosed] = null;
                    }
                    UnityEngine.Debug.Log("广告视频回调，成功获取奖励");
                }

                if (OnRewardVideoADCallBack != null)
                {
                    OnRewardVideoADCallBack(type,key);
                }
            }
            else if (key == AdConstants.MT_onAdClosed)//视频广告关闭
            {
                // Still set only if no reward was handled since the last SetVideoCallBack.
                if (_dict2VideoCallBack.ContainsKey(key) && _dict2VideoCallBack[key] != null)
                {
                    _dict2VideoCallBack[key]();
                    UnityEngine.Debug.Log("广告视频回调，中途关闭视频");
                }

                if (OnCloseVideoADCallBack != null)
                {
                    OnCloseVideoADCallBack(type, key);
                }
            }
            else if (key == AdConstants.MT_onAdClicked)//视频广告点击事件
            {
                if (OnClickVideoADCallBack!=null)
                {
                    OnClickVideoADCallBack(type, key);
                }
            }
        }
        Debug.Log("广告回调" + messageType + "," + type + "," + rewardMsg);
    }
    public void GetExitListenerCallBack(string str)
    {
        // Only the exact string "onExit" exits; anything else, including null, is just logged.
        if (str == "onExit")
        {
            MagicSingleton<MagicSdk>.Instance.Exit();

        }
        Debug.Log("退出回调 ： " + str);
    }

    public void GetGDRPListenerCallBack(string str)
    {
        Debug.Log("欧盟监听回调 ： " + str);
    }

    /// <summary>
    /// 获取任务奖励回调函数
    /// </summary>
    /// <param name="str"></param>
    void GetTaskRewardsCallBack(string str)
    {
        // Expects "name,count": "coins,50" gives OnGetTaskRewardsCallBack("coins", 50). Empty
        // input or any other field count is ignored, and a non-numeric count makes Convert.ToInt32
        // throw FormatException.
        if (!string.IsNullOrEmpty(str))
        {
            string[] rewardNameAndCount = str.Split(new char[] { ',' });
            if (rewardNameAndCount.Length==2)
            {
                UnityEngine.Debug.Log("Reward Name = " + rewardNameAndCount[0]);
                UnityEngine.Debug.Log("Reward Count = " + rewardNameAndCount[1]);
                int count = System.Convert.ToInt32(rewardNameAndCount[1]);
                if (OnGetTaskRewardsCallBack != null)
                {
                    OnGetTaskRewardsCallBack(rewardNameAndCount[0],count);
                }
            }
        }
    }
    #endregion
}
