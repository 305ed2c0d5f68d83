/*
 * Runs one stage-mode level. It reads the level's type and number grids from a config row, places
 * them into the play grid from the last config row upward, one row per turn, and scores crashes
 * with a per-turn combo multiplier. It also saves grid, score and ball state so a game can be
 * restored. RestartGame builds a fresh board and CreateNextLineBlocks advances each turn.
 * Deal2FinishedGame or Deal2FailedGame record stars, best score and analytics before opening the
 * over panel. Companion types carry the saved board and ball data, forward UI events, hold grid
 * geometry, and queue analytics requests that a singleton sends one at a time from its Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using UnityEngine;
using Dalmevia;

public partial class BaseStageBlockMgr : BaseBlockMgr
{
    /// <summary>
    /// Lazily parsed level grids, maxRows by GridColumn, with row 0 at the top of the config; rows
    /// are consumed from the last one upward.
    /// </summary>
    private int[,] _stageTypeArray;
    private int[,] _stageNumArray;
    protected LevelInfoRowData _stageRowdata;
    /// <summary>
    /// Index of the next config row to place; it counts down and reaches -1 once every config row
    /// has been placed, which is half of the completion rule.
    /// </summary>
    private int _num2WillShowRow;
    private AdjustidsSheetData adjustidsSheetData;
    private AdjustidsRowData adjustidsRowData;
    /// <summary>
    /// Crashes scored so far in the current turn; each one multiplies the base award, so it is
    /// zeroed at every turn boundary.
    /// </summary>
    private int _count2DeadOneTurn;
    /// <summary>
    /// Largest single crash award since the last RefleshCalculateData.
    /// </summary>
    private int _maxDeadScoreOneTurn;
    /// <summary>
    /// Score components ticked by DoUpdate until they report destroyed.
    /// </summary>
    private List<BlockScoreComponent> _scoreCompList = new List<BlockScoreComponent>();
    /// <summary>
    /// Usage counts for six prop slots, filled by the scene's onUseProp event, sent with analytics
    /// and then cleared.
    /// </summary>
    private int[] _usePropCount = new int[6];

    /// <summary>
    /// Points per block used to build a fallback three-star score when the level has no bestScore.
    /// </summary>
    private const int SCORE_PERBLOCK = 11;

    /// <summary>
    /// Subscribes to prop usage, which DoDestroy undoes, and looks up the level row by key; on a
    /// miss the row stays null and the stageRowdata getter retries the lookup with stageKey.
    /// </summary>
    public BaseStageBlockMgr(Transform parent, GamingScene scene, int key, BlockMgrEventProxy eventProxy) : base(parent, scene, key, BlockMgrType.stageBlockMgr, eventProxy)
    {
        _gamingScene.onUseProp += Deal2AddUserPropTimes;
        var levelInfoSheetData = V.Pool<VSheetDataPool>().GetSheet<LevelInfoSheetData>();
        adjustidsSheetData = V.Pool<VSheetDataPool>().GetSheet<AdjustidsSheetData>();
        if (!levelInfoSheetData.key2RowDataDict.TryGetValue(key, out _stageRowdata))
        {
            Debug.LogWarning("关卡配置的id ： " + key + "  错误！");
        }
    }

    #region 逻辑

    /// <summary>
    /// Parsed from typeConfig on first access and cached; stageNumArray is built the same way from
    /// numberConfig, so both share one row layout.
    /// </summary>
    protected int[,] stageTypeArray
    {
        get
        {
            if (_stageTypeArray == null)
            {
                _stageTypeArray = ParseString2Array(stageRowdata.typeConfig, stageRowdata.maxRows);
            }
            return _stageTypeArray;
        }
    }

    protected int[,] stageNumArray
    {
        get
        {
            if (_stageNumArray == null)
            {
                _stageNumArray = ParseString2Array(stageRowdata.numberConfig, stageRowdata.maxRows);
            }
            return _stageNumArray;
        }
    }

    /// <summary>
    /// Returns the cached row, retrying the sheet lookup while it is still null, so it can still
    /// return null when the key is absent.
    /// </summary>
    public LevelInfoRowData stageRowdata
    {
        get
        {
            if (_stageRowdata == null)
            {
                var levelInfoSheetData = V.Pool<VSheetDataPool>().GetSheet<LevelInfoSheetData>();
                if (!levelInfoSheetData.key2RowDataDict.TryGetValue(stageKey, out _stageRowdata))
                {
                    Debug.LogWarning("关卡配置的id ： " + stageKey + "  错误！");
                }
            }
            return _stageRowdata;
        }
    }

    /// <summary>
    /// Builds a fresh board and returns the starting ball count. Steps run in order: clear prop
    /// counters and bump the play counters, destroy entities and reset the parent transform, zero
    /// score and combo, set revive state to 1, place the initial rows, then save so a restore right
    /// after starting finds this board.
    /// </summary>
    public override int RestartGame()
    {
        ResetUserPropTimes();
        V.ArchiveModule<MArchiveModule>().PlayChallengeTrack++;
        V.ArchiveModule<MArchiveModule>().AddStageCountByIndexFromJson((uint)stageRowdata.sortIndex);
        MagicSDKUtil.MagicOnEvent("Game_start_challenge");
        MagicSDKUtil.MagicStartLevel("Stage_" + stageRowdata.sortIndex);
        if (V.ArchiveModule<MArchiveModule>().MFirstEntryLevel_01)
        {
            MagicSDKUtil.MagicUMSetPlayerLevel(4);
        }

        DestoryAllBlocksEntity(false);
        DestoryAllPropsEntity(false);
        ResetBlocksParentTF();

        _parentDownCounter = 0;
        _blockParentTf.position = mgrAttr.ParentDefaultPos;

        _presentScore = 0;
        RefleshCalculateData();
        _reviveState = 1;
        CreateBlocksFromData();
        SaveBlocksAndBallsMessega();
        // The ball message is written again with the level's full ball count, replacing any count
        // SaveBlocksAndBallsMessega took from the live ball manager.
        V.ArchiveModule<MArchiveModule>().SaveStageBallsMessageFromJsonUtility(stageRowdata.ballCount, 0, 0);
        // Same denominator as GetScorePercent, which is bestScore when set and otherwise
        // blockCount * 11; the score is zero here, so the ratio starts at zero.
        if (stageRowdata.bestScore > 0)
        {
            _eventProxy.NotifyChangeScore(presentScore, (float)presentScore / stageRowdata.bestScore);
        }
        else
        {
            _eventProxy.NotifyChangeScore(presentScore, (float)presentScore / (stageRowdata.blockCount * SCORE_PERBLOCK));
        }

        _eventProxy.NotifyChangeLevel(stageRowdata.sortIndex);
        _isReady = true;
        V.UIModule().OpenPanel<MGameStartPanel>(true, null, new MGameStartPanel.MGameStartPanelArgs(_stageRowdata.sortIndex, stageTypeArray));
        return stageRowdata.ballCount;
    }

    /// <summary>
    /// Ticks live score components and removes destroyed ones in the same pass; i and length both
    /// step back after RemoveAt, so the element shifted into slot i is not skipped.
    /// </summary>
    public override void DoUpdate()
    {
        base.DoUpdate();
        for (int i = 0, length = _scoreCompList.Count; i < length; i++)
        {
            if (!_scoreCompList[i].isDestroyed)
            {
                _scoreCompList[i].DoUpdate();
            }
            else
            {
                _scoreCompList.RemoveAt(i);
                i--;
                length--;
            }
        }
    }

    /// <summary>
    /// Removes the prop handler added in the constructor before base teardown.
    /// </summary>
    public override void DoDestroy()
    {
        _gamingScene.onUseProp -= Deal2AddUserPropTimes;
        base.DoDestroy();
    }

    /// <summary>
    /// Places the initial rows, taking config rows from the bottom up. Example: maxRows 20 and
    /// GridRow 11 give length min(20, 9) = 9, so config row 19 goes to grid row 1 and row 11 to
    /// grid row 9, leaving _num2WillShowRow at 10. With maxRows 5, all five rows are placed and the
    /// cursor ends at -1.
    /// </summary>
    protected void CreateBlocksFromData()
    {
        if (stageRowdata != null)
        {
            _num2WillShowRow = stageRowdata.maxRows - 1;
            int length = Mathf.Min(stageRowdata.maxRows, mgrAttr.GridRow - 2);

            for (int i = 1; i <= length; i++)
            {
                _num2WillShowRow--;
                for (int j = 0, length1 = stageTypeArray.GetLength(1); j < length1; j++)
                {
                    CreateEntityByInfo(stageTypeArray[stageRowdata.maxRows - i, j], stageNumArray[stageRowdata.maxRows - i, j], i, j, _gamingScene);
                }
            }

            UpdateBlocksColor();
        }
        Debug.Log("num2ShowedRow = " + _num2WillShowRow);
        _eventProxy.NotifyChangeRemainRow(_num2WillShowRow);
    }

    /// <summary>
    /// Advances one turn. While the base class's cancel counter is positive and blocks remain, no
    /// row is placed and the counter is left as it is. Otherwise the counter is cleared and the
    /// next config row, if any, goes to grid row maxRows - cursor. Example: cursor 10 with maxRows
    /// 20 lands at row 10, after the nine initial rows.
    /// </summary>
    public override void CreateNextLineBlocks()
    {
        if (_isNeed2CanelNextDownAction > 0 && !IsAllBlockCrashed())
        {
            V.UIModule().GetPanel<MGamePanel>().HideTimePropTips();
        }
        else
        {
            _isNeed2CanelNextDownAction = 0;

            if (_num2WillShowRow >= 0)
            {
                for (int i = 0, length = stageTypeArray.GetLength(1); i < length; i++)
                {
                    CreateEntityByInfo(stageTypeArray[_num2WillShowRow, i], stageNumArray[_num2WillShowRow, i], stageRowdata.maxRows - _num2WillShowRow, i, _gamingScene);
                }
                _num2WillShowRow--;
            }
            V.AudioModule().Play(10004);
        }
        // Whichever branch ran, the turn ends here: the combo counter is reset, colors are
        // refreshed, remaining rows are reported, each live prop updates its row state, and
        // MoveBlocksDownOneLine(1) is called.
        _isReady = false;
        CalculateCrashedScore(0, Vector3.zero, true);
        UpdateBlocksColor();
        _eventProxy.NotifyChangeRemainRow(_num2WillShowRow);

        for (int i = 0, length = _allPropsEntityList.Count; i < length; i++)
        {
            if (_allPropsEntityList[i] != null && !_allPropsEntityList[i].isDestroyed)
            {
                _allPropsEntityList[i].UpdateRowState();
            }
        }
        MoveBlocksDownOneLine(1);
    }

    /// <summary>
    /// Saves after each parent move so the stored row offset matches the transform, except while
    /// the scene is failing.
    /// </summary>
    protected override void Deal2ParentTFMoved()
    {
        base.Deal2ParentTFMoved();
        if (!_gamingScene.isFailing)
        {
            SaveBlocksAndBallsMessega();
        }
    }

    /// <summary>
    /// The game is finished only when no config rows remain to place and every block is crashed.
    /// </summary>
    public override void Deal2EndOfTurn(int key, out bool isGameFinished)
    {
        if (_num2WillShowRow < 0 && IsAllBlockCrashed())
        {
            isGameFinished = true;
        }
        else
        {
            isGameFinished = false;
        }
    }

    /// <summary>
    /// Clears rows through CrashLowestRowBlock(3) and counts the revive in _reviveState, which is 1
    /// after RestartGame and 2 after one revive, and which is saved and sent with analytics.
    /// Reports finished when this cleared the last blocks and no rows remain; always returns true.
    /// </summary>
    public override bool Deal2ReviveGame(Transform transform, out bool isGameFinished)
    {
        CrashLowestRowBlock(3);
        _reviveState++;
        if (_num2WillShowRow < 0 && IsAllBlockCrashed())
        {
            isGameFinished = true;
        }
        else
        {
            isGameFinished = false;
        }
        return true;
    }

    /// <summary>
    /// With clearPrefs false the saved stage message is kept, so a later Deal2BackLastStep can
    /// still restore it.
    /// </summary>
    public override void Deal2ClearAllMsg(bool clearPrefs = true, bool showEffect = false)
    {
        DestoryAllBlocksEntity(showEffect);
        DestoryAllPropsEntity(showEffect);

        if (clearPrefs)
        {
            V.ArchiveModule<MArchiveModule>().ClearStageMessageFromJsonUtility();
        }
        ResetBlocksParentTF();
    }

    /// <summary>
    /// Records a win. Stars only ever rise: with 1 stored and 3 earned, 2 are added to the
    /// temporary total, the star task and the saved count. A first three-star result, meaning a
    /// previous count below 3, also sets need2ShowReward. The over panel opens from the game
    /// panel's close callback, after every record is written.
    /// </summary>
    public override void Deal2FinishedGame()
    {
        var archiveModule = V.ArchiveModule<MArchiveModule>();
        MM.MPromotionModule().Try2AddLevelTypePromotion(stageRowdata.sortIndex);
        if (archiveModule.Try2UnlockNextStage(stageRowdata.sortIndex))
        {
            if (stageRowdata.sortIndex < 101)
            {
                MagicSDKUtil.MagicUMSetPlayerLevel(6 + stageRowdata.sortIndex);
            }
        }
        AdjustUnLockLevel();
        UpdateScoreRecord(presentScore);

        int newStarCount = GetStarsCountByScore(presentScore);
        bool need2ShowReward = false;
        int preStarsCount = archiveModule.GetStageStarsByIndexFormJson(stageRowdata.sortIndex);
        if (newStarCount > preStarsCount)
        {
            archiveModule.AddTempAllStarsCount(newStarCount - preStarsCount);
            archiveModule.SetStageStarsByIndexToJson((uint)stageRowdata.sortIndex, (uint)newStarCount);
            MM.MTaskModule().GetAddStarsTask().AddTaskProcess(newStarCount - preStarsCount);
        }

        if (newStarCount == 3)
        {
            MTask task = MM.MTaskModule().GetPassLevelTask();
            if (task != null && stageRowdata.sortIndex == task.GetReadOnlyTaskInfo().level)
            {
                task.AddTaskProcess(1);
            }
            if (preStarsCount < 3)
            {
                need2ShowReward = true;
            }
        }

        SendThirdGameOverAnalisisData(1, newStarCount);
        // This call also clears the prop counters, even when the result is filtered out and not
        // sent.
        SendMessegeToMagiServer(1);
        MM.MDataAssetModule().Deal2RepeatCheckForFinished(stageRowdata.sortIndex);
        RefleshCalculateData();

        V.UIModule().ClosePanel<MGamePanel>(false, panel =>
        {
            V.UIModule().OpenPanel<MOverPanel>(false, null, new MOverPanelArgs(presentScore, newStarCount, need2ShowReward, stageRowdata.sortIndex));
        });
    }

    /// <summary>
    /// Records a loss with zero stars and no reward; the best score is still updated.
    /// </summary>
    public override void Deal2FailedGame()
    {
        MM.MPromotionModule().Try2AddLevelTypePromotion(stageRowdata.sortIndex);
        UpdateScoreRecord(presentScore);
        SendThirdGameOverAnalisisData(2);
        SendMessegeToMagiServer(2);
        MM.MDataAssetModule().Deal2RepeatCheckForFailed(stageRowdata.sortIndex);
        RefleshCalculateData();
        V.UIModule().ClosePanel<MGamePanel>(false, panel =>
        {
            V.UIModule().OpenPanel<MOverPanel>(false, null, new MOverPanelArgs(presentScore, 0, false, stageRowdata.sortIndex));
        });
    }

    /// <summary>
    /// Restores the last saved board. If no ball message exists or it held no balls, the level's
    /// starting ball count is used. Without a saved stage message it shows a toast and restarts the
    /// scene instead.
    /// </summary>
    public override void Deal2BackLastStep(out int ballCount, out int tempBallCount, out float positionX)
    {
        var tempVar = V.ArchiveModule<MArchiveModule>().GetStageBallsMessageFromJsonUtility();
        if (tempVar != null)
        {
            ballCount = tempVar._ballsCount;
            tempBallCount = tempVar._tempBallsCount;
            positionX = (float)tempVar._positionX;
        }
        else
        {
            ballCount = 0;
            tempBallCount = 0;
            positionX = 0;
        }

        if (ballCount <= 0)
        {
            ballCount = _stageRowdata.ballCount;
        }

        int[,] tempTypeArray = new int[mgrAttr.GridRow, mgrAttr.GridColumn];
        int[,] tempNumArray = new int[mgrAttr.GridRow, mgrAttr.GridColumn];
        int tempNum2Show = 0;
        int tempKey = 0;
        int tempParentMoveCount = 0;
        int tempPresentScore = 0;
        int tempIsCanRevive = 0;
        int tempSortIndex = 0;
        // Also overwrites _usePropCount with the saved counts, so prop usage continues from the
        // save.
        bool haveRestore = V.ArchiveModule<MArchiveModule>().GetStageMessageFromJsonUtility(mgrAttr.GridRow, mgrAttr.GridColumn, out tempTypeArray, out tempNumArray, out tempParentMoveCount,
            out tempNum2Show, out tempPresentScore, out tempIsCanRevive, out tempSortIndex, out tempKey, out _usePropCount);
        if (haveRestore)
        {
            DestoryAllBlocksEntity(false);
            DestoryAllPropsEntity(false);
            _num2WillShowRow = tempNum2Show;
            _parentDownCounter = tempParentMoveCount;
            _presentScore = tempPresentScore;
            _reviveState = tempIsCanRevive;
            // Saved rows are relative to the parent offset, so adding tempParentMoveCount restores
            // absolute rows; for example, saved row 2 with offset 3 becomes row 5.
            for (int i = 0; i < tempTypeArray.GetLength(0); i++)
            {
                for (int j = 0, length = tempTypeArray.GetLength(1); j < length; j++)
                {
                    CreateEntityByInfo(tempTypeArray[i, j], tempNumArray[i, j], i + tempParentMoveCount, j, _gamingScene);
                }
            }

            CalculateCrashedScore(0, Vector3.zero, true);
            UpdateBlocksColor();
            // Shifts the parent down one block height per saved move; 3 moves with a block height
            // of 1 put it 3 units below the default position.
            _blockParentTf.position = mgrAttr.ParentDefaultPos + new Vector3(0, -tempParentMoveCount * mgrAttr.BlockSize.y, 0);
            _isReady = true;
        }
        else
        {
            MagicSingleton<MagicSdk>.Instance.ShowAndroidToast(VTools.GetLanguageText(112002));
            _gamingScene.RestartGame();
        }
    }

    /// <summary>
    /// Adds a crash award scaled by the number of crashes so far this turn: with score 10, three
    /// crashes award 10, 20 and 30, for 60 in total. A BlockScoreComponent is created for each
    /// award at the given position under the block parent. isReset only zeroes the turn counter.
    /// </summary>
    public override void CalculateCrashedScore(int score, Vector3 position, bool isReset = false)
    {
        if (!isReset)
        {
            _count2DeadOneTurn++;
            int dval = _count2DeadOneTurn * score;
            _maxDeadScoreOneTurn = Mathf.Max(dval, _maxDeadScoreOneTurn);
            _presentScore += dval;
            _eventProxy.NotifyChangeScore(presentScore, GetScorePercent(presentScore));

            _scoreCompList.Add(new BlockScoreComponent(_blockParentTf, position, dval));
        }
        else
        {
            Debug.Log("当前的分数是： " + _count2DeadOneTurn);
            _count2DeadOneTurn = 0;
        }
    }

    /// <summary>
    /// Clears both the combo counter and the turn maximum; called on restart and at game end.
    /// </summary>
    protected void RefleshCalculateData()
    {
        CalculateCrashedScore(0, Vector3.zero, true);
        _maxDeadScoreOneTurn = 0;
    }

    public override void Deal2SaveGameProcess()
    {
        SaveBlocksAndBallsMessega();
    }

    /// <summary>
    /// Re-sends score, ratio and remaining rows so a UI opened later shows current values.
    /// </summary>
    public override void Deal2UpdateGameUIInfo()
    {
        _eventProxy.NotifyChangeScore(presentScore, GetScorePercent(presentScore));
        _eventProxy.NotifyChangeRemainRow(_num2WillShowRow);
    }

    /// <summary>
    /// Same completion rule as Deal2EndOfTurn.
    /// </summary>
    public override bool Deal2JudgeGameFinished()
    {
        return _num2WillShowRow < 0 && IsAllBlockCrashed();
    }

    public override void UpdateUIMessage()
    {
        _eventProxy.NotifyChangeScore(presentScore, GetScorePercent(presentScore));
        _eventProxy.NotifyChangeLevel(stageRowdata.sortIndex);
        _eventProxy.NotifyChangeRemainRow(_num2WillShowRow);
    }
    #endregion

    #region analisisy

    /// <summary>
    /// winOrfail 1 reports the level as finished; any other value reports it as failed.
    /// </summary>
    private void SendThirdGameOverAnalisisData(int winOrfail, int starCount = 0)
    {
        if (winOrfail == 1)
        {
            MagicSDKUtil.MagicFinishLevel("Stage_" + stageRowdata.sortIndex);
        }
        else
        {
            MagicSDKUtil.MagicFailLevel("Stage_" + stageRowdata.sortIndex);
        }
    }

    /// <summary>
    /// Keeps the best score per level. A zero or negative score is stored as 10, and the write
    /// happens only when it beats the stored value.
    /// </summary>
    private void UpdateScoreRecord(int score)
    {
        int preData = V.ArchiveModule<MArchiveModule>().GetStageScoreByIndexFormJson(stageRowdata.sortIndex);
        int useData = score <= 0 ? 10 : score;
        if (preData < useData)
        {
            V.ArchiveModule<MArchiveModule>().SetStageScoreByIndexToJson((uint)stageRowdata.sortIndex, (uint)useData);
        }
    }

    /// <summary>
    /// Joins the six prop counts with '~', so [0,2,0,1,0,0] gives "0~2~0~1~0~0", then resets them.
    /// Scores above CaculateMaxScoreInLevel, and wins below CaculateMinScoreInLevel, are dropped.
    /// The rest are queued on the analytics singleton together with the stage count and the revive
    /// state.
    /// </summary>
    private void SendMessegeToMagiServer(int winOrFail)
    {
        StringBuilder tempSB = new StringBuilder(_usePropCount[0].ToString());
        for (int i = 1; i < _usePropCount.Length; i++)
        {
            tempSB.Append('~').Append(_usePropCount[i]);
        }
        string propMsg = tempSB.ToString();
        ResetUserPropTimes();
        #region 过滤脏数据
        if (presentScore > CaculateMaxScoreInLevel() || (winOrFail == 1 && presentScore < CaculateMinScoreInLevel()))
        {
            return;
        }
        #endregion
        StageAnalisisyData data = new StageAnalisisyData(stageRowdata.sortIndex, presentScore, winOrFail, stageRowdata.key, MM.MDataAssetModule().levelRowDataVerson,
            Application.version, propMsg, V.Module<MArchiveModule>().GetStageCountByIndexFromJson(stageRowdata.sortIndex), _reviveState);
        MagicSingleton<MagiStageAnalisisy>.Instance.AddHTTPURLToSendMessage(data);
    }

    /// <summary>
    /// Compares the score with the three-star score: a ratio of at least 1.0 gives 3 stars, at
    /// least 0.7 gives 2, and anything else gives 1. Example: no bestScore and 20 blocks give 220;
    /// a score of 160 is about 0.727, so 2 stars.
    /// </summary>
    private int GetStarsCountByScore(int score)
    {
        var proportion = (score * 1.0f) / (GetCurrentStage3StarScore() * 1.0f);
        if (proportion >= 1.0f)
        {
            return 3;
        }
        else if (proportion >= 0.7f)
        {
            return 2;
        }
        else
        {
            return 1;
        }
    }

    private int GetCurrentStage3StarScore()
    {
        if (stageRowdata.bestScore > 0)
        {
            return stageRowdata.bestScore;
        }
        else
        {
            return stageRowdata.blockCount * SCORE_PERBLOCK;
        }
    }

    /// <summary>
    /// Handler for the scene's onUseProp; indexes outside 0 to 5 are ignored.
    /// </summary>
    protected void Deal2AddUserPropTimes(int index)
    {
        if (index < 0 || index >= 6)
        {
            return;
        }

        _usePropCount[index]++;
    }

    protected void ResetUserPropTimes()
    {
        for (int i = 0; i < 6; i++)
        {
            _usePropCount[i] = 0;
        }
    }

    /// <summary>
    /// Fill ratio for the score display; it can exceed 1 once the three-star score is passed.
    /// </summary>
    protected float GetScorePercent(int score)
    {
        if (stageRowdata.bestScore > 0)
        {
            return (score * 1.0f) / (stageRowdata.bestScore * 1.0f);
        }
        else
        {
            return (score * 1.0f) / (stageRowdata.blockCount * SCORE_PERBLOCK * 1.0f);
        }
    }
    #endregion

    #region 数据文件读写

    /// <summary>
    /// Parses newline-separated rows of comma-separated integers into a maxRow by GridColumn grid,
    /// reading only the first GridColumn values of each line. An empty config, or any exception
    /// while parsing or indexing, unlocks the next stage and returns the grid as filled so far,
    /// with zeros elsewhere.
    /// </summary>
    protected int[,] ParseString2Array(string config, int maxRow)
    {
        int[,] tempArray = new int[maxRow, mgrAttr.GridColumn];
        if (string.IsNullOrEmpty(config))
        {
            V.ArchiveModule<MArchiveModule>().Try2UnlockNextStage(stageRowdata.sortIndex);
            return tempArray; }

        string[] rowConfig = config.Split('\n');
        try
        {
            for (int i = 0; i < rowConfig.Length; i++)
            {
                string[] spConfig = rowConfig[i].Split(',');
                for (int j = 0; j < mgrAttr.GridColumn; j++)
                {
                    tempArray[ i, j] = Int32.Parse(spConfig[j]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("关卡" + stageRowdata.sortIndex + "错误，+" + e.Message);
            V.ArchiveModule<MArchiveModule>().Try2UnlockNextStage(stageRowdata.sortIndex);
        }
        return tempArray;
    }

    /// <summary>
    /// Snapshots live blocks and props into GridRow by GridColumn grids, using rows relative to
    /// _parentDownCounter, so row 5 with offset 3 is stored at row 2. The last grid row and
    /// out-of-range cells are left out. Props are written after blocks and with number 0, so a prop
    /// replaces a block in the same cell. Always returns true.
    /// </summary>
    protected bool SaveBlocksAndBallsMessega()
    {
        int[,] tempTypeArray = new int[mgrAttr.GridRow, mgrAttr.GridColumn];
        int[,] tempNumArray = new int[mgrAttr.GridRow, mgrAttr.GridColumn];

        for (int i = 0; i < _allBlocksEntityList.Count; i++)
        {
            BaseBlock item = _allBlocksEntityList[i];
            if (item != null && !item.isDestroyed)
            {
                int adjustRow = item.row - _parentDownCounter;
                if (adjustRow >= 0 && adjustRow < mgrAttr.GridRow - 1 && item.column >= 0 && item.column < mgrAttr.GridColumn)
                {
                    tempTypeArray[adjustRow, item.column] = item.entityType;
                    tempNumArray[adjustRow, item.column] = item.number;
                }
            }
        }

        for (int i = 0; i < _allPropsEntityList.Count; i++)
        {
            BaseProp item = _allPropsEntityList[i];
            if (item != null && !item.isDestroyed)
            {
                int adjustRow = item.row - _parentDownCounter;
                if (adjustRow >= 0 && adjustRow < mgrAttr.GridRow - 1 && item.column >= 0 && item.column < mgrAttr.GridColumn)
                {
                    tempTypeArray[adjustRow, item.column] = item.entityType;
                    tempNumArray[adjustRow, item.column] = 0;
                }
            }
        }
        // Balls are saved only when the count of balls that are not temporary additions is
        // positive; otherwise the previous ball message stays as it was.
        int tempShowBallCount = _gamingScene.ballMgr.ballsCount - _gamingScene.ballMgr.tempAddBallCount;
        if (tempShowBallCount > 0)
        {
            Debug.Log("合理");
            V.ArchiveModule<MArchiveModule>().SaveStageBallsMessageFromJsonUtility(tempShowBallCount, _gamingScene.ballMgr.tempAddBallCount, _gamingScene.ballMgr.ballCountUIPosition.x);
        }
        else
        {
            Debug.Log("不合理");
        }

        StageBlocksMessage tempStageMsg = new StageBlocksMessage(tempTypeArray, tempNumArray, _parentDownCounter, _num2WillShowRow
            , _presentScore, _reviveState, stageRowdata.sortIndex, stageKey, _usePropCount);
        V.ArchiveModule<MArchiveModule>().SaveStageBlockMessageFromJsonUtility(tempStageMsg);
        return true;
    }

    /// <summary>
    /// Stores the highest number among live blocks in _presentHighestNum before the second loop, so
    /// that value is already set when each block's UpdateBlockColor runs.
    /// </summary>
    protected void UpdateBlocksColor()
    {
        int highestNum = 0;
        for (int i = 0, length = _allBlocksEntityList.Count; i < length; i++)
        {
            if (!_allBlocksEntityList[i].isDestroyed)
            {
                highestNum = _allBlocksEntityList[i].number > highestNum ? _allBlocksEntityList[i].number : highestNum;
            }
        }
        _presentHighestNum = highestNum;

        for (int i = 0, length = _allBlocksEntityList.Count; i < length; i++)
        {
            if (_allBlocksEntityList[i] != null && !_allBlocksEntityList[i].isDestroyed)
            {
                _allBlocksEntityList[i].UpdateBlockColor();
            }
        }
    }

    /// <summary>
    /// Returns 0.05 for any track up to 3, then 0.05 more per step, capped at 0.25: track 5 gives
    /// 0.15, and track 10 would give 0.4 but is capped.
    /// </summary>
    protected float HelpPlayer2PassThisStage(int track)
    {
        int level = (track - 3 >= 0) ? (track - 3) : 0;
        float temp = (1 + level) * 0.05f;

        temp = temp > 0.25f ? 0.25f : temp;
        return temp;
    }
    #endregion

    /// <summary>
    /// Upper bound for plausible scores: ceil(maxRows / 9) turns times a fixed per-turn maximum, so
    /// maxRows 20 gives 3 turns.
    /// </summary>
    protected int CaculateMaxScoreInLevel()
    {
        int maxScorePerTurn = 33210;
        int maxTurn = Mathf.CeilToInt(stageRowdata.maxRows / (11 - 2f));
        int maxScore = maxTurn * maxScorePerTurn;
        return maxScore;
    }

    /// <summary>
    /// Lower bound for a win: 10 points per block in the level.
    /// </summary>
    protected int CaculateMinScoreInLevel()
    {
        return stageRowdata.blockCount * 10;
    }
}

/// <summary>
/// Saved board state, with both grids and the prop counts held as strings made by the archive
/// module. The array constructor converts live data for saving; the string constructor stores
/// already-serialized values as they are.
/// </summary>
public class StageBlocksMessage
{
    public string _typeArray = String.Empty;
    public string _numArray = String.Empty;
    public int _parentDownCount;
    public int _num2WillShowRow;
    public int _presentScore;
    /// <summary>
    /// Holds the revive state counter, not a true or false flag.
    /// </summary>
    public int _isCanRevive;
    public int _sortIndex;
    public int _key;
    public string _usePropStr;

    public StageBlocksMessage(int[,] typeArray, int[,] numArray, int parentDownCount, int num2showRow, int score, int int2Revive, int sortIndex, int datakey, int[] useProp)
    {
        _typeArray = V.ArchiveModule<MArchiveModule>().ChangeDoubelArrayToString(typeArray);
        _numArray = V.ArchiveModule<MArchiveModule>().ChangeDoubelArrayToString(numArray);
        _parentDownCount = parentDownCount;
        _presentScore = score;
        _num2WillShowRow = num2showRow;
        _isCanRevive = int2Revive;
        _sortIndex = sortIndex;
        _key = datakey;
        _usePropStr = V.ArchiveModule<MArchiveModule>().ChangeIntArrayToString(useProp);
    }

    public StageBlocksMessage(string typeArray, string numArray, int parentDownCount, int num2showRow, int score, int int2Revive, int sortIndex, int datakey, string useProp)
    {
        _typeArray = typeArray;
        _numArray = numArray;
        _parentDownCount = parentDownCount;
        _presentScore = score;
        _num2WillShowRow = num2showRow;
        _isCanRevive = int2Revive;
        _sortIndex = sortIndex;
        _key = datakey;
        _usePropStr = useProp;
    }
}

/// <summary>
/// Saved ball state: the count without temporary balls, the temporary count, and the x position of
/// the ball-count UI.
/// </summary>
public class StageBallsMessage
{
    public int _ballsCount;
    public int _tempBallsCount;
    public double _positionX;
    public StageBallsMessage(int ballsCount, int tempBallsCount, double positionX)
    {
        _ballsCount = ballsCount;
        _tempBallsCount = tempBallsCount;
        _positionX = positionX;
    }
}

/// <summary>
/// Relays board events to optional listeners; each Notify method does nothing when no handler is
/// attached.
/// </summary>
public class BlockMgrEventProxy
{
    public Action<int> onAllBlockCrashed;
    /// <summary>
    /// Receives the score and its ratio to the three-star score.
    /// </summary>
    public Action<int, float> onChangeScore;
    public Action<int> onChangeLevel;
    public Action<int> onChangeRemainRow;
    public Action onClosedDeadWarning;

    public void NotifyAllBlockCrashedAct(int level)
    {
        if (onAllBlockCrashed != null)
        {
            onAllBlockCrashed(level);
        }
    }

    public void NotifyChangeScore(int score, float fillCount)
    {
        if (onChangeScore != null)
        {
            onChangeScore(score, fillCount);
        }
    }

    public void NotifyChangeLevel(int level)
    {
        if (onChangeLevel != null)
        {
            onChangeLevel(level);
        }
    }

    public void NotifyChangeRemainRow(int remainRow)
    {
        if (onChangeRemainRow != null)
        {
            onChangeRemainRow(remainRow);
        }
    }

    public void NotifyClosedDeadWarning()
    {
        if (onClosedDeadWarning != null)
        {
            onClosedDeadWarning();
        }
    }
}

/// <summary>
/// Grid geometry; the constructor always replaces the 9 and 11 field defaults.
/// </summary>
public class StageMgrArrtibute
{
    public readonly Vector2 BlockSize;
    public readonly Vector3 ParentDefaultPos;

    public readonly int GridColumn = 9;
    public readonly int GridRow = 11;

    public StageMgrArrtibute(Vector2 blockSize, int gridColumn, int gridRow, float offsetY)
    {
        BlockSize = blockSize;
        GridColumn = gridColumn;
        GridRow = gridRow;
        // Centers the grid on the origin, shifted by offsetY: block size (1,1), 9 columns, 11 rows
        // and offset 0 give (-4, -5, 0).
        ParentDefaultPos = new Vector3(-blockSize.x * (gridColumn - 1) / 2, -blockSize.y * (gridRow - 1) / 2 + offsetY, 0);
    }
}

/// <summary>
/// Singleton that sends queued analytics URLs one at a time, driving each send from its Update.
/// </summary>
public class MagiStageAnalisisy : MagicSingleton<MagiStageAnalisisy>
{
    private void Update()
    {
        SendHTTPMessageByUpdate();
    }

    #region send massege tool(HTTPRequest)

    /// <summary>
    /// Builds the request URL for a stage result; i_param2 is the score in whole steps of 50, so a
    /// score of 1234 gives 24.
    /// </summary>
    private string URL2SendHTTP(StageAnalisisyData data)
    {
        StringBuilder stringBuilder = new StringBuilder();
        int num = Mathf.FloorToInt(data.score / 50f);
        stringBuilder.Append("http://203.0.113.10:9993/?")
            .Append("game_name=").Append("Balls Bounce Puzzle").Append("&")
            .Append("stcs_type=").Append(2).Append("&")
            .Append("i_param1=").Append(data.sortIndex).Append("&")
            .Append("i_param2=").Append(num).Append("&")
            .Append("i_param3=").Append(data.score).Append("&")
            .Append("i_param4=").Append(data.winOrfail).Append("&")
            .Append("i_param9=").Append(data.key).Append("&")
            .Append("str_param8=").Append(data.strLevelVer).Append("&")
            .Append("str_param7=").Append(data.strVersion).Append("&")
            .Append("str_param10=").Append(data.propStr).Append("&")
            .Append("i_param11=").Append(data.retrycount).Append("&")
            .Append("i_param12=").Append(data.reviveState);

        return stringBuilder.ToString();
    }

    #endregion

    #region new Send Http analisisy Messeage

    /// <summary>
    /// _isSendingMsg stays true from the dequeue until the request completes or is abandoned;
    /// httpUrl holds a dequeued URL until Update turns it into a request.
    /// </summary>
    bool _isSendingMsg;
    WWW getData;
    Queue<string> _httlURLQueie = new Queue<string>();
    string httpUrl = string.Empty;
    public void AddHTTPURLToSendMessage(StageAnalisisyData data)
    {
        _httlURLQueie.Enqueue(URL2SendHTTP(data));
        BeginSendNextHttp();
    }

    public void AddHTTPURLToSendMessage(string url)
    {
        _httlURLQueie.Enqueue(url);
        BeginSendNextHttp();
    }

    /// <summary>
    /// Starts the next URL only when idle, so requests never overlap.
    /// </summary>
    private void BeginSendNextHttp()
    {
        if (_isSendingMsg == false && _httlURLQueie.Count > 0)
        {
            httpUrl = _httlURLQueie.Dequeue();
            _isSendingMsg = true;
        }
    }

    /// <summary>
    /// While offline, the current URL or request is discarded and the queue waits for the next
    /// AddHTTPURLToSendMessage call. Otherwise a pending URL becomes a WWW request; once it is
    /// done, the result is logged, the request disposed and the next queued URL started.
    /// </summary>
    public void SendHTTPMessageByUpdate()
    {
        if (_isSendingMsg == true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                httpUrl = null;
                _isSendingMsg = false;
                if (getData != null)
                {
                    getData.Dispose();
                    getData = null;
                }
                return;
            }

            if (string.IsNullOrEmpty(httpUrl) == false)
            {
                getData = new WWW(httpUrl);
                httpUrl = null;
            }

            if (getData != null && getData.isDone == true)
            {
                if (getData.error != null)
                {
                    Debug.Log(getData.error);
                    Debug.LogError("发送失败！");
                }
                else
                {
                    Debug.Log(getData.text);
                    Debug.Log("<color=green>发送成功！</color>");
                }
                getData.Dispose();
                getData = null;
                httpUrl = null;
                _isSendingMsg = false;
                BeginSendNextHttp();
            }
        }
    }
    #endregion
    #region 数据分析Debug信息
	
	/// <summary>
	/// Escapes the message before appending it as a query value, then queues it like any other
	/// request.
	/// </summary>
	public void SendDebugMsg(string msg)
	{
		string orignalStr = WWW.EscapeURL(msg);
		AddHTTPURLToSendMessage("http://203.0.113.10:9993/?game_name=Balls%20Bounce%20Puzzle&stcs_type=10&str_param7=" + orignalStr);
	}
	
	#endregion
}

/// <summary>
/// Immutable values for one analytics URL built by URL2SendHTTP.
/// </summary>
public class StageAnalisisyData
{
    public readonly int sortIndex;
    public readonly int score;
    public readonly int winOrfail;
    public readonly int key;
    public readonly string strLevelVer;
    public readonly string strVersion;
    public readonly string propStr;
    public readonly int retrycount;
    public readonly int reviveState;

    public StageAnalisisyData(int sortIndex, int score, int winOrfail, int key, string strLevelVer, string strVersion, string propStr, int retrycount, int reviveState)
    {
        this.sortIndex = sortIndex;
        this.score = score;
        this.winOrfail = winOrfail;
        this.key = key;
        this.strLevelVer = strLevelVer;
        this.strVersion = strVersion;
        this.propStr = propStr;
        this.retrycount = retrycount;
        this.reviveState = reviveState;
    }
}
