/*
 * Persists the game's player data through Unity's PlayerPrefs: coins, ad and rating flags,
 * unlocked balls, per-item counts, per-stage best scores and stars, and a saved stage in progress.
 * Most members are static properties that read or write one key directly, with no in-memory copy,
 * so each read sees the last write. The saved stage exists in two schemes: older per-field keys
 * prefixed "stage_" and a newer pair of JSON strings, and OldVersonTransform2NewVerson reads the
 * first to write the second. Stage stars and scores likewise exist both as per-index keys and as a
 * JSON object cached on first access. PlayerPrefs.Save is called only when that JSON object is
 * first created.
 */
using UnityEngine;

/// <summary>
/// 用于记录游戏中的重要数据
/// 规范：属性记录数据一律使用 Int
/// </summary>
public static class DataRecord
{
	/// <summary>
	/// Loaded lazily by GetLevelStateToJson and then reused for the rest of the session; every
	/// ...FormJson and ...ToJson stage accessor goes through this one object.
	/// </summary>
	private static LevelsStateToJson _levelsStateToJson;
    #region 数据

    public static int RemoveAD                                    // 是否移除广告
    {
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.RemoveAD.ToString(), 0); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.RemoveAD.ToString(), value); }
    }



    public static int Coins                                        //金币
    {
        // With no key yet, PlayerPrefs.GetInt returns 0, so a fresh install starts with zero
        // coins.
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.CoinsNumber.ToString()); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.CoinsNumber.ToString(), value); }
    }

    public static System.DateTime WatchADTimeUTC                 //上次看奖励广告的时间
    {
        get
        {
            string str = PlayerPrefs.GetString(PlayerPrefsKey.WatchADTimeUTC.ToString(), string.Empty);
            // An empty string means no time was ever stored; returning the current UTC time makes
            // an unset value read as "just now" rather than as some past moment.
            if (str == string.Empty)
            {
                return System.DateTime.UtcNow; //这种情况出现在游戏初次安装或从来没有看过广告
            }
            else
            {
                // The stored text is parsed and moved one minute later, so a time written as 10:00
                // reads back as 10:01.
                return System.DateTime.Parse(str).AddMinutes(1);
            }
        }
        // Written with the default DateTime.ToString format, which the getter's DateTime.Parse has
        // to read back under the same culture.
        set { PlayerPrefs.SetString(PlayerPrefsKey.WatchADTimeUTC.ToString(), value.ToString()); }

    }

    public static int WatchADTimesDaily                          //每天可观看的广告次数
    {
        // Reads 5 until a value is first written.
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.WatchADTimesDaily.ToString(), 5); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.WatchADTimesDaily.ToString(), value); }
     }

    public static bool IsRate                                     //是否评分，玩家是否直接评论google play为true
    {
        // Stored as the text produced by bool.ToString and turned back with Convert.ToBoolean; a
        // missing key falls back to "false".
        get { return System.Convert.ToBoolean(PlayerPrefs.GetString(PlayerPrefsKey.IsRateFinish.ToString(), "false")); }
        set { PlayerPrefs.SetString(PlayerPrefsKey.IsRateFinish.ToString(), value.ToString()); }
     }

    public static int IsShowRateBoard                            //是否已经显示评分界面,false=0，true＝1
    {
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.IsShowRateBoard.ToString(), 0); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.IsShowRateBoard.ToString(), value); }
    }



	public static int ClickIconTrack                          //是否点击了icon
	{
		get { return PlayerPrefs.GetInt(PlayerPrefsKey.ClickIconTrack.ToString(),0);  }
		set { PlayerPrefs.SetInt(PlayerPrefsKey.ClickIconTrack.ToString(), value); }
	}

	public static int ShowIconTrack                          //是否显示了icon
	{
			get { return PlayerPrefs.GetInt(PlayerPrefsKey.ShowIconTrack.ToString(),0);  }
			set { PlayerPrefs.SetInt(PlayerPrefsKey.ShowIconTrack.ToString(), value); }
	}

	public static string ClickIconVerson                          //得到点击icon 成功时候对应着icon的版本
	{
		get { return PlayerPrefs.GetString(PlayerPrefsKey.ClickIconVerson.ToString(),string.Empty);  }
		set { PlayerPrefs.SetString(PlayerPrefsKey.ClickIconVerson.ToString(), value); }
	}

	public static bool IsClickFacebook
	{
		get { return System.Convert.ToBoolean(PlayerPrefs.GetString(PlayerPrefsKey.IsClickFacebook.ToString(), "false")); }
		set { PlayerPrefs.SetString(PlayerPrefsKey.IsClickFacebook.ToString(), value.ToString()); }
	}
    #region PlayerPerfs,道具
    /// <summary>
    /// 赠送的球的ID,初始值为腾讯的第一个NOKEY
    /// </summary>
    public static int PrecentBallKey
    {
        // Without a stored value this returns 10001, the same value the unlocked-ball list starts
        // with.
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.PresentBallKey.ToString(), 10001); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.PresentBallKey.ToString(), value); }
    }

    /// <summary>
    /// 已经解锁球的KEY（球的种类的标识）
    /// </summary>
    public static int[] UnLockedBalls
    {
        // UnLockedBall and IsUnLockBall both read through this property, so on a new install both
        // see a one-element list holding 10001.
        get
        {
            //10001为球的key，1是默认球的数量
            return PlayerPrefsX.GetIntArray(PlayerPrefsKey.UnLockedBallsList.ToString(),10001,1);
        }
    }

    /// <summary>
    /// 解锁ball
    /// </summary>
    /// <param name="key">球的key</param>
    /// <returns>成功=ture,已解锁=false</returns>
    public static bool UnLockedBall(int key)
    {
        //看一下是不是已经解锁过了
        int[] allUnLockBalls = UnLockedBalls;
        // Linear scan; a key already present leaves storage untouched and returns false, so the
        // stored list never holds duplicates.
        for (int i = 0; i < allUnLockBalls.Length; i++)
        {
            if (key == allUnLockBalls[i])
            {
                return false;
            }
        }

        //把旧的标签复制到新的地方
        int[] newUnlockBalls = new int[allUnLockBalls.Length + 1];
        // Arrays have a fixed size, so the list grows by copying into an array one longer and
        // appending at the end: {10001} plus key 10005 becomes {10001, 10005}.
        System.Array.Copy(allUnLockBalls, newUnlockBalls, allUnLockBalls.Length);
        //再把要增加的标签，给加上
        newUnlockBalls[newUnlockBalls.Length - 1] = key;
        //再去存储
        PlayerPrefsX.SetIntArray(PlayerPrefsKey.UnLockedBallsList.ToString(), newUnlockBalls);

        return true;
    }

    /// <summary>
    /// 查询球有没有解锁
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool IsUnLockBall(int key)
    {
        //10001为球的key，1是默认球的数量
        int[] ballAllKeys = UnLockedBalls;

        // Same scan as UnLockedBall but read-only; on a new install only 10001 reports as
        // unlocked.
        for (int i = 0; i < ballAllKeys.Length; i++)
        {
            if (key == ballAllKeys[i])
            {
                return true;
            }
        }

        return false;
    }

    public static void AddPropBtnCount(int count, int key)
    {
        // Each item key gets its own entry, named by the PropBtnCount key text followed by the
        // number, so key 3 and key 30 are separate counters.
        int btnNum = PlayerPrefs.GetInt(PlayerPrefsKey.PropBtnCount.ToString() + key.ToString(), 0);

        // count can be negative to spend items; the total is clamped at zero, so with 2 stored and
        // count -5 the stored result is 0, not -3.
        if (count + btnNum < 0)
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.PropBtnCount.ToString() + key.ToString(), 0);
        }
        else
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.PropBtnCount.ToString() + key.ToString(), count + btnNum);
        }
    }

    public static int GetPropBtnCount(int key)
    {
        // Keys never written read as 0.
        return PlayerPrefs.GetInt(PlayerPrefsKey.PropBtnCount.ToString() + key.ToString(), 0);
    }

    public static int IsShowPropTipsPanel  //是否已经显示道具点击的tips,false=0，true＝1
    {
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.IsShowPropTipsPanel.ToString(), 0); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.IsShowPropTipsPanel.ToString(), 1); }
    }
    #endregion

    public static int PlayStageTrack                          //记录上次进游戏进行到数字模式还是关卡模式
    {
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.PlayChallengeTrack.ToString(), 0); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.PlayChallengeTrack.ToString(), value); }
    }
    /// <summary>
    /// 记录已经解锁的关卡数，
    /// </summary>
    public static int UnlockStageCount
    {
        // A fresh install counts one stage as unlocked.
        get { return PlayerPrefs.GetInt(PlayerPrefsKey.UnlockStageCount.ToString(), 1); }
        set { PlayerPrefs.SetInt(PlayerPrefsKey.UnlockStageCount.ToString(), value); }
    }

    #endregion

    #region 关卡模式下关卡顺序id对应分数和星星

    /// <summary>
	/// 修改某关分数
	/// </summary>
	/// <param name="stageSortIndex">顺序id</param>
	/// <param name="score">该局分数</param>
    public static void SetStageScoreByIndex(int stageSortIndex, int score)
    {
        // Keeps only the best score: with 120 stored, a score of 90 changes nothing and 150
        // replaces it. The key is the literal prefix plus the index, e.g. "StageScoreIndex=4".
        if (score > PlayerPrefs.GetInt("StageScoreIndex=" + stageSortIndex, 0))
        {
            PlayerPrefs.SetInt("StageScoreIndex=" + stageSortIndex, score);
        }
        Debug.Log("SetStageScoreByIndex , index = " + stageSortIndex);
    }

	/// <summary>
	/// 修改某关星级
	/// </summary>
	/// <param name="stageSortIndex">级别</param>
	/// <param name="stars">星级</param>
	public static void SetStageStarsByIndex(int stageSortIndex,int stars)
	{
		// Same keep-the-highest rule as scores, so a stage's stars can only rise through this
		// method.
		if (stars > PlayerPrefs.GetInt("StageStarsIndex=" + stageSortIndex, 0))
		{
			PlayerPrefs.SetInt("StageStarsIndex=" + stageSortIndex, stars);
		}
		Debug.Log("SetStageStarsByIndex , index = " + stageSortIndex);
	}

	/// <summary>
	/// 获得某关的分数
	/// </summary>
	/// <param name="stageSortIndex">级别</param>
	/// <returns>分数</returns>
	public static int GetStageScoreByIndex(int stageSortIndex)
	{
        // Stages never scored read as 0.
        return PlayerPrefs.GetInt("StageScoreIndex=" + stageSortIndex, 0);
	}

	/// <summary>
	/// 获得某关的星级
	/// </summary>
	/// <param name="stageSortIndex">级别</param>
	/// <returns>星级</returns>
	public static int GetStageStarsByIndex(int stageSortIndex)
	{
		return PlayerPrefs.GetInt("StageStarsIndex=" + stageSortIndex, 0);
	}


	public static LevelsStateToJson GetLevelStateToJson()
	{
        // Only the first call touches PlayerPrefs; later calls return the cached object even if
        // the stored string is rewritten elsewhere.
        if (_levelsStateToJson == null)
		{
			if (PlayerPrefs.HasKey(PlayerPrefsKey.StageScoreAndStars.ToString()))
			{
				_levelsStateToJson = JsonUtility.FromJson<LevelsStateToJson>(PlayerPrefs.GetString(PlayerPrefsKey.StageScoreAndStars.ToString()));
			}
			else
			{
				// No save yet: an empty object is cached and its JSON is written and flushed at
				// once, so the key exists on the next launch.
				_levelsStateToJson = new LevelsStateToJson();
				string str = JsonUtility.ToJson(_levelsStateToJson);
				PlayerPrefs.SetString(PlayerPrefsKey.StageScoreAndStars.ToString(), str);
				PlayerPrefs.Save();
			}
            
		}
        return _levelsStateToJson;
    }
	public static int GetStageStarsByIndexFormJson(int index)
	{
		// Reads come from the cached object, loading or creating it first if needed.
		return GetLevelStateToJson().GetLevelStars(index);
	}
    public static void SetStageStarsByIndexToJson(uint index,uint stars)
	{
		// The change goes to the cached object; this method writes nothing to PlayerPrefs itself.
		GetLevelStateToJson().ChageLevelStars(index, stars);
	}

	public static int GetStageScoreByIndexFormJson(int index)
	{
		return GetLevelStateToJson().GetLevelScore(index);
	}
	public static void SetStageScoreByIndexToJson(uint index, uint scores)
	{
		GetLevelStateToJson().ChageLevelScore(index, scores);
    }
    #endregion

    #region 保存和获得关卡模式的方块存储信息
    /// <summary>
    /// 保存关卡模式中方块的信息
    /// </summary>
    /// <param name="typeArray">方块类型</param>
    /// <param name="numArray"></param>
    /// <param name="parentDownCount"></param>
    /// <param name="num2showRow"></param>
    /// <param name="score">关卡分数</param>
    /// <param name="int2Revive">是否可以使用复活道具</param>
    /// <param name="sortIndex"></param>
    /// <param name="datakey"></param>
    /// <returns>成功返回true</returns>
    public static bool SaveStageBlocksMessage(int [,] typeArray, int[,] numArray, int parentDownCount, int num2showRow, int score, int int2Revive, int sortIndex, int datakey)
    {
        // Each row of the 2D array is saved as its own int array under "stage_typeArray" plus the
        // row index (row 0 goes to stage_typeArray0); the row count is not stored, so readers must
        // know it.
        for (int i = 0; i < typeArray.GetLength(0); i++)
        {
            int[] temp = new int[typeArray.GetLength(1)];
            for (int j = 0; j < typeArray.GetLength(1); j++)
            {
                temp[j] = typeArray[i, j];
            }
            PlayerPrefsX.SetIntArray("stage_typeArray" + i, temp);
        }
        // numArray rows follow the same scheme under the "stage_numArray" prefix.
        for (int i = 0; i < numArray.GetLength(0); i++)
        {
            int[] temp = new int[typeArray.GetLength(1)];
            for (int j = 0; j < numArray.GetLength(1); j++)
            {
                temp[j] = numArray[i, j];
            }
            PlayerPrefsX.SetIntArray("stage_numArray" + i, temp);
        }
        // Scalars go to fixed "stage_" keys; stage_datakey and stage_sortIndex are also the two
        // keys HasStageMessage checks.
        PlayerPrefs.SetInt("stage_need2showRow", num2showRow);
        PlayerPrefs.SetInt("stage_parentDownCount", parentDownCount);
        PlayerPrefs.SetInt("stage_score", score);
        PlayerPrefs.SetInt("stage_int2Revive", int2Revive);
        PlayerPrefs.SetInt("stage_datakey", datakey);
        PlayerPrefs.SetInt("stage_sortIndex", sortIndex);
        return true;
    }

    /// <summary>
    /// 保存关卡模式中球的信息
    /// </summary>
    /// <param name="ballCount">精确球的信息，数量</param>
    /// <param name="tempballCount">精确球的信息，新球</param>
    /// <param name="positionX">球的新位置</param>
    /// <returns></returns>
    public static bool SaveStageBallsMessage(int ballCount, int tempballCount, float positionX)
    {
        // Ball state is stored apart from the blocks and needs its own call to be saved.
        PlayerPrefs.SetInt("stage_ballCount", ballCount);
        PlayerPrefs.SetInt("stage_tempBallCount", tempballCount);
        PlayerPrefs.SetFloat("stage_positionX", positionX);
        return true;
    }

    /// <summary>
    /// 获取关卡模块中 块的存储信息
    /// </summary>
    /// <param name="typeArray">块的类型信息，需要修改</param>
    /// <param name="numArray">块的数量信息，需要修改</param>
    /// <param name="parentDownCount"></param>
    /// <param name="need2showRow">块，下落的行数</param>
    /// <param name="score"></param>
    /// <param name="int2Revive">是否可以使用复位道具</param>
    /// <param name="sortIndex"></param>
    /// <param name="datakey"></param>
    /// <returns></returns>
    public static bool GetStageBlocksMessage(int[,] typeArray, int[,] numArray, out int parentDownCount, out int need2showRow, out int score, out int int2Revive, out int sortIndex, out int datakey)
    {
        // Rows are read back into arrays the caller supplies, which must already have the saved
        // shape; the first dimension decides how many row keys are read.
        for (int i = 0; i < typeArray.GetLength(0); i++)
        {
            int[] temp = PlayerPrefsX.GetIntArray("stage_typeArray" + i);
            for (int j = 0; j < temp.Length; j++)
            {
                typeArray[i, j] = temp[j];
            }
        }
        for (int i = 0; i < numArray.GetLength(0); i++)
        {
            int[] temp = PlayerPrefsX.GetIntArray("stage_numArray" + i);
            for (int j = 0; j < numArray.GetLength(1); j++)
            {
                numArray[i, j] = temp[j];
            }
        }
        // Any key never written reads as 0.
        need2showRow = PlayerPrefs.GetInt("stage_need2showRow");
        parentDownCount = PlayerPrefs.GetInt("stage_parentDownCount");
        score = PlayerPrefs.GetInt("stage_score");
        int2Revive = PlayerPrefs.GetInt("stage_int2Revive");
        datakey = PlayerPrefs.GetInt("stage_datakey");
        sortIndex = PlayerPrefs.GetInt("stage_sortIndex");

        return true;
    }

    /// <summary>
    /// 获取关卡数据里面球的存储信息
    /// </summary>
    /// <param name="ballCount"></param>
    /// <param name="tempBallCount"></param>
    /// <param name="positionX"></param>
    public  static void GetStageBallsMessage(out int ballCount, out int tempBallCount, out float positionX)
    {
    
        // Any of these keys never written reads as 0.
        ballCount = PlayerPrefs.GetInt("stage_ballCount");
        tempBallCount = PlayerPrefs.GetInt("stage_tempBallCount");
        positionX = PlayerPrefs.GetFloat("stage_positionX");
    }

    /// <summary>
    /// 得到存储的数据
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    public static bool HasStageMessage(out int[] message)
    {
        // Both keys must exist. ClearStageMessage writes them as 0 instead of deleting them, so
        // after a clear this still returns true, with message {0, 0}.
        if (PlayerPrefs.HasKey("stage_datakey") && PlayerPrefs.HasKey("stage_sortIndex"))
        {
                 // message[0] is the datakey and message[1] the sortIndex.
                 message = new int[2] {PlayerPrefs.GetInt("stage_datakey"), PlayerPrefs.GetInt("stage_sortIndex") };
            return true;
        }
        else
        {
            // The out array always has two elements, so callers can index it without checking the
            // return value.
            message = new int[2] { 0, 0 };
            return false;
        }
    }


    public static void ClearStageMessage()
    {
        // Walks stage_typeArray0, 1, 2 … up to the first missing index and overwrites each with an
        // empty array; the keys stay present rather than being deleted.
        int i = 0;
        while (PlayerPrefs.HasKey("stage_typeArray" + i))
        {
            PlayerPrefsX.SetIntArray("stage_typeArray" + i, new int[0]);
            i++;
        }
        i = 0;
        while (PlayerPrefs.HasKey("stage_numArray" + i))
        {
            PlayerPrefsX.SetIntArray("stage_numArray" + i, new int[0]);
            i++;
        }
        PlayerPrefs.SetInt("stage_need2showRow", 0);
        PlayerPrefs.SetInt("stage_datakey", 0);
        PlayerPrefs.SetInt("stage_sortIndex", 0);
        PlayerPrefs.SetInt("stage_parentDownCount",0);
        PlayerPrefs.SetInt("stage_score", 0);
        // A cleared save allows revive again: int2Revive goes back to 1, not 0.
        PlayerPrefs.SetInt("stage_int2Revive", 1);
        PlayerPrefs.SetInt("stage_ballCount", 0);
        PlayerPrefs.SetInt("stage_tempBallCount", 0);
        PlayerPrefs.SetFloat("stage_positionX", 0);

    }
    #endregion

    #region 旧版本更新,用于把玩家数据迁移到新格式
    /// <summary>
    /// 当出现两版本关卡信息的时候进行调用(约过了4个月，2019年1月7日)
    /// </summary>
    public static void OldVersonTransform2NewVerson()
    {
        int[] message;
        // Migrates only when sortIndex is above zero, so a cleared old save (stored as 0) counts
        // as empty. The old "stage_" keys are left in place, so each call made while sortIndex
        // stays above zero rewrites both JSON saves from the old data.
        if (HasStageMessage(out message) && message[1] > 0)
        {
            Debug.LogWarning("识别到旧版本的关卡存档信息，开始进行旧版本关卡存档信息迁移。");
            //定义老的关卡数据
            int[,] typeArray = new int[11, 9];
            int[,] numArray = new int[11, 9];
            int need2showRow = 0;
            int parentDownCount = 0;
            int score = 0;
            int int2Revive = 0;
            int datakey = 0;
            // The new format's extra last field is given a fresh array of six zeros below, as the
            // old keys hold nothing for it.
            int sortIndex = 0;
            //数据赋值
            GetStageBlocksMessage(typeArray, numArray, out parentDownCount, out need2showRow, out score, out int2Revive, out sortIndex, out datakey);
            //转为新的数据格式存储
            StageBlocksMessage blocksMessage = new StageBlocksMessage(typeArray, numArray, parentDownCount, need2showRow, score, int2Revive, sortIndex, datakey, new int[6]);
            SaveStageBlockMessageFromJsonUtility(blocksMessage);

            //定义老的关卡球的数据
            int ballCount = PlayerPrefs.GetInt("stage_ballCount");
            int tempBallCount = PlayerPrefs.GetInt("stage_tempBallCount");
            // The float positionX is widened to double when handed to the JSON ball save.
            float positionX = PlayerPrefs.GetFloat("stage_positionX");
            //转为新的数据格式存储
            SaveStageBallsMessageFromJsonUtility(ballCount, tempBallCount, positionX);
            Debug.LogWarning("旧版本关卡存档信息迁移成功。");

        }
        else
        {
            Debug.Log("旧版本没有关卡存档信息，无需迁移");
        }
    }

   
    #endregion

    #region json数据储存
    /// <summary>
    /// 围绕关卡游戏存档进行数据储存，通过json方式储存信息
    /// </summary>

    public static void SaveStageBlockMessageFromJsonUtility(StageBlocksMessage message)
    {
        // Overwrites any earlier JSON save; like the other writers here, it leaves flushing to
        // PlayerPrefs' own timing.
        string json = JsonUtility.ToJson(message);
        PlayerPrefs.SetString(PlayerPrefsKey.StageBlocksMessage.ToString(), json);

    }


    public static StageBlocksMessage GetStageMessageFromJsonUtility()
    {
        // Returns null only when no JSON save was ever written; a cleared save still exists and
        // deserializes with empty strings.
        if (PlayerPrefs.HasKey(PlayerPrefsKey.StageBlocksMessage.ToString()))
        {
            StageBlocksMessage message = JsonUtility.FromJson<StageBlocksMessage>(PlayerPrefs.GetString(PlayerPrefsKey.StageBlocksMessage.ToString()));
            return message;
        }
        return null;
    }
    public static bool GetStageMessageFromJsonUtility(int row, int column,out int[,] typeArray, out int[,] numArray, out int parentDownCount, out int need2showRow, out int score, out int int2Revive, out int sortIndex, out int datakey)
    {
        var message = GetStageMessageFromJsonUtility();
        if (message != null)
        {
            // The grids are stored as text and rebuilt at the caller's row and column size; a
            // cleared save's empty string fails in int.Parse, which ChangeStringToDoubleArray logs
            // and answers with an all-zero grid.
            typeArray = ChangeStringToDoubleArray(message._typeArray, row, column);
            numArray = ChangeStringToDoubleArray(message._numArray, row, column);
            need2showRow = message._num2WillShowRow;
            parentDownCount = message._parentDownCount;
            score = message._presentScore;
            int2Revive = message._isCanRevive;
            datakey = message._key;
            sortIndex = message._sortIndex;
            return true;
        }
        else {
            //初始化设置  ，防止过程中报错程序失常
            typeArray = new int[row, column];
            numArray = new int[row, column];
            need2showRow = 0;
            parentDownCount = 0;
            score = 0;
            int2Revive = 1;
            datakey = 0;
            sortIndex = 0;
            return false;
        }
    }


    public static void ClearStageMessageFromJsonUtility()
    {
        // Writes placeholder values instead of deleting keys, so both JSON getters return objects
        // rather than null after a clear.
        StageBlocksMessage message = new StageBlocksMessage(string.Empty, string.Empty, 0, 0, 0, 1, 0, 0, string.Empty);
        string json = JsonUtility.ToJson(message);
        PlayerPrefs.SetString(PlayerPrefsKey.StageBlocksMessage.ToString(), json);

        StageBallsMessage message1 = new StageBallsMessage(0,0,0);
        string json1 = JsonUtility.ToJson(message1);
        PlayerPrefs.SetString(PlayerPrefsKey.StageBallsMessage.ToString(), json1);
        
    }

    /// <summary>
    /// 获得关卡游戏球的信息
    /// </summary>
    /// <returns></returns>
    public static StageBallsMessage GetStageBallsMessageFromJsonUtility()
    {
        // null means no ball save has ever been written.
        if (PlayerPrefs.HasKey(PlayerPrefsKey.StageBallsMessage.ToString()))
        {
            StageBallsMessage message1 = JsonUtility.FromJson<StageBallsMessage>(PlayerPrefs.GetString(PlayerPrefsKey.StageBallsMessage.ToString()));
            return message1;
        }
        return null;
    }

    /// <summary>
    /// 保存关卡球的信息
    /// </summary>
    /// <param name="ballCount"></param>
    /// <param name="tempballCount"></param>
    /// <param name="positionX"></param>
    /// <returns></returns>
    public static bool SaveStageBallsMessageFromJsonUtility(int ballCount, int tempballCount, double positionX)
    {
        StageBallsMessage message = new StageBallsMessage(ballCount, tempballCount, positionX);
        string json = JsonUtility.ToJson(message);
        PlayerPrefs.SetString(PlayerPrefsKey.StageBallsMessage.ToString(), json);

        return true;
    }

    public static string ChangeDoubelArrayToString(int [,] arrays)
    {
        // Rows are joined with '|' and cells with ',', with no trailing separator: {{1,2},{3,4}}
        // becomes "1,2|3,4"; an array with zero rows gives an empty string.
        string s = string.Empty;
        for (int i = 0; i < arrays.GetLength(0); i++)
        {
            for (int j = 0; j < arrays.GetLength(1); j++)
            {
                if (j == arrays.GetLength(1) - 1)
                {
                    s += arrays[i, j];
                }
                else
                {
                    s +=arrays[i,j]+",";
                }
            }
            if (i<arrays.GetLength(0)-1)
            {
                s += "|";
            }
        }
        return s;
    }

    public static int[,] ChangeStringToDoubleArray(string config,int maxRow,int maxColumn)
    {
        // Starts all zero, so any cell the text does not supply stays 0.
        int[,] returnConfig = new int[maxRow, maxColumn];
        try
        {
            // Splits rows on '|' and cells on ','; rows or cells beyond maxRow or maxColumn are
            // skipped rather than causing an error.
            string[] configs = config.Split('|');
            for (int i = 0; i < configs.Length; i++)
            {
                string[] line = configs[i].Split(',');
                for (int j = 0; j < line.Length; j++)
                {
                    if (i < maxRow && j < maxColumn)
                    {
                        returnConfig[i, j] = int.Parse(line[j]);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Any parse failure (empty cell, non-number, null config) ends the loop early, and
            // cells filled before it are kept: "1,2|3,x" into a 2x2 grid returns {{1,2},{3,0}}.
            Debug.LogError(e.Message);
            
        }
        return returnConfig;
    }
    #endregion
}
