/*
 * Gets the time from a server over UnityWebRequest and parses the reply as Unix seconds. It
 * records that server time together with the local time at arrival, and LateUpdate then
 * extrapolates a current server time from the elapsed local time. GetServerTime() returns that
 * extrapolated value, or local Now before any reply and starts a fetch. Each resume from pause
 * schedules a refresh 10 frames later. One callBack field is shared, so a new request replaces a
 * callback still waiting.
 */
using UnityEngine;
using System;
using System.Collections;
using Dalmevia;
using UnityEngine.Networking;

public class MGetServerTime : MagicSingleton<MGetServerTime>
{
    static string wechaturl = "https://wechatlogin.example/time.php";//微信以下接口
    static string londunurl = "http://pvp.example/time.php";   //london

    /// <summary>
    /// False until the first successful parse, so LateUpdate does not extrapolate from MinValue.
    /// </summary>
    bool _isBeginCoculateDateTime;
    System.DateTime _baseServerDateTime = System.DateTime.MinValue; //第一次服务器时间
    System.DateTime _baseLocalDateTime = System.DateTime.MinValue;  //第一次本地时间
    System.DateTime _preServerDateTime = System.DateTime.MinValue;
    /// <summary>
    /// Positive values are a frame countdown to a refresh. It starts at -1 and is set to -99 after
    /// a refresh, and both values leave Update idle.
    /// </summary>
    int _delayOnPauseOperate = -1;

    Action<DateTime> callBack;

    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        RefreshServerTime();
    }

    public static event System.Action<DateTime> onUpdateServerTimeCallBack;

    /// <summary>
    /// 获取服务器时间 如果没有成功联网则返回本地时间
    /// </summary>
    /// <returns></returns>
    public DateTime GetServerTime()
    {
        if (this._preServerDateTime != System.DateTime.MinValue)
        {
            return this._preServerDateTime;
        }

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The request is asynchronous, so this call still returns local Now; a later call sees
            // the server-based value.
            GetServerTime(null);
        }

        return System.DateTime.Now;
    }

    void Update()
    {
        if (this._delayOnPauseOperate > 0)
        {
            this._delayOnPauseOperate--;

            if (this._delayOnPauseOperate <= 0)
            {
                this.RefreshServerTime();
                // Moves the counter below zero so the refresh fires once for each resume.
                this._delayOnPauseOperate = -99;
            }
        }
    }

    /// <summary>
    /// 每五十帧更新本地推算时间
    /// </summary>
    void LateUpdate()
    {
        // Runs only on frames divisible by 50, so the cached value can lag by up to 49 frames.
        // Example: base server time 12:00:00 and 300 local seconds since the reply give 12:05:00.
        if (Time.frameCount % 50 == 0 && _isBeginCoculateDateTime)
        {
            _preServerDateTime = _baseServerDateTime.AddTicks((DateTime.Now - _baseLocalDateTime).Ticks);
        }
    }

    /// <summary>
    /// 强制刷新服务器时间
    /// </summary>
    public void RefreshServerTime()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            GetServerTime(null);
        }
    }

    /// <summary>
    /// 服务器时间回调赋值
    /// </summary>
    /// <param name="time"></param>
    void ServerDateTimeCallBack(DateTime time)
    {
        _baseServerDateTime = time;
        _preServerDateTime = time;
        // The local reference is taken when the reply is handled, so network delay is not
        // corrected.
        _baseLocalDateTime = DateTime.Now;
        _isBeginCoculateDateTime = true;
        
        if (onUpdateServerTimeCallBack != null)
        {
            onUpdateServerTimeCallBack(time);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            this._delayOnPauseOperate = 10;
        }
    }

    /// <summary>
    /// Every path ends with a callback still set receiving a value exactly once: the parsed time,
    /// the last known server time, or local Now.
    /// </summary>
    IEnumerator SendUrl(string url)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            // On a network error only the log runs here, and the fallback at the end still answers
            // the callback.
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else if (www.responseCode == 200)
            {
                string text = www.downloadHandler.text;
                Debug.Log(text);

                if (!string.IsNullOrEmpty(text))
                {
                    try
                    {
                        // Text that is not plain digits throws while being converted, which lands
                        // in the catch below.
                        System.DateTime time = this.GetDateTime(text);
                        Debug.Log(time.ToString());
                        if (callBack != null)
                        {
                            callBack(time);
                            // The callback is cleared before ServerDateTimeCallBack runs, so the
                            // fallback at the end cannot call it a second time.
                            callBack = null;
                        }
                        this.ServerDateTimeCallBack(time);
                    }
                    catch (System.Exception e)
                    {
                        if (callBack != null)
                        {
                            if (_preServerDateTime != System.DateTime.MinValue)
                            {
                                callBack(_preServerDateTime);
                            }
                            else
                            {
                                callBack(System.DateTime.Now);
                            }

                            callBack = null;
                        }

                        Debug.LogError(e.Message);
                    }
                }
            }

            if (callBack != null)
            {
                callBack(_preServerDateTime != System.DateTime.MinValue ? _preServerDateTime : System.DateTime.Now);
                callBack = null;
            }
        }

    }

    /// <summary>
    /// With a null or empty url nothing starts, and the callback is never invoked.
    /// </summary>
    public void GetServerTime(string url, Action<DateTime> callBack)
    {
        if (!string.IsNullOrEmpty(url))
        {
            this.callBack = callBack;
            StartCoroutine("SendUrl", url);
        }
    }


    /// <summary>
    /// Always queries the london address; a null callBack still refreshes the cached time.
    /// </summary>
    public void GetServerTime(Action<System.DateTime> callBack)
    {
        if(!string.IsNullOrEmpty(londunurl))
        {
            this.callBack = callBack;
            StartCoroutine("SendUrl", londunurl);
        }
    }

    /// <summary>
    /// C#DateTime时间格式转换为Unix时间戳格式
    /// </summary>
    /// <param name="dt">需要转换的时间</param>
    /// <returns>Unix时间戳格式</returns>
    int GetTimeStamp(DateTime dt)
    {
        DateTime dtStart = new DateTime(1970, 1, 1, 8, 0, 0);
        // Convert.ToInt32 rounds to whole seconds and throws for dates past the Int32 range.
        int timeStamp = Convert.ToInt32((dt - dtStart).TotalSeconds);
        return timeStamp;
    }

    /// <summary>
    /// 时间戳转为C#格式时间
    /// </summary>
    /// <param name="timeStamp">10位</param>
    /// <returns></returns>
    System.DateTime GetDateTime(int timeStamp)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // Seconds are turned into ticks by multiplying by 10,000,000. Example: 1,000,000 seconds
        // give 10,000,000,000,000 ticks, about 11.57 days after the epoch.
        long lTime = ((long)timeStamp) * 10000000;
        TimeSpan toNow = new TimeSpan(lTime);
        DateTime targetDt = dtStart.Add(toNow);
        return targetDt;
    }

    System.DateTime GetDateTime(string timeStamp)
    {
        // The epoch is converted to local time, so the result is local rather than UTC.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // Appending seven zeros to the text gives the same tick count as multiplying by
        // 10,000,000. Example: "1545000000" becomes 15,450,000,000,000,000 ticks.
        long lTime = Convert.ToInt64(timeStamp.Trim() + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        DateTime targetDt = dtStart.Add(toNow);
        return targetDt;
    }
}
