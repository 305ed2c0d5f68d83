/*
 * Persists player state through ES3 keys named after MTag members: coins, unlocked stages and
 * balls, prop counts, ad, subscription, daily-login and promotion counters, per-level stars and
 * scores, stage block and ball messages, and task progress. Coins, unlocked stage count, super aim
 * and subscription state are also written to PlayerPrefs, and reads merge the two stores. Most
 * properties load once into a cache field whose starting value marks it as unloaded, then write
 * storage on every set, while some properties read storage on every access. Level stars, scores
 * and counts live in one LevelsStateToJson object that is saved whole as a JSON string after each
 * change. Task progress sits in a dictionary whose saves are deferred by a countdown that
 * DoLateUpdate runs down and that DoDestroy or SaveTaskDataNow flush at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MArchiveModule : Dalmevia.VArchiveModule
{
    /// <summary>
    /// Storage path taken from a default ES3Settings; only the GetData overload with a default
    /// value passes it to ES3.Load.
    /// </summary>
    private string path;

    public Action<int> onUpdateCoinText;
    /// <summary>
    /// IsRemovedAd returns true only when the stored RemoveAD value equals this constant.
    /// </summary>
    public const int MISTERYCOUNT = -958694;
    public Action<int> onChangePrecentBallKey;
    private int[] tempUnlockedBall;
    /// <summary>
    /// Length of the prop inventory and of the usePropCount array parsed from a stage message; the
    /// keys 10001 to 10006 map to its six slots.
    /// </summary>
    private const int propsInventoryLenght = 6;
    private uint[] _tempPropsInventory;
    public Action<int> onBallMgrCtrlChange;
    public Action<int> onUpdateMADVideoCount;
    private int[] _tempMADVideoTop4Reawrd;
    /// <summary>
    /// GoldAimPlayer resolves to this value when either ES3 or PlayerPrefs holds it.
    /// </summary>
    private const int goldaimKye = 123124;
    /// <summary>
    /// MSubscriptionState reports this value when either store holds it, and 0 otherwise.
    /// </summary>
    private const int SubscriptionKye = 946416;
    private LevelsStateToJson _levelsStateToJson;
    private long _tempMVIPFreeStartTime;
    public const int DAILY_LOGIN_MAX_DAY = 7;
    private int[] tempPromoTrack;
    /// <summary>
    /// Task progress cache keyed by task string; null until SaveTaskProgress or GetTaskProgress
    /// loads or seeds it.
    /// </summary>
    private Dictionary<string, int[]> _mTempDictionNary;

    /// <summary>
    /// Maps each MTag to the ES3 key string used for it, filled in the constructor so that lookups
    /// with _tags[tag] find every defined tag.
    /// </summary>
    private readonly Dictionary<MTag, string> _tags = new Dictionary<MTag, string>();

    /// <summary>
    /// Each cache field below starts at a value the matching getter treats as unloaded, such as
    /// -999, -1, int.MinValue or DateTime.MinValue; a stored value that also passes the getter's
    /// test is read from storage again on each access.
    /// </summary>
    private int _tempGameCoint = -999;
    private int _tempRemoveAD = int.MinValue;
    private int _tempPlayChallengeTrack = -1;
    private int _tempUnlockedStageCount = -1;
    private int _IsGetCoinsFromRate = -1;
    private int tempPrencentKey = -1;
    private int _ballMgrCtrl = -1;
    private int _tempIsShowPropTips = -999;
    private int _tempMPlayGameTime = -999;
    private bool _tempMFirstEntryLevel_01 = true;
    private bool _tempMFirstShootBall = true;
    private int _tempMLogInTimess = -999;
    private int _tempMUnLockLevel = -999;
    private float _tempDayPlayTime = -999f;
    private int _tempMPlaytimeTimes = -999;
    private DateTime _tempWatchADTimeUTC = DateTime.MinValue;
    private int _tempWatchADTimesDaily = -999;
    private int _tempMADVideoCount = -999;
    private int _tempMADVideoMaxCountDown = -999;
    private int _tempMADDailyPropKey = -999;
    private int _tempInitializeAd = -999;
    private int _goldAimPlayer = -999;
    private DateTime _MGoldAimTryEnd = DateTime.MinValue;
    private int _tempMSubscriptionState = -987;
    private int _tempSubscriptionPopCount = -999;
    private int _tempMSubscriptionPopState = -999;
    private int _tempMADStartLevel = -999;
    private int _allStarsCount = -1;
    private DateTime dateTime = DateTime.MinValue;
    private int _tempDailyLoginTrack = -999;
    private int _dailyGiftTrack = -1;
    private int _dailyGiftAdTrack = -1;
    /// <summary>
    /// Countdown in DoLateUpdate calls before task progress is saved; -1 means nothing is pending,
    /// and SaveTaskProgress sets it to 180.
    /// </summary>
    private int _waiting2Save = -1;

    public MArchiveModule()
    {
        path = new ES3Settings().path;

        // Fills the tag map with every enum name; if two members share a value, the ContainsKey
        // branch keeps a single entry, holding the last name seen.
        foreach (object value in Enum.GetValues(typeof(MTag)))
        {
            MTag tag = (MTag)value;
            string name = Enum.GetName(typeof(MTag), value);
            if (_tags.ContainsKey(tag))
            {
                _tags[tag] = name;
            }
            else
            {
                _tags.Add(tag, name);
            }
        }
    }

    public override void DoLateUpdate()
    {
        // The base update runs first, then the deferred task save counts down once per late
        // update.
        base.DoLateUpdate();
        DoTaskUpdate();
    }

    public override void DoDestroy()
    {
        // Pending task progress is written before the base teardown runs.
        DoTaskDestroy();
        base.DoDestroy();
    }

    public void SaveData<T>(T data, MTag tag)
    {
        // A tag missing from the map gets its enum name added, so saving never fails on a missing
        // map entry.
        if (!_tags.ContainsKey(tag))
        {
            _tags.Add(tag, Enum.GetName(typeof(MTag), tag));
        }
        ES3.Save<T>(_tags[tag], data);
    }

    public T GetData<T>(T def, MTag tag)
    {
        if (!_tags.ContainsKey(tag))
        {
            _tags.Add(tag, Enum.GetName(typeof(MTag), tag));
        }
        // Returns def when the key is absent from the file at the stored path.
        return ES3.Load<T>(_tags[tag], path, def);
    }

    /// <summary>
    /// Has no default, so it relies on the key existing; every caller in this class checks
    /// ES3.KeyExists first.
    /// </summary>
    public T GetData<T>(MTag tag)
    {
        return ES3.Load<T>(_tags[tag]);
    }

    public string GetFBName()
    {
        return GetData<string>(string.Empty, MTag.BindFbUserName);
    }

    public void SetFBName(string name)
    {
        SaveData<string>(name, MTag.BindFbUserName);
    }

    public bool ExitsVersonKey()
    {
        // True once any version string has been saved, which Check2DealVerson uses to tell a first
        // run from a later one.
        return ES3.KeyExists(_tags[MTag.BallzBouncePuzzle]);
    }

    public void SaveGameVerson()
    {
        SaveData<string>(Application.version, MTag.BallzBouncePuzzle);
    }

    public string GetGameVerson()
    {
        return GetData<string>(Application.version, MTag.BallzBouncePuzzle);
    }

    public int GameCoin
    {
        get
        {
            // A negative cache reloads, taking the larger of the PlayerPrefs and ES3 copies; for
            // example, prefs 120 and ES3 80 give 120.
            if (_tempGameCoint < 0)
            {
                int prefsCoins = PlayerPrefs.GetInt(MTag.PFBPES3CoinNumber.ToString(), 0);
                int savedCoins = GetData<int>(0, MTag.CoinsNumber);
                _tempGameCoint = Mathf.Max(prefsCoins, savedCoins);
            }
            return _tempGameCoint;
        }
        set
        {
            // Writes both stores so they stay in step, then notifies the coin text listener with
            // the new total.
            _tempGameCoint = value;
            SaveData<int>(value, MTag.CoinsNumber);
            PlayerPrefs.SetInt(MTag.PFBPES3CoinNumber.ToString(), value);
            if (onUpdateCoinText != null)
            {
                onUpdateCoinText(value);
            }
        }
    }

    public int AddCoin(int num)
    {
        // Zero or negative amounts are ignored, and the current total is returned unchanged.
        if (num > 0)
        {
            GameCoin += num;
            return _tempGameCoint;
        }
        return GameCoin;
    }

    public bool CostCoins(int cost)
    {
        // Deducts only when the balance covers the cost; with 50 coins, a cost of 30 leaves 20 and
        // returns true, while a cost of 60 changes nothing and returns false.
        if (GameCoin >= cost)
        {
            GameCoin -= cost;
            return true;
        }
        return false;
    }

    public bool CheckCoins(int cost)
    {
        return GameCoin >= cost;
    }

    public int RemoveAD
    {
        get
        {
            if (_tempRemoveAD == int.MinValue)
            {
                _tempRemoveAD = GetData<int>(0, MTag.RemoveAD);
            }
            return _tempRemoveAD;
        }
        set
        {
            // Skips the save when the value is unchanged.
            if (_tempRemoveAD != value)
            {
                _tempRemoveAD = value;
                SaveData<int>(value, MTag.RemoveAD);
            }
        }
    }

    public bool IsRemovedAd()
    {
        return RemoveAD == MISTERYCOUNT;
    }

    public int PlayChallengeTrack
    {
        get
        {
            if (_tempPlayChallengeTrack < 0)
            {
                _tempPlayChallengeTrack = GetData<int>(0, MTag.PlayChallengeTrack);
            }
            return _tempPlayChallengeTrack;
        }
        set
        {
            _tempPlayChallengeTrack = value;
            SaveData<int>(value, MTag.PlayChallengeTrack);
        }
    }

    public int UnlockedStageCount
    {
        get
        {
            // Reloads whenever the cache is zero or below and, like GameCoin, takes the larger of
            // the PlayerPrefs and ES3 copies, each defaulting to 1.
            if (_tempUnlockedStageCount <= 0)
            {
                int prefsCount = PlayerPrefs.GetInt(MTag.PFBPES3UnlockStageCount.ToString(), 1);
                int savedCount = GetData<int>(1, MTag.UnlockStageCount);
                _tempUnlockedStageCount = Mathf.Max(prefsCount, savedCount);
            }
            return _tempUnlockedStageCount;
        }
        set
        {
            _tempUnlockedStageCount = value;
            PlayerPrefs.SetInt(MTag.PFBPES3UnlockStageCount.ToString(), value);
            SaveData<int>(value, MTag.UnlockStageCount);
        }
    }

    public int IsGetCoinsFromRate
    {
        get
        {
            // A cached 0 or below is reloaded on each read, so only a positive value stays cached.
            if (_IsGetCoinsFromRate <= 0)
            {
                _IsGetCoinsFromRate = GetData<int>(0, MTag.MGetCoinsFromRate);
                Debug.Log("----->get _IsGetCoinsFromRate : " + _IsGetCoinsFromRate);
            }
            return _IsGetCoinsFromRate;
        }
        set
        {
            // Once the field is 1, later sets are ignored, so the flag can't be turned back.
            if (_IsGetCoinsFromRate != 1)
            {
                Debug.Log("----->set _IsGetCoinsFromRate,value : " + value);
                _IsGetCoinsFromRate = value;
                SaveData<int>(value, MTag.MGetCoinsFromRate);
            }
        }
    }

    public bool CanGotoRate()
    {
        Debug.Log("----->CanGotoRate _IsGetCoinsFromRate : " + IsGetCoinsFromRate);
        // True while the stored flag is below 1, that is, until IsGetCoinsFromRate has been set to
        // 1 or higher.
        return IsGetCoinsFromRate < 1;
    }

    /// <summary>
    /// Unlocks one more stage only when preStage has reached the unlocked count; with 3 unlocked,
    /// preStage 3 raises it to 4 and returns true, while preStage 2 returns false.
    /// </summary>
    public bool Try2UnlockNextStage(int preStage)
    {
        int unlocked = UnlockedStageCount;
        if (preStage >= unlocked)
        {
            UnlockedStageCount = unlocked + 1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns -1 when index is beyond the unlocked count, 0 when equal and 1 when below; with 5
    /// unlocked, index 6 gives -1, 5 gives 0 and 2 gives 1.
    /// </summary>
    public int Easy2Compare2UnlockStageCount(int index)
    {
        int unlocked = UnlockedStageCount;
        if (index > unlocked)
        {
            return -1;
        }
        if (index == unlocked)
        {
            return 0;
        }
        return 1;
    }

    public int PrecentBallKey
    {
        get
        {
            if (tempPrencentKey < 0)
            {
                // Loads with 10001 as the default when nothing is stored.
                tempPrencentKey = GetData<int>(10001, MTag.PresentBallKey);
            }
            return tempPrencentKey;
        }
        set
        {
            if (tempPrencentKey != value)
            {
                // The listener runs before the field changes, so reading PrecentBallKey inside the
                // callback still yields the old key.
                if (onChangePrecentBallKey != null)
                {
                    onChangePrecentBallKey(value);
                }
                tempPrencentKey = value;
                SaveData<int>(value, MTag.PresentBallKey);
            }
        }
    }

    public bool Try2UnlockBall(int key)
    {
        // Lazily loads the list, with a default that holds only 10001.
        if (tempUnlockedBall == null)
        {
            tempUnlockedBall = GetData<int[]>(new int[] { 10001 }, MTag.UnLockedBallsList);
        }
        for (int i = 0; i < tempUnlockedBall.Length; i++)
        {
            // A key already present returns false and leaves storage untouched.
            if (key == tempUnlockedBall[i])
            {
                return false;
            }
        }
        // Grows the array by one and appends the key; for example, {10001} plus 10003 becomes
        // {10001, 10003}, which is saved before it replaces the cache.
        int[] balls = new int[tempUnlockedBall.Length + 1];
        Array.Copy(tempUnlockedBall, balls, tempUnlockedBall.Length);
        balls[balls.Length - 1] = key;
        SaveData<int[]>(balls, MTag.UnLockedBallsList);
        tempUnlockedBall = balls;
        return true;
    }

    public bool IsUnlockedBall(int key)
    {
        if (tempUnlockedBall == null)
        {
            tempUnlockedBall = GetData<int[]>(new int[] { 10001 }, MTag.UnLockedBallsList);
        }
        for (int i = 0; i < tempUnlockedBall.Length; i++)
        {
            if (key == tempUnlockedBall[i])
            {
                return true;
            }
        }
        return false;
    }

    public int[] UnlockedBalls
    {
        get
        {
            if (tempUnlockedBall == null)
            {
                tempUnlockedBall = GetData<int[]>(new int[] { 10001 }, MTag.UnLockedBallsList);
            }
            // Returns the cached array itself, so callers that change its elements change the
            // cache without saving.
            return tempUnlockedBall;
        }
        set
        {
            tempUnlockedBall = value;
            SaveData<int[]>(value, MTag.UnLockedBallsList);
        }
    }

    public uint[] PropInventory
    {
        get
        {
            if (_tempPropsInventory == null)
            {
                // With no stored key, a zeroed six-slot array is created and saved at once.
                if (!ES3.KeyExists(_tags[MTag.GamePropInventory]))
                {
                    _tempPropsInventory = new uint[propsInventoryLenght];
                    SaveData<uint[]>(_tempPropsInventory, MTag.GamePropInventory);
                }
                else
                {
                    _tempPropsInventory = GetData<uint[]>(MTag.GamePropInventory);
                    // A null load is replaced by a zeroed six-slot array.
                    if (_tempPropsInventory == null)
                    {
                        _tempPropsInventory = new uint[propsInventoryLenght];
                        SaveData<uint[]>(_tempPropsInventory, MTag.GamePropInventory);
                    }
                    else if (_tempPropsInventory.Length < propsInventoryLenght)
                    {
                        // A shorter stored array is padded with zeros to six slots and saved back;
                        // for example, {2,0,1,5} becomes {2,0,1,5,0,0}.
                        uint[] grown = new uint[propsInventoryLenght];
                        _tempPropsInventory.CopyTo(grown, 0);
                        _tempPropsInventory = grown;
                        SaveData<uint[]>(_tempPropsInventory, MTag.GamePropInventory);
                    }
                }
            }
            // Returns the cached array itself; the Add and Reduce methods change its slots in
            // place and then save the whole array.
            return _tempPropsInventory;
        }
    }

    public void AddPropBtnCount(uint count, int key)
    {
        int index = -1;
        // Maps keys 10001 to 10006 onto slots 0 to 5, and any other key is ignored.
        switch (key)
        {
            case 10001:
                index = 0;
                break;
            case 10002:
                index = 1;
                break;
            case 10003:
                index = 2;
                break;
            case 10004:
                index = 3;
                break;
            case 10005:
                index = 4;
                break;
            case 10006:
                index = 5;
                break;
            default:
                index = -1;
                break;
        }
        if (index >= 0)
        {
            // Changes the cached array in place; for example, AddPropBtnCount(3, 10004) raises
            // slot 3 by three before the array is saved.
            PropInventory[index] += count;
            SaveData<uint[]>(PropInventory, MTag.GamePropInventory);
        }
    }

    public void ReducePropBtnCount(uint count, int key)
    {
        int index = -1;
        switch (key)
        {
            case 10001:
                index = 0;
                break;
            case 10002:
                index = 1;
                break;
            case 10003:
                index = 2;
                break;
            case 10004:
                index = 3;
                break;
            case 10005:
                index = 4;
                break;
            case 10006:
                index = 5;
                break;
            default:
                index = -1;
                break;
        }
        if (index >= 0)
        {
            uint current = PropInventory[index];
            // Clamps at zero so the unsigned count can't wrap; 2 minus 5 stores 0, and 5 minus 2
            // stores 3.
            current = current > count ? current - count : 0u;
            PropInventory[index] = current;
            SaveData<uint[]>(PropInventory, MTag.GamePropInventory);
        }
    }

    public uint GetPropBtnCount(int key)
    {
        int index = -1;
        switch (key)
        {
            case 10001:
                index = 0;
                break;
            case 10002:
                index = 1;
                break;
            case 10003:
                index = 2;
                break;
            case 10004:
                index = 3;
                break;
            case 10005:
                index = 4;
                break;
            case 10006:
                index = 5;
                break;
            default:
                index = -1;
                break;
        }
        if (index >= 0)
        {
            return PropInventory[index];
        }
        // Unknown keys report zero.
        return 0u;
    }

    public int BallMgrCtrl
    {
        get
        {
            // Each read checks the key; when it is missing, 1 is saved and cached.
            if (!ES3.KeyExists(MTag.MBallMgrController.ToString()))
            {
                SaveData<int>(1, MTag.MBallMgrController);
                _ballMgrCtrl = 1;
            }
            if (_ballMgrCtrl == -1)
            {
                _ballMgrCtrl = GetData<int>(1, MTag.MBallMgrController);
            }
            return _ballMgrCtrl;
        }
        set
        {
            // Only 0 and 1 are accepted, and a change updates the field, notifies the listener and
            // then saves.
            if (value == 0 || value == 1)
            {
                if (_ballMgrCtrl != value)
                {
                    _ballMgrCtrl = value;
                    if (onBallMgrCtrlChange != null)
                    {
                        onBallMgrCtrlChange(value);
                    }
                    SaveData<int>(value, MTag.MBallMgrController);
                }
            }
        }
    }

    public int IsShowPropTips
    {
        get
        {
            // -999 and below counts as unloaded, so the default of 0 loads on first read.
            if (_tempIsShowPropTips <= -999)
            {
                _tempIsShowPropTips = GetData<int>(0, MTag.IsShowPropTipsPanel);
            }
            return _tempIsShowPropTips;
        }
        set
        {
            if (_tempIsShowPropTips != value)
            {
                _tempIsShowPropTips = value;
                SaveData<int>(value, MTag.IsShowPropTipsPanel);
            }
        }
    }

    /// <summary>
    /// This property and the ones after it without cache fields read and write storage on every
    /// access.
    /// </summary>
    public bool IsRate
    {
        get { return GetData<bool>(false, MTag.IsRateFinish); }
        set { SaveData<bool>(value, MTag.IsRateFinish); }
    }

    public int IsShowRateBoard
    {
        get { return GetData<int>(0, MTag.IsShowRateBoard); }
        set { SaveData<int>(value, MTag.IsShowRateBoard); }
    }

    public int ClickIconTrack
    {
        get { return GetData<int>(0, MTag.ClickIconTrack); }
        set { SaveData<int>(value, MTag.ClickIconTrack); }
    }

    public int ShowIconTrack
    {
        get { return GetData<int>(0, MTag.ShowIconTrack); }
        set { SaveData<int>(value, MTag.ShowIconTrack); }
    }

    public string ClickIconVerson
    {
        get { return GetData<string>(string.Empty, MTag.ClickIconVerson); }
        set { SaveData<string>(value, MTag.ClickIconVerson); }
    }

    public bool IsClickFacebook
    {
        get { return GetData<bool>(false, MTag.IsClickFacebook); }
        set { SaveData<bool>(value, MTag.IsClickFacebook); }
    }

    public string FacebookEventURL
    {
        get { return GetData<string>(string.Empty, MTag.FacebookEventURL); }
        set { SaveData<string>(value, MTag.FacebookEventURL); }
    }

    public int MPlayGameTime
    {
        get
        {
            if (_tempMPlayGameTime == -999)
            {
                // Defaults to -1 when nothing is stored; -999 is reserved as the unloaded marker.
                _tempMPlayGameTime = GetData<int>(-1, MTag.MPlayGameTime);
            }
            return _tempMPlayGameTime;
        }
        set
        {
            _tempMPlayGameTime = value;
            SaveData<int>(value, MTag.MPlayGameTime);
        }
    }

    public bool MFirstEntryLevel_01
    {
        get
        {
            // Only a cached true is rechecked against storage; once false, reads return false
            // without touching storage.
            if (_tempMFirstEntryLevel_01)
            {
                _tempMFirstEntryLevel_01 = GetData<bool>(true, MTag.MFirstEntryLevel_01);
            }
            return _tempMFirstEntryLevel_01;
        }
        set
        {
            _tempMFirstEntryLevel_01 = value;
            SaveData<bool>(value, MTag.MFirstEntryLevel_01);
        }
    }

    public bool MFirstShootBall
    {
        get
        {
            // Same rule as MFirstEntryLevel_01: a cached false is final for this instance.
            if (_tempMFirstShootBall)
            {
                _tempMFirstShootBall = GetData<bool>(true, MTag.MFirstShootBall);
            }
            return _tempMFirstShootBall;
        }
        set
        {
            _tempMFirstShootBall = value;
            SaveData<bool>(value, MTag.MFirstShootBall);
        }
    }

    /// <summary>
    /// Defaults to true and isn't cached, so each read hits storage.
    /// </summary>
    public bool MDailyFirstPurchase
    {
        get { return GetData<bool>(true, MTag.MDailyFirstPurchase); }
        set { SaveData<bool>(value, MTag.MDailyFirstPurchase); }
    }

    public int MLogInTimess
    {
        get
        {
            if (_tempMLogInTimess == -999)
            {
                _tempMLogInTimess = GetData<int>(0, MTag.MLogInTimess);
            }
            return _tempMLogInTimess;
        }
        set
        {
            _tempMLogInTimess = value;
            SaveData<int>(value, MTag.MLogInTimess);
        }
    }

    public int MUnLockLevel
    {
        get
        {
            if (_tempMUnLockLevel == -999)
            {
                _tempMUnLockLevel = GetData<int>(1, MTag.MUnLockLevel);
            }
            return _tempMUnLockLevel;
        }
        set
        {
            _tempMUnLockLevel = value;
            SaveData<int>(value, MTag.MUnLockLevel);
        }
    }

    public float DayPlayTime
    {
        get
        {
            // The unloaded marker is tested by exact float equality, and the default when nothing
            // is stored is 0.1.
            if (_tempDayPlayTime == -999f)
            {
                _tempDayPlayTime = GetData<float>(0.1f, MTag.DayPlayTime);
            }
            return _tempDayPlayTime;
        }
        set
        {
            _tempDayPlayTime = value;
            SaveData<float>(value, MTag.DayPlayTime);
        }
    }

    public int MPlaytimeTimes
    {
        get
        {
            if (_tempMPlaytimeTimes == -999)
            {
                _tempMPlaytimeTimes = GetData<int>(1, MTag.MPlaytimeTimes);
            }
            return _tempMPlaytimeTimes;
        }
        set
        {
            _tempMPlaytimeTimes = value;
            SaveData<int>(value, MTag.MPlaytimeTimes);
        }
    }

    public DateTime WatchADTimeUTC
    {
        get
        {
            // With no stored key, the current UTC time is returned each time, without caching or
            // saving.
            if (!ES3.KeyExists(_tags[MTag.WatchADTimeUTC]))
            {
                return DateTime.UtcNow;
            }
            if (_tempWatchADTimeUTC == DateTime.MinValue)
            {
                _tempWatchADTimeUTC = GetData<DateTime>(DateTime.UtcNow, MTag.WatchADTimeUTC);
            }
            return _tempWatchADTimeUTC;
        }
        set
        {
            _tempWatchADTimeUTC = value;
            SaveData<DateTime>(value, MTag.WatchADTimeUTC);
        }
    }

    public int WatchADTimesDaily
    {
        get
        {
            // Defaults to 5 when nothing is stored.
            if (_tempWatchADTimesDaily <= -999)
            {
                _tempWatchADTimesDaily = GetData<int>(5, MTag.WatchADTimesDaily);
            }
            return _tempWatchADTimesDaily;
        }
        set
        {
            _tempWatchADTimesDaily = value;
            SaveData<int>(value, MTag.WatchADTimesDaily);
        }
    }

    public int MADVideoCount
    {
        get
        {
            if (_tempMADVideoCount <= -999)
            {
                _tempMADVideoCount = GetData<int>(0, MTag.MADVideoCount);
            }
            return _tempMADVideoCount;
        }
        set
        {
            // The listener is told about every set, even an unchanged value, and runs before the
            // cache and save.
            if (onUpdateMADVideoCount != null)
            {
                onUpdateMADVideoCount(value);
            }
            _tempMADVideoCount = value;
            SaveData<int>(value, MTag.MADVideoCount);
        }
    }

    public int MADVideoMaxCountDown
    {
        get
        {
            if (_tempMADVideoMaxCountDown <= -999)
            {
                // Defaults to 25 when nothing is stored.
                _tempMADVideoMaxCountDown = GetData<int>(25, MTag.MADVideoMaxCountDown);
            }
            return _tempMADVideoMaxCountDown;
        }
        set
        {
            _tempMADVideoMaxCountDown = value;
            SaveData<int>(value, MTag.MADVideoMaxCountDown);
        }
    }

    public int[] GetMADVideoTop4Reawrd()
    {
        if (_tempMADVideoTop4Reawrd == null)
        {
            _tempMADVideoTop4Reawrd = GetData<int[]>(new int[] { 25, 40, 15, 40 }, MTag.MADVideoTop4Reawrd);
        }
        // Returns a fresh four-element copy so callers can't change the cache; a shorter stored
        // array leaves trailing zeros, and a longer one makes CopyTo throw.
        int[] copy = new int[4];
        _tempMADVideoTop4Reawrd.CopyTo(copy, 0);
        return copy;
    }

    public void SetMADVideoTop4Reward(int[] newValue)
    {
        // Caches the passed array itself, so later changes made by the caller show through the
        // getter.
        _tempMADVideoTop4Reawrd = newValue;
        SaveData<int[]>(newValue, MTag.MADVideoTop4Reawrd);
    }

    public int MADDailyPropKey
    {
        get
        {
            // Loads with 10001 as the default when the cache is negative.
            if (_tempMADDailyPropKey < 0)
            {
                _tempMADDailyPropKey = GetData<int>(10001, MTag.MADDailyPropKey);
            }
            return _tempMADDailyPropKey;
        }
        set
        {
            _tempMADDailyPropKey = value;
            SaveData<int>(value, MTag.MADDailyPropKey);
        }
    }

    public int WatchInitializeAdTimes
    {
        get
        {
            if (_tempInitializeAd <= -999)
            {
                _tempInitializeAd = GetData<int>(5, MTag.WatchInitializeAdTimes);
            }
            return _tempInitializeAd;
        }
        set
        {
            _tempInitializeAd = value;
            SaveData<int>(value, MTag.WatchInitializeAdTimes);
        }
    }

    private int GoldAimPlayer
    {
        get
        {
            // Resolves to goldaimKye when either store holds it; otherwise the ES3 value is used.
            if (_goldAimPlayer <= -999)
            {
                int savedValue = GetData<int>(0, MTag.MSuperAim);
                int prefsValue = PlayerPrefs.GetInt(MTag.MSuperAim.ToString(), 0);
                if (savedValue == goldaimKye || prefsValue == goldaimKye)
                {
                    _goldAimPlayer = goldaimKye;
                }
                else
                {
                    _goldAimPlayer = savedValue;
                }
            }
            return _goldAimPlayer;
        }
        set
        {
            // The given value goes to ES3, but PlayerPrefs always receives goldaimKye, so after
            // any set the next fresh load resolves to goldaimKye.
            SaveData<int>(value, MTag.MSuperAim);
            PlayerPrefs.SetInt(MTag.MSuperAim.ToString(), goldaimKye);
            _goldAimPlayer = value;
        }
    }

    public void SetToGoldAimPlayer()
    {
        GoldAimPlayer = goldaimKye;
    }

    public bool IsSuperAimPlayer()
    {
        return GoldAimPlayer == goldaimKye;
    }

    public DateTime MGoldAimTryEnd
    {
        get
        {
            if (_MGoldAimTryEnd == DateTime.MinValue)
            {
                // Defaults to one day before the current local time when nothing is stored.
                _MGoldAimTryEnd = GetData<DateTime>(DateTime.Now.AddDays(-1d), MTag.MSuperAimTryEnd);
            }
            return _MGoldAimTryEnd;
        }
        set
        {
            _MGoldAimTryEnd = value;
            SaveData<DateTime>(value, MTag.MSuperAimTryEnd);
        }
    }

    public int MGoldAimTryCount
    {
        get { return GetData<int>(0, MTag.MSuperAimTryCount); }
        set { SaveData<int>(value, MTag.MSuperAimTryCount); }
    }

    public int MSubscriptionState
    {
        get
        {
            // The starting cache value of -987 marks it as unloaded; the load normalizes to
            // SubscriptionKye if either store holds it, else to 0.
            if (_tempMSubscriptionState <= -987)
            {
                int savedValue = GetData<int>(0, MTag.MSubscriptionState);
                int prefsValue = PlayerPrefs.GetInt(MTag.MSubscriptionState.ToString(), 0);
                if (savedValue == SubscriptionKye || prefsValue == SubscriptionKye)
                {
                    _tempMSubscriptionState = SubscriptionKye;
                }
                else
                {
                    _tempMSubscriptionState = 0;
                }
            }
            return _tempMSubscriptionState;
        }
        set
        {
            // Writes both stores, so EndSubscriptionState clears PlayerPrefs as well and the
            // getter's either-store check can't bring the state back.
            _tempMSubscriptionState = value;
            PlayerPrefs.SetInt(MTag.MSubscriptionState.ToString(), value);
            SaveData<int>(value, MTag.MSubscriptionState);
        }
    }

    public bool IsInSubscriptionState()
    {
        return MSubscriptionState == SubscriptionKye;
    }

    public void BeginSubscriptionState()
    {
        MSubscriptionState = SubscriptionKye;
    }

    public void EndSubscriptionState()
    {
        MSubscriptionState = 0;
    }

    public int MSubscriptionPopCount
    {
        get
        {
            if (_tempSubscriptionPopCount <= -999)
            {
                _tempSubscriptionPopCount = GetData<int>(0, MTag.MSubscriptionPopCount);
            }
            return _tempSubscriptionPopCount;
        }
        set
        {
            _tempSubscriptionPopCount = value;
            SaveData<int>(value, MTag.MSubscriptionPopCount);
        }
    }

    public int MSubscriptionDailyGift
    {
        get { return GetData<int>(0, MTag.MSubscriptionDailyGift); }
        set { SaveData<int>(value, MTag.MSubscriptionDailyGift); }
    }

    public int MSubscriptionPopState
    {
        get
        {
            if (_tempMSubscriptionPopState < 0)
            {
                // Defaults to 1 when nothing is stored.
                _tempMSubscriptionPopState = GetData<int>(1, MTag.MSubscriptionPopState);
            }
            return _tempMSubscriptionPopState;
        }
        set
        {
            _tempMSubscriptionPopState = value;
            SaveData<int>(value, MTag.MSubscriptionPopState);
        }
    }

    public int MSubscriptionLastPopTrack
    {
        get { return GetData<int>(0, MTag.MSubscriptionLastPopTrack); }
        set { SaveData<int>(value, MTag.MSubscriptionLastPopTrack); }
    }

    public int MADGameOver
    {
        get { return GetData<int>(0, MTag.MADGameOver); }
        set { SaveData<int>(value, MTag.MADGameOver); }
    }

    public int MADGameOverNext
    {
        get { return GetData<int>(0, MTag.MADGameOverNext); }
        set { SaveData<int>(value, MTag.MADGameOverNext); }
    }

    public int MADInGameLeave
    {
        get { return GetData<int>(0, MTag.MADInGameLeave); }
        set { SaveData<int>(value, MTag.MADInGameLeave); }
    }

    public int MADInGameReplay
    {
        get { return GetData<int>(0, MTag.MADInGameReplay); }
        set { SaveData<int>(value, MTag.MADInGameReplay); }
    }

    public int MADStartLevel
    {
        get
        {
            // Loads with a default of 0 when the cache is negative.
            if (_tempMADStartLevel < 0)
            {
                _tempMADStartLevel = GetData<int>(0, MTag.MADStartLevel);
            }
            return _tempMADStartLevel;
        }
        set
        {
            _tempMADStartLevel = value;
            SaveData<int>(value, MTag.MADStartLevel);
        }
    }

    public void SaveStageMessage(string msg)
    {
        // Null or empty strings are ignored, so an existing message is never cleared by them.
        if (!string.IsNullOrEmpty(msg))
        {
            SaveData<string>(msg, MTag.StageAllMessageJson);
        }
    }

    public LevelsStateToJson GetLevelStateToJson()
    {
        // Parsed once per instance and cached; later writes through SaveStageMessage don't refresh
        // the cached object.
        if (_levelsStateToJson == null)
        {
            if (ES3.KeyExists(_tags[MTag.StageAllMessageJson]))
            {
                _levelsStateToJson = JsonUtility.FromJson<LevelsStateToJson>(GetData<string>(MTag.StageAllMessageJson));
            }
            else
            {
                // With no stored JSON, an empty state is created and saved so the key exists from
                // then on.
                _levelsStateToJson = new LevelsStateToJson();
                string json = JsonUtility.ToJson(_levelsStateToJson);
                SaveData<string>(json, MTag.StageAllMessageJson);
            }
        }
        return _levelsStateToJson;
    }

    public int GetAllStarsCount()
    {
        // Computed once and cached; AddTempAllStarsCount adjusts the cache, and
        // ReCounterStarsCount recomputes it from the JSON.
        if (_allStarsCount < 0)
        {
            int unlocked = UnlockedStageCount;
            _allStarsCount = 0;
            // The loop is inclusive and sums indexes 0 through the unlocked count; with 2 unlocked
            // it adds the stars of indexes 0, 1 and 2.
            for (int i = 0; i <= unlocked; i++)
            {
                _allStarsCount += GetStageStarsByIndexFormJson(i);
            }
        }
        return _allStarsCount;
    }

    public int ReCounterStarsCount()
    {
        int unlocked = UnlockedStageCount;
        _allStarsCount = 0;
        for (int i = 0; i <= unlocked; i++)
        {
            _allStarsCount += GetStageStarsByIndexFormJson(i);
        }
        return _allStarsCount;
    }

    public void AddTempAllStarsCount(int num)
    {
        // Adjusts the cached total without reading the per-level data, loading it first if it
        // isn't cached yet.
        _allStarsCount = GetAllStarsCount() + num;
        Debug.Log("当前总星星数是 = " + _allStarsCount);
    }

    public int GetStageStarsByIndexFormJson(int index)
    {
        return GetLevelStateToJson().GetLevelStars(index);
    }

    public void SetStageStarsByIndexToJson(uint index, uint stars)
    {
        // Changes the cached object, then saves the whole state as JSON; the cached star total
        // isn't updated here.
        GetLevelStateToJson().ChageLevelStars(index, stars);
        string json = JsonUtility.ToJson(GetLevelStateToJson());
        SaveData<string>(json, MTag.StageAllMessageJson);
    }

    public int GetStageScoreByIndexFormJson(int index)
    {
        return GetLevelStateToJson().GetLevelScore(index);
    }

    public void SetStageScoreByIndexToJson(uint index, uint scores)
    {
        GetLevelStateToJson().ChageLevelScore(index, scores);
        string json = JsonUtility.ToJson(GetLevelStateToJson());
        SaveData<string>(json, MTag.StageAllMessageJson);
    }

    public int GetStageCountByIndexFromJson(int index)
    {
        return GetLevelStateToJson().GetLevelCount(index);
    }

    public void AddStageCountByIndexFromJson(uint index)
    {
        GetLevelStateToJson().AddLevelCount(index);
        string json = JsonUtility.ToJson(GetLevelStateToJson());
        SaveData<string>(json, MTag.StageAllMessageJson);
    }

    public int[] RepeatTime
    {
        get
        {
            return GetData<int[]>(new int[10], MTag.RepeatCheckRecord);
        }
        set
        {
            // Arrays of any length other than ten are rejected with an error log and not saved.
            if (value.Length != 10)
            {
                Debug.LogError("传入的数组的长度有误！");
                return;
            }
            SaveData<int[]>(value, MTag.RepeatCheckRecord);
        }
    }

    /// <summary>
    /// Null or empty strings are ignored.
    /// </summary>
    public void SaveStageBlockMessageFromJsonUtility(string jsonMsg)
    {
        if (!string.IsNullOrEmpty(jsonMsg))
        {
            SaveData<string>(jsonMsg, MTag.StageBlocksMessage);
        }
    }

    public void SaveStageBallsMessageFromJsonUtility(string jsonMsg)
    {
        if (!string.IsNullOrEmpty(jsonMsg))
        {
            SaveData<string>(jsonMsg, MTag.StageBallsMessage);
        }
    }

    public void SaveStageBlockMessageFromJsonUtility(StageBlocksMessage message)
    {
        string json = JsonUtility.ToJson(message);
        SaveData<string>(json, MTag.StageBlocksMessage);
    }

    public StageBlocksMessage GetStageMessageFromJsonUtility()
    {
        // Returns null when nothing has been saved; callers have to handle null.
        if (ES3.KeyExists(_tags[MTag.StageBlocksMessage]))
        {
            return JsonUtility.FromJson<StageBlocksMessage>(GetData<string>(MTag.StageBlocksMessage));
        }
        return null;
    }

    public bool GetStageMessageFromJsonUtility(int row, int column, out int[,] typeArray, out int[,] numArray, out int parentDownCount, out int need2showRow, out int score, out int int2Revive, out int sortIndex, out int datakey, out int[] usePropCount)
    {
        StageBlocksMessage message = GetStageMessageFromJsonUtility();
        if (message != null)
        {
            // Rebuilds the grids from their row and column strings at the requested size, and
            // fills every out parameter from the saved message.
            typeArray = ChangeStringToDoubleArray(message._typeArray, row, column);
            numArray = ChangeStringToDoubleArray(message._numArray, row, column);
            need2showRow = message._num2WillShowRow;
            parentDownCount = message._parentDownCount;
            score = message._presentScore;
            int2Revive = message._isCanRevive;
            datakey = message._key;
            sortIndex = message._sortIndex;
            // The used prop counts are stored as a pipe-separated string of six values and parsed
            // back here.
            usePropCount = GetIntArrayByString(propsInventoryLenght, message._usePropStr);
            return true;
        }
        // With no saved message, zeroed grids and counts are returned, with int2Revive set to 1,
        // and the method returns false.
        typeArray = new int[row, column];
        numArray = new int[row, column];
        need2showRow = 0;
        parentDownCount = 0;
        score = 0;
        int2Revive = 1;
        datakey = 0;
        sortIndex = 0;
        usePropCount = new int[propsInventoryLenght];
        return false;
    }

    public StageBallsMessage GetStageBallsMessageFromJsonUtility()
    {
        if (ES3.KeyExists(_tags[MTag.StageBallsMessage]))
        {
            return JsonUtility.FromJson<StageBallsMessage>(GetData<string>(MTag.StageBallsMessage));
        }
        return null;
    }

    public bool SaveStageBallsMessageFromJsonUtility(int ballCount, int tempballCount, double positionX)
    {
        StageBallsMessage message = new StageBallsMessage(ballCount, tempballCount, positionX);
        string json = JsonUtility.ToJson(message);
        SaveData<string>(json, MTag.StageBallsMessage);
        // Always returns true once the JSON is saved.
        return true;
    }

    public void ClearStageMessageFromJsonUtility()
    {
        // Writes empty-field messages instead of deleting the keys, so after clearing,
        // GetStageMessageFromJsonUtility finds a message and returns true with zero-filled grids.
        StageBlocksMessage blocks = new StageBlocksMessage(string.Empty, string.Empty, 0, 0, 0, 1, 0, 0, string.Empty);
        string blocksJson = JsonUtility.ToJson(blocks);
        SaveData<string>(blocksJson, MTag.StageBlocksMessage);
        StageBallsMessage balls = new StageBallsMessage(0, 0, 0d);
        string ballsJson = JsonUtility.ToJson(balls);
        SaveData<string>(ballsJson, MTag.StageBallsMessage);
    }

    /// <summary>
    /// Joins cells with commas and rows with pipes; for example, {{1,2},{3,4}} becomes "1,2|3,4".
    /// </summary>
    public string ChangeDoubelArrayToString(int[,] arrays)
    {
        string result = string.Empty;
        for (int row = 0; row < arrays.GetLength(0); row++)
        {
            for (int column = 0; column < arrays.GetLength(1); column++)
            {
                if (column == arrays.GetLength(1) - 1)
                {
                    result += arrays[row, column];
                }
                else
                {
                    result = result + arrays[row, column] + ",";
                }
            }
            if (row < arrays.GetLength(0) - 1)
            {
                result += "|";
            }
        }
        return result;
    }

    public int[,] ChangeStringToDoubleArray(string config, int maxRow, int maxColumn)
    {
        // The result always has the requested size, so an empty config gives an all-zero grid.
        int[,] result = new int[maxRow, maxColumn];
        if (string.IsNullOrEmpty(config))
        {
            return result;
        }
        try
        {
            string[] rows = config.Split('|');
            for (int row = 0; row < rows.Length; row++)
            {
                string[] cells = rows[row].Split(',');
                for (int column = 0; column < cells.Length; column++)
                {
                    // Cells beyond maxRow or maxColumn are skipped.
                    if (row < maxRow && column < maxColumn)
                    {
                        result[row, column] = int.Parse(cells[column]);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // A cell that fails to parse ends the loop; the cells filled before it are kept and
            // the remaining ones stay zero.
            Debug.LogError(e.Message);
        }
        return result;
    }

    public string ChangeIntArrayToString(int[] intArray)
    {
        if (intArray.Length == 0)
        {
            return string.Empty;
        }
        StringBuilder builder = new StringBuilder();
        // Separates values with pipes; for example, {4,0,2} becomes "4|0|2", the format
        // GetIntArrayByString reads.
        for (int i = 0; i < intArray.Length - 1; i++)
        {
            builder.Append(intArray[i]).Append("|");
        }
        builder.Append(intArray[intArray.Length - 1]);
        return builder.ToString();
    }

    public int[] GetIntArrayByString(int length, string config)
    {
        int[] result = new int[length];
        if (string.IsNullOrEmpty(config))
        {
            return result;
        }
        string[] parts = config.Split('|');
        // A part count that differs from length returns all zeros rather than a partial array.
        if (parts.Length != result.Length)
        {
            return result;
        }
        for (int i = 0; i < parts.Length; i++)
        {
            int value = 0;
            // Parts that fail to parse become 0.
            int.TryParse(parts[i], out value);
            result[i] = value;
        }
        return result;
    }

    public long MVIPFreeStartTime
    {
        get
        {
            if (_tempMVIPFreeStartTime == 0L)
            {
                // Loads through the setter, so the loaded value is saved back as well; a stored 0
                // leaves the field at 0, and each read repeats the load.
                MVIPFreeStartTime = GetData<long>(0L, MTag.MVIPFreeStartTime);
            }
            return _tempMVIPFreeStartTime;
        }
        set
        {
            // Once the field holds -1, sets are ignored.
            if (_tempMVIPFreeStartTime != -1L)
            {
                _tempMVIPFreeStartTime = value;
                SaveData<long>(value, MTag.MVIPFreeStartTime);
            }
        }
    }

    /// <summary>
    /// The date is stored as a culture-formatted string. If parsing fails, the value falls back to
    /// UTC now and is saved back as such a string. With no key, yesterday is returned, so the first
    /// check passes.
    /// </summary>
    public DateTime DailyLoginDate
    {
        get
        {
            if (!ES3.KeyExists(_tags[MTag.DailyLoginDate]))
            {
                return DateTime.Now.AddDays(-1d);
            }
            if (dateTime == DateTime.MinValue)
            {
                try
                {
                    dateTime = DateTime.Parse(GetData<string>(string.Empty, MTag.DailyLoginDate));
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    dateTime = DateTime.UtcNow;
                    SaveData<string>(dateTime.ToString(), MTag.DailyLoginDate);
                }
            }
            return dateTime;
        }
        set
        {
            dateTime = value;
            SaveData<string>(value.ToString(), MTag.DailyLoginDate);
        }
    }

    public int DailyLoginTrack
    {
        get
        {
            if (_tempDailyLoginTrack <= -999)
            {
                _tempDailyLoginTrack = GetData<int>(0, MTag.DailyLoginTrack);
            }
            return _tempDailyLoginTrack;
        }
        set
        {
            // Values above DAILY_LOGIN_MAX_DAY wrap to 1, so incrementing from 7 stores 1.
            if (value > DAILY_LOGIN_MAX_DAY)
            {
                _tempDailyLoginTrack = 1;
                SaveData<int>(1, MTag.DailyLoginTrack);
            }
            else
            {
                _tempDailyLoginTrack = value;
                SaveData<int>(value, MTag.DailyLoginTrack);
            }
        }
    }

    public bool CheckDailyLogin()
    {
        DateTime today = DateTime.Now.Date;
        // Compares local calendar dates, so the result is true once the date has moved past the
        // stored login date, and also when no date is stored, because the getter then returns
        // yesterday.
        return today.CompareTo(DailyLoginDate.Date) > 0;
    }

    public void RefleshDailyLogin()
    {
        DateTime today = DateTime.Now.Date;
        // Acts at most once per calendar day: it stores the current time and advances the login
        // track.
        if (today.CompareTo(DailyLoginDate.Date) > 0)
        {
            DailyLoginDate = DateTime.Now;
            DailyLoginTrack++;
            // A new day's gift and its ad bonus can be collected again.
            DailyGiftTrack = 0;
            DailyGiftAdTrack = 0;
        }
    }

    public int DailyGiftTrack
    {
        get
        {
            if (_dailyGiftTrack < 0)
            {
                _dailyGiftTrack = GetData<int>(0, MTag.DailyGiftTrack);
            }
            return _dailyGiftTrack;
        }
        set
        {
            // Only 0 and 1 are accepted; any other value is ignored.
            if (value == 0 || value == 1)
            {
                SaveData<int>(value, MTag.DailyGiftTrack);
                _dailyGiftTrack = value;
            }
        }
    }

    public int DailyGiftAdTrack
    {
        get
        {
            if (_dailyGiftAdTrack < 0)
            {
                _dailyGiftAdTrack = GetData<int>(0, MTag.DailyGiftAdTrack);
            }
            return _dailyGiftAdTrack;
        }
        set
        {
            // Only 0 and 1 are accepted, as in DailyGiftTrack.
            if (value == 0 || value == 1)
            {
                SaveData<int>(value, MTag.DailyGiftAdTrack);
                _dailyGiftAdTrack = value;
            }
        }
    }

    public void Check2DealVerson()
    {
        // A missing version key marks a first run, which saves the current version and sets
        // TransformDataSuccessToJson to 1.
        if (!ES3.KeyExists(_tags[MTag.BallzBouncePuzzle]))
        {
            Debug.Log("新用户！");
            SaveData<string>(Application.version, MTag.BallzBouncePuzzle);
            SaveData<int>(1, MTag.TransformDataSuccessToJson);
        }
        else
        {
            // Compares the stored version with the current one; CheckIsNewVerson also writes the
            // current version back.
            int[] oldVersion = GetArrayByVersonString(GetData<string>(Application.version, MTag.BallzBouncePuzzle));
            int[] newVersion = GetArrayByVersonString(Application.version);
            if (CheckIsNewVerson(oldVersion, newVersion))
            {
                Debug.Log("当前游戏属于老版本升级新版本，需要进行升级数据处理。");
            }
        }
    }

    private int[] GetArrayByVersonString(string verson)
    {
        // Always three parts; for example, "1.10" gives {1,10,0}, and a fourth part throws inside
        // the try, so the first three stay set.
        int[] result = new int[3];
        try
        {
            string[] parts = verson.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                // Empty parts become 0; a part that isn't a number stops parsing, and the parts
                // after it stay 0.
                result[i] = string.IsNullOrEmpty(parts[i]) ? 0 : int.Parse(parts[i]);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        return result;
    }

    private bool CheckIsNewVerson(int[] oldVer, int[] newVer)
    {
        // Arrays of different lengths give zero iterations and a false result.
        int length = oldVer.Length == newVer.Length ? oldVer.Length : 0;
        // The current version is saved before comparing, so every call records it whatever the
        // result.
        SaveData<string>(Application.version, MTag.BallzBouncePuzzle);
        for (int i = 0; i < length; i++)
        {
            // Returns true at the first position where the new part is larger; a smaller earlier
            // part doesn't stop the loop, and, for example, {1,2,0} against {1,3,0} returns true
            // at position 1.
            if (newVer[i] > oldVer[i])
            {
                return true;
            }
        }
        return false;
    }

    public int[] PromoTrack
    {
        get
        {
            // Loads once, with a default of five zeros.
            if (tempPromoTrack == null)
            {
                tempPromoTrack = GetData<int[]>(new int[5], MTag.MPromotionTrack);
            }
            return tempPromoTrack;
        }
        set
        {
            // Arrays that aren't exactly five long are ignored.
            if (value.Length == 5)
            {
                tempPromoTrack = value;
                SaveData<int[]>(value, MTag.MPromotionTrack);
            }
        }
    }

    /// <summary>
    /// Not cached, so changes to a returned list are kept only once they are assigned back through
    /// the setter; the same holds for LimitWaitingList.
    /// </summary>
    public List<int> HadShowTrack
    {
        get { return GetData<List<int>>(new List<int>(), MTag.MHadShowPromoTrack); }
        set { SaveData<List<int>>(value, MTag.MHadShowPromoTrack); }
    }

    public int preLimitPromoTrack
    {
        get { return GetData<int>(-1, MTag.MLimitPromoTrack); }
        set { SaveData<int>(value, MTag.MLimitPromoTrack); }
    }

    public DateTime preLimitPromoTime
    {
        // Defaults to one day before the current local time when nothing is stored.
        get { return GetData<DateTime>(DateTime.Now.AddDays(-1d), MTag.MLimitPromoTime); }
        set { SaveData<DateTime>(value, MTag.MLimitPromoTime); }
    }

    public List<int> LimitWaitingList
    {
        get { return GetData<List<int>>(new List<int>(), MTag.MLimitWaitingList); }
        set { SaveData<List<int>>(value, MTag.MLimitWaitingList); }
    }

    private void DoTaskUpdate()
    {
        // Runs once per late update; the save happens when the countdown reaches zero, which is
        // 180 calls after the last SaveTaskProgress, since each call restarts it.
        if (_waiting2Save > 0)
        {
            _waiting2Save--;
            if (_waiting2Save <= 0)
            {
                if (_mTempDictionNary != null)
                {
                    _waiting2Save = -1;
                    SaveData<Dictionary<string, int[]>>(_mTempDictionNary, MTag.MTaskProgress);
                    Debug.Log("保存任务进度");
                }
                else
                {
                    // With no dictionary the countdown stays at 0, so later updates do nothing
                    // until SaveTaskProgress starts it again.
                    Debug.Log("_mTempDictionNary 是空的！");
                }
            }
        }
    }

    private void DoTaskDestroy()
    {
        // A pending or stalled countdown (zero or above) triggers a final save, if the dictionary
        // exists.
        if (_waiting2Save >= 0)
        {
            _waiting2Save = -1;
            if (_mTempDictionNary != null)
            {
                SaveData<Dictionary<string, int[]>>(_mTempDictionNary, MTag.MTaskProgress);
            }
        }
        Debug.Log("保存任务进度");
    }

    public void SaveTaskDataNow()
    {
        if (_mTempDictionNary != null)
        {
            // Saving now cancels any pending countdown, since the whole dictionary is written.
            _waiting2Save = -1;
            SaveData<Dictionary<string, int[]>>(_mTempDictionNary, MTag.MTaskProgress);
            Debug.Log("保存任务进度");
        }
        else
        {
            Debug.Log("_mTempDictionNary 是空的！");
        }
    }

    public void SaveTaskProgress(string key, int[] data)
    {
        // Every call restarts the countdown, so a run of rapid updates leads to one save after it
        // ends.
        _waiting2Save = 180;
        if (_mTempDictionNary == null)
        {
            // Seed entries "1" to "5", each three zeros, used when nothing is stored yet.
            Dictionary<string, int[]> defaults = new Dictionary<string, int[]>
            {
                { "1", new int[3] },
                { "2", new int[3] },
                { "3", new int[3] },
                { "4", new int[3] },
                { "5", new int[3] }
            };
            if (ES3.KeyExists(_tags[MTag.MTaskProgress]))
            {
                _mTempDictionNary = GetData<Dictionary<string, int[]>>(defaults, MTag.MTaskProgress);
                if (_mTempDictionNary.ContainsKey(key))
                {
                    // Entries loaded from storage are updated only in memory and left to the
                    // countdown to save.
                    _mTempDictionNary[key] = data;
                }
                else
                {
                    _mTempDictionNary.Add(key, data);
                }
            }
            else
            {
                // With nothing stored, the seeded dictionary plus this entry is saved at once and
                // the countdown is cancelled.
                _mTempDictionNary = defaults;
                _mTempDictionNary[key] = data;
                SaveData<Dictionary<string, int[]>>(_mTempDictionNary, MTag.MTaskProgress);
                _waiting2Save = -1;
            }
        }
        else if (_mTempDictionNary.ContainsKey(key))
        {
            _mTempDictionNary[key] = data;
        }
        else
        {
            _mTempDictionNary.Add(key, data);
        }
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, so changing it alters the cache without
    /// starting a save.
    /// </summary>
    public int[] GetTaskProgress(string key, int[] def)
    {
        if (_mTempDictionNary == null)
        {
            Dictionary<string, int[]> defaults = new Dictionary<string, int[]>
            {
                { "1", new int[3] },
                { "2", new int[3] },
                { "3", new int[3] },
                { "4", new int[3] },
                { "5", new int[3] }
            };
            if (ES3.KeyExists(_tags[MTag.MTaskProgress]))
            {
                _mTempDictionNary = GetData<Dictionary<string, int[]>>(defaults, MTag.MTaskProgress);
                if (_mTempDictionNary.ContainsKey(key))
                {
                    return _mTempDictionNary[key];
                }
                // A key missing from storage is added with def, and the whole dictionary is saved
                // at once, which also clears any pending countdown.
                _mTempDictionNary.Add(key, def);
                SaveData<Dictionary<string, int[]>>(_mTempDictionNary, MTag.MTaskProgress);
                _waiting2Save = -1;
                return def;
            }
            _mTempDictionNary = defaults;
            _mTempDictionNary[key] = def;
            SaveData<Dictionary<string, int[]>>(_mTempDictionNary, MTag.MTaskProgress);
            _waiting2Save = -1;
            return def;
        }
        if (_mTempDictionNary.ContainsKey(key))
        {
            return _mTempDictionNary[key];
        }
        // The same immediate save applies when a missing key is added to a dictionary that is
        // already loaded.
        _mTempDictionNary.Add(key, def);
        SaveData<Dictionary<string, int[]>>(_mTempDictionNary, MTag.MTaskProgress);
        _waiting2Save = -1;
        return def;
    }
}
