/*
 * Registers every panel logic the game uses and routes the Escape key to the panel currently on
 * top. Escape handling is debounced with _isPressed and _resetTime, so one press triggers at most
 * one OnPressBack until the key is released or two seconds pass.
 */
using Dalmevia;
using UnityEngine;

public class MUIModule : VUIModule
{
    /// <summary>
    /// Set after Escape reaches a top panel; while true, further Escape presses are ignored.
    /// </summary>
    bool _isPressed = false;
    /// <summary>
    /// Seconds left before _isPressed clears by itself; -1 means no countdown is running.
    /// </summary>
    float _resetTime = -1f;
    public MUIModule() : base()
    {

    }

    /// <summary>
    /// Panels are added in this order, and DoUpdate searches allLogicList from the start for the
    /// first panel that is on top.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        AddLogic<MFirstLoadingPanel>();
        AddLogic<MHomePanel>();
        AddLogic<MGamePanel>();
        AddLogic<MPausePanel>();
        AddLogic<MRevivePanel>();
        AddLogic<MOverPanel>();

        AddLogic<MRatePanel>();
        AddLogic<MStarRatePanel>();
        AddLogic<MThankPanel>();
        AddLogic<MShopPanel>();
        AddLogic<MChallengePanel>();

    
        AddLogic<MGotFBRewardPanel>();
     
        AddLogic<MErrorTipPanel>();
      
        AddLogic<MGiftTipsPanel>();
       
        AddLogic<MDailyGiftPanel>();
        AddLogic<MPropTipsPanel>();

        AddLogic<MStagePanel>();
        AddLogic<MPlayerPanel>();
        AddLogic<MTaskPanel>();
    
        AddLogic<MUploadPanel>();
        AddLogic<MContrastPanel>();

        AddLogic<MWaitingPanel>();
        AddLogic<MConfirmPanel>();
        AddLogic<MPromotionPanel>();

        AddLogic<MVipFullPanel>();
        AddLogic<MVipPopPanel>();

        AddLogic<MSuperAimTipPanel>();
        AddLogic<MVipTipPanel>();
        AddLogic<MGameStartPanel>();
        AddLogic<MFreegemPanel>();
        AddLogic<MAdPrizePanel>();
        AddLogic<MAdPropPrizePanel>();
        AddLogic<MSettingPanel>();
        AddLogic<MRedemptionPanel>();
        AddLogic<MAboutUsPanel>();
        AddLogic<MGotoMarketPanel>();
        AddLogic<MSpecialFestivalRewardPanel>();
        AddLogic<MOldToNewPanel>();
        AddLogic<MDataErrorPanel>();
        AddLogic<MObvevanVersonPanel>();
    }

    public uint OwnBanerNum
    {
        get; set;
    }

    /// <summary>
    /// The countdown uses unscaled time, so it still runs while Time.timeScale is 0. Releasing
    /// Escape clears the flag early. On a new press, the first MPanel in allLogicList that
    /// IsPanelOnTop reports gets OnPressBack, but only if it is opened. The flag and the 2-second
    /// timer are set even when that panel is not opened, so the press is used up. If no panel is on
    /// top, nothing is set.
    /// </summary>
    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_resetTime>0)
        {
            _resetTime -= Time.unscaledDeltaTime;
            if (_resetTime<=0)
            {
                _isPressed = false;
                _resetTime = -1;
            }
        }
        if (_isPressed)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                _isPressed = false;
            }
        }
        if (!_isPressed)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                for (int i = 0; i < allLogicList.Count; i++)
                {
                    MPanel panel = allLogicList[i] as MPanel;
                    if (panel != null && IsPanelOnTop(panel))
                    {
                        if (panel.isOpened)
                        {
                            panel.OnPressBack();
                        }
                        _isPressed = true;
                        _resetTime = 2f;
                        break;
                    }
                }
            }
        }
    }
    
}
