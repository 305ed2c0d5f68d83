/// <summary>
/// Keys with no explicit values, so each member's value is its position, starting at 0 for
/// BallzBouncePuzzle. Inserting, removing or reordering a member shifts the number of every later
/// member, and renaming one changes the text ToString returns; either change alters any key built
/// from it.
/// </summary>
public enum MTag
{
    BallzBouncePuzzle,
    PresentBallKey,
    UnLockedBallsList,
    StageBallsMessage,
    StageBlocksMessage,
    StageAllMessageJson,
    TransformDataSuccessToJson,
    RemoveAD,
    CoinsNumber,
    ScoreRecord,
    ReliveNum,
    IsShowRateBoard,
    IsRateFinish,
    IsClickIcon,
    ClickIconTrack,
    ClickIconVerson,
    ShowIconTrack,
    IsClickFacebook,
    PlayChallengeTrack,
    WatchADTimeUTC,
    WatchADTimesDaily,
    DayPlayTime,
    LastLoginTime,
    ContiniousDay,
    IsAdaptADjust,
    AdjustEventRecord,
    UnlockStageCount,
    DailyLoginDate,
    DailyLoginTrack,
    DailyGiftTrack,
    DailyGiftAdTrack,
    RepeatCheckRecord,
    FacebookEventURL,

    GamePropInventory,
    IsShowPropTipsPanel,

    MTaskProgress,
    BindFbUserName,

    MPromotionTrack,

    MLimitPromoTrack,
    MLimitPromoTime,

    MHadShowPromoTrack,

    MLimitWaitingList,

    MBallMgrController,
    MSuperAim,

    MSuperAimTryEnd,
    MSuperAimTryCount,

    MSubscriptionState,
    MSubscriptionDailyGift,

    MSubscriptionPopCount,
    MSubscriptionPopState,
    MSubscriptionLastPopTrack,

    MADGameOver,
    MADGameOverNext,

    MADInGameLeave,
    MADInGameReplay,

    MADStartLevel,

    MADVideoCount,
    MADVideoMaxCountDown,

    MADVideoTop4Reawrd,
    MADDailyPropKey,
    MPlayGameTime,

    MDailyFirstPurchase,

    MLogInTimess,
    MUnLockLevel,

    MPlaytimeTimes,

    WatchInitializeAdTimes,

    MFirstEntryLevel_01,

    MFirstShootBall,

    /// <summary>
    /// Blank lines between groups carry no meaning; values keep counting across them.
    /// </summary>
    PFBPES3CoinNumber,
    PFBPES3UnlockStageCount,

    MVIPFreeStartTime,

    /// <summary>
    /// Last member; keys appended after it leave every existing value unchanged.
    /// </summary>
    MGetCoinsFromRate,

}
