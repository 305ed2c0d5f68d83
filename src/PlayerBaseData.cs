/*
 * Tracks player statistics in PlayerPrefs: three per-day arrays (login marks, seconds played,
 * video ads watched) whose last element is treated as the current day, plus the versions played
 * and running counters for ad views, ad clicks and payments. Start first records the app version,
 * then aligns the per-day arrays with today's date and loads them into the fields. Update adds
 * play time to the last element once a minute, and OnDestroy flushes the rest. The Add methods
 * read a stored counter, add to it, write it back and return the new value.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
/// <summary>
/// 玩家基础数据
/// 玩家游戏时长
/// 登录天数
/// 试玩版本
/// 播放广告视频次数
/// 点击广告视频次数
/// 播放插屏广告次数
/// 点击插屏广告次数
/// 玩家付费金额
/// 玩家付费次数
/// </summary>
public class PlayerBaseData : MagicSingleton<PlayerBaseData>
{
    /// <summary>
    /// Obtained lazily in Update; no play time is counted until it is non-null.
    /// </summary>
    private MArchiveModule archive;
    /// <summary> 临时游戏时长 </summary>
    float _tempPlayTime = 0;
    /// <summary> 游戏时长回调，用于更新游戏外部当前玩家游戏时长显示 </summary>
    public Action<float> onCalAllPlayTime;

    /// <summary>
    /// Frames still to skip before timing resumes; set to 3 by OnApplicationPause and counted down
    /// once per Update.
    /// </summary>
    private int _help2CalTime = 0;

    /// <summary>
    /// CheckAndUpdateLoginData keeps these three arrays the same length, one slot per calendar day
    /// since the first recorded launch, with today last. They stay null if the login check finds
    /// the clock moved backwards.
    /// </summary>
    int[] _logindays;//登录天数的存储变量
    float[] _playtimes;//游戏时长存储变量
    int[] _watchVideoTime;//每天播放广告的次数

    #region 对象生命周期事件
    private void Awake()
    {
        Debug.Log("UnityVerison = " + Application.unityVersion
            + ", GameVerson  = " + Application.version
            + ",InstallerName = " + Application.installerName
            + ", InstallMode = " + Application.installMode);
    }
    private void Start()
    {
        DontDestroyOnLoad(this);
        CheckAndUpdateVersonExperience();
        // Must run before Update can save play time or AddWatchVideoAdCount can record anything,
        // because it fills the array fields.
        CheckAndUpdateLoginData();
    }

    private void Update()
    {
        if (archive == null)
        {
            archive = V.ArchiveModule<MArchiveModule>();
            return;
        }
        // Uses unscaled time, so slow motion or a zero timeScale still counts. The sum is written
        // only once it reaches 60 seconds. Example: 59.99 s accumulated plus a 0.02 s frame gives
        // 60.01 s, which is added to today's slot and to archive.DayPlayTime, then reset to 0.
        if (_help2CalTime <= 0)
        {
            _tempPlayTime += Time.unscaledDeltaTime;
            if (_tempPlayTime >= 60f)
            {
                // If the per-day arrays never loaded, the accumulator keeps growing and nothing is
                // saved.
                if (_playtimes != null)
                {
                    archive.DayPlayTime += _tempPlayTime;
                    float lastDayData = _playtimes[_playtimes.Length - 1] += _tempPlayTime;
                    //保存数据
                    PlayTimeEveryDay = _playtimes;
                    _tempPlayTime = 0;
                    if (onCalAllPlayTime != null)
                    {
                        // Reports the archive's day total, not the per-day array value.
                        onCalAllPlayTime(archive.DayPlayTime);
                    }
                }
            }
        }
        else
            _help2CalTime--;

    }

    private void OnApplicationPause(bool pause)
    {
        // Only pausing sets the skip counter; resuming does nothing here, so the skipped frames
        // are simply the first three Update calls after the app comes back.
        if (pause)
        {
            _help2CalTime = 3;//延时暂停游戏计时3帧
            Debug.Log("暂停游戏");
        }
        else
        {
            Debug.Log("恢复游戏");
        }
    }

    protected override void OnDestroy()
    {
        //退出游戏时保存数据
        if (_playtimes != null)
        {
            // Adds the unflushed seconds to today's slot only; archive.DayPlayTime does not
            // receive them.
            float lastDayData = _playtimes[_playtimes.Length - 1] += _tempPlayTime;
            //保存数据
            PlayTimeEveryDay = _playtimes;
            _tempPlayTime = 0;
        }
        base.OnDestroy();
    }
    #endregion

    #region  玩家登录天数相关
    /// <summary>
    /// 检查更新玩家登录天数数据
    /// 0 可认定为同一天玩家再次登录
    /// 正数 表示玩家上一次登录与玩家这次登录相差的天数 
    /// 负数 玩家系统时间不正确
    /// </summary>
    private void CheckAndUpdateLoginData()
    {
        DateTime lastLoginTime = LastLoginDaysTime;
        // Compares dates only, so 23:59 yesterday and 00:01 today count as one day apart.
        int result = DateTime.Compare(DateTime.Now.Date, lastLoginTime.Date);
        // Saved before branching, so a second call on the same day compares equal and takes the
        // result == 0 path; on a backwards clock this still overwrites the stored time.
        LastLoginDaysTime = DateTime.Now;//保存新的登录时间，免得多次操作
        if (result > 0)//已经记录了上次登录的时间 隔了1天或更多天登录游戏
        {
            TimeSpan timeSpan = DateTime.Now.Date - lastLoginTime.Date;
            Debug.Log("timeSpan : days = " + timeSpan.Days.ToString());
            Debug.Log(string.Format("timeSpan.days = {0} , 离上一次登录相差 {0} 天。", timeSpan.Days));
            int addDays = timeSpan.Days;
            if (addDays > 0)//增加登录天数存储的数组外面之前的记录
            {
                // Extends rather than rewrites: new slots default to 0 and only today's slot is
                // set to 1, so each skipped day stays 0. Example: stored [1,1] with the last login
                // three days ago gives [1,1,0,0,1].
                int[] loginDays = LoginDaysInDisk;
                int[] newLoginDays = new int[loginDays.Length + addDays];
                loginDays.CopyTo(newLoginDays, 0);
                newLoginDays[newLoginDays.Length - 1] = 1;//保存
                LoginDaysInDisk = newLoginDays;
                _logindays = newLoginDays;

                float[] playTimes = new float[newLoginDays.Length];
                float[] lastPlayTimes = PlayTimeEveryDay;
                // Copies all old play times when the stored array is shorter; otherwise only the
                // first entries are copied, so a longer stored array is cut to the login array's
                // length.
                if (lastPlayTimes.Length < playTimes.Length)
                {
                    lastPlayTimes.CopyTo(playTimes, 0);
                }
                else
                    for (int i = 0; i < playTimes.Length; i++)
                    {
                        playTimes[i] = lastPlayTimes[i];
                    }
                //保存游戏时长数据
                PlayTimeEveryDay = playTimes;
                _playtimes = playTimes;

                // Same resize for video counts; the loop bound playTimes.Length equals
                // videoTimesTemp.Length.
                int[] videoTimesTemp = new int[newLoginDays.Length];
                int[] lastVideoTimes = VideoTimeEveryDay;
                if (lastVideoTimes.Length < videoTimesTemp.Length)
                {
                    lastVideoTimes.CopyTo(videoTimesTemp, 0);
                }
                else
                    for (int i = 0; i < playTimes.Length; i++)
                    {
                        videoTimesTemp[i] = lastVideoTimes[i];
                    }
                VideoTimeEveryDay = videoTimesTemp;
                _watchVideoTime = videoTimesTemp;
            }
        }
        else if (result == 0)//记录中登录过的最近的时间的 天 和现在的这一天是一样的
        {
            // No stored login array is treated as a first launch, so all three arrays start with a
            // single slot for today, and PlayerPrefs.Save writes them to disk at once.
            if (!PlayerPrefs.HasKey("MAGILogindaysInDisk"))
            {
                _logindays = new int[] { 1 };
                LoginDaysInDisk = _logindays;
                _playtimes = new float[] { 0 };
                PlayTimeEveryDay = _playtimes;
                _watchVideoTime = new int[] { 0 };
                VideoTimeEveryDay = _watchVideoTime;
                PlayerPrefs.Save();
                Debug.Log(" First Login Game.");
            }
            else
            {
                _logindays = LoginDaysInDisk;
                _playtimes = PlayTimeEveryDay;
                _watchVideoTime = VideoTimeEveryDay;
                Debug.Log("同一天登录");
            }
        }
        else
        {
            // A negative result means the device date is earlier than the last saved login date;
            // the array fields stay null, so play time and video counts are not recorded in this
            // session.
            Debug.LogWarning("data error");
        }
    }

    private DateTime LastLoginDaysTime
    {
        get
        {
            // A missing key returns now, which makes the caller see the same day; a string that
            // fails to parse returns yesterday, so the caller adds one day.
            if (!PlayerPrefs.HasKey("MAGILastLoginDaysTime"))
            {
                return DateTime.Now;
            }
            else
                try
                {
                    return DateTime.Parse(PlayerPrefs.GetString("MAGILastLoginDaysTime"));
                }
                catch (Exception)
                {
                    return DateTime.Now.AddDays(-1);
                }
        }
        set
        {
            // Written with the default ToString format and read back with DateTime.Parse, both of
            // which depend on the current culture.
            PlayerPrefs.SetString("MAGILastLoginDaysTime", value.ToString());
        }
    }
    private int[] LoginDaysInDisk
    {
        get
        {
            // Changing any stored key string here leaves existing saved data unreachable.
            return PlayerPrefsX.GetIntArray("MAGILogindaysInDisk", 0, 1);
        }
        set
        {
            PlayerPrefsX.SetIntArray("MAGILogindaysInDisk", value);
        }
    }

    public int[] GetLoginDaysInDisk()
    {
        int[] daysArray = LoginDaysInDisk;
        return daysArray;
    }
    #endregion

    #region  玩家每天游戏的时长相关
    private float[] PlayTimeEveryDay
    {
        get
        {
            return PlayerPrefsX.GetFloatArray("AlriRelTimeEveryDay", 0, 1);
        }
        set
        {
            PlayerPrefsX.SetFloatArray("AlriRelTimeEveryDay", value);
        }
    }

    /// <summary>
    /// 获取玩家游戏时长数据
    /// 返回每一天的游戏时长组成的数组
    /// </summary>
    /// <returns> 玩家游戏时长数据</returns>
    public float[] GetPlayTimeEveryDay()
    {
        float[] daysArray = PlayTimeEveryDay;
        return daysArray;
    }
    #endregion

    #region  试玩过的版本相关
    /// <summary>
    /// 玩家玩过的版本，用于区分新老玩家在游戏中对功能的接受程度
    /// （自己游戏中：新玩家可以的功能过了一个版本后不一定给老玩家添加）
    /// </summary>
    private string[] VersonExperience
    {
        get
        {
            return PlayerPrefsX.GetStringArray("MAGIVersonExperience", string.Empty, 0);
        }
        set
        {
            PlayerPrefsX.SetStringArray("MAGIVersonExperience", value);
        }
    }

    private void CheckAndUpdateVersonExperience()
    {
        // Checks the raw key so that a first run writes a one-element list instead of appending to
        // an empty one.
        if (PlayerPrefs.HasKey("MAGIVersonExperience"))
        {
            string[] versons = VersonExperience;
            bool newVersonPlay = true;
            // Appends the running version only if it is not already listed, so each version
            // appears once, in order of first launch. Example: stored ["1.0"] while running "1.1"
            // becomes ["1.0","1.1"]; running "1.0" again changes nothing.
            for (int i = versons.Length - 1; i >= 0; i--)
            {
                if (versons[i] == Application.version)
                {
                    newVersonPlay = false;
                    break;
                }
            }
            if (newVersonPlay)
            {
                string[] newVersons = new string[versons.Length + 1];
                versons.CopyTo(newVersons, 0);
                newVersons[newVersons.Length - 1] = Application.version;
                VersonExperience = newVersons;
            }
        }
        else
        {
            VersonExperience = new string[] { Application.version };
        }
    }
    #endregion

    #region  看广告视频次数

    /// <summary>
    /// 每天看广告的次数，用于查看玩家在游戏里查看广告的使用效果
    /// </summary>
    private int[] VideoTimeEveryDay
    {
        get
        {
            return PlayerPrefsX.GetIntArray("MAGIVideoTimeEveryDay", 0, 1);
        }
        set
        {
            PlayerPrefsX.SetIntArray("MAGIVideoTimeEveryDay", value);
        }
    }

    public int[] GetVideoTimeEveryDay()
    {
        return VideoTimeEveryDay;
    }

    /// <summary>
    /// 看广告视频的总数
    /// </summary>
    private int VideoTimeSUM
    {
        get
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so each counter here starts at zero.
            return PlayerPrefs.GetInt("MAGIVideoTimeSUM");
        }
        set
        {
            PlayerPrefs.SetInt("MAGIVideoTimeSUM", value);
        }
    }

    public int GetVideoTimeSUM()
    {
        return VideoTimeSUM;
    }

    /// <summary>
    /// 播放广告的次数
    /// </summary>
    /// <param name="count">增加的次数</param>
    /// <returns>增加了播放广告后的次数</returns>
    public int AddWatchVideoAdCount(int count = 1)
    {
        int total = 0;
        // Returns today's count, not the total, and returns 0 without recording anything when the
        // per-day array was never loaded. Example: today's slot 2 and count 1 give slot 3, add 1
        // to VideoTimeSUM and return 3.
        if (_watchVideoTime != null)
        {
            total = _watchVideoTime[_watchVideoTime.Length - 1] + count;
            _watchVideoTime[_watchVideoTime.Length - 1] = total;
            VideoTimeEveryDay = _watchVideoTime;

            VideoTimeSUM = VideoTimeSUM + count;
        }
        return total;
    }

    #endregion

    #region 点击广告视频次数

    private int ClickVideoAdTime
    {
        get
        {
            return PlayerPrefs.GetInt("MAGIClickVideoAdTime");
        }
        set
        {
            PlayerPrefs.SetInt("MAGIClickVideoAdTime", value);
        }
    }

    public int GetClickVideoAdTime()
    {
        return ClickVideoAdTime;
    }
    /// <summary>
    /// 点击广告视频次数
    /// </summary>
    /// <param name="count">增加的次数</param>
    /// <returns>增加后的次数</returns>
    public int AddClickVideoCount(int count = 1)
    {
        // Read-add-write with no bounds check, so a negative count lowers the stored value.
        int total = 0;
        total = ClickVideoAdTime + count;
        ClickVideoAdTime = total;
        return total;
    }
    #endregion

    #region 看完插屏广告次数
    private int ViewEndISAdTime
    {
        get
        {
            return PlayerPrefs.GetInt("MAGIViewEndISAdTime");
        }
        set
        {
            PlayerPrefs.SetInt("MAGIViewEndISAdTime", value);
        }
    }

    public int GetViewEndISAdTime()
    {
        return ViewEndISAdTime;
    }

    public int AddViewEndIntertitialADCount(int count = 1)
    {
        int total = 0;
        total = ViewEndISAdTime + count;
        ViewEndISAdTime = total;
        return total;
    }
    #endregion

    #region 点击插屏广告次数
    private int ClickISAdTime
    {
        get
        {
            return PlayerPrefs.GetInt("MAGIClickISAdTime");
        }
        set
        {
            PlayerPrefs.SetInt("MAGIClickISAdTime", value);
        }
    }

    public int GetClickISAdTime()
    {
        return ClickISAdTime;
    }

    public int AddClickIntertitialADCount(int count = 1)
    {
        int total = 0;
        total = ClickISAdTime + count;
        ClickISAdTime = total;
        return total;
    }
    #endregion

    #region 播放插屏广告次数

    private int ISAdTimeSUM
    {
        get
        {
            return PlayerPrefs.GetInt("MAGIISAdTimeSUM");
        }
        set
        {
            PlayerPrefs.SetInt("MAGIISAdTimeSUM", value);
        }
    }

    public int GetISAdTimeSUM()
    {
        return ISAdTimeSUM;
    }
    #endregion

    #region 玩家付费金额和次数

    private int PlayerCostUSDMoney
    {
        get
        {
            return PlayerPrefs.GetInt("AlriRelerCostUSDMoney");
        }
        set
        {
            PlayerPrefs.SetInt("AlriRelerCostUSDMoney", value);
        }
    }

    public int GetPlayerCostUSDMoney()
    {
        return PlayerCostUSDMoney;
    }

    private int PlayerCostUSDCount
    {
        get
        {
            return PlayerPrefs.GetInt("AlriRelerCostUSDCount");
        }
        set
        {
            PlayerPrefs.SetInt("AlriRelerCostUSDCount", value);
        }
    }

    public int GetPlayerCostUSDCount()
    {
        return PlayerCostUSDCount;
    }

    /// <summary>
    /// Adds money as an int to the stored total; the unit is whatever the caller passes.
    /// </summary>
    public int AddPlayerCostUSDMoney(int money)
    {
        int total = 0;
        total = PlayerCostUSDMoney + money;
        PlayerCostUSDMoney = total;
        return total;
    }

    public int AddPlayerCostUSDCount(int count)
    {
        int total = 0;
        total = PlayerCostUSDCount + count;
        PlayerCostUSDCount = total;
        return total;
    }
    #endregion




}
