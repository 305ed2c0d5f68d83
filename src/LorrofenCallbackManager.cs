//*********************************************************************************************  用于广告回调

using System;
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

/// <summary>
/// Singleton that receives the SDK's IAdCallback results and turns them into game effects: it runs
/// keyed one-shot actions registered through AddAction, or grants coins for redemption codes.
/// </summary>
public class LorrofenCallbackManager : MagicSingleton<LorrofenCallbackManager>, IAdCallback
{

    System.Action videoAction = null;
    System.Action rateAction = null;
    /// <summary>
    /// Run by OnFaild for error 1001 and then cleared, so one failure fires it at most once.
    /// </summary>
    System.Action failedAction = null;

    System.Action giftAction = null;
    System.Action payCoinsAction = null;

    //初始化设置
    Dictionary<string, System.Action> _dict2IsAdCallBack = new Dictionary<string, System.Action>();
    protected LorrofenCallbackManager()
    {

    }


    /// <summary>
    /// Stores one action per key, replacing any earlier one. A null action is ignored, so an
    /// existing entry is kept rather than cleared. A null key throws ArgumentNullException from the
    /// dictionary.
    /// </summary>
    public void AddAction(string key, System.Action action)
    {
        if (action != null)
        {
            if (_dict2IsAdCallBack.ContainsKey(key))
            {
                _dict2IsAdCallBack[key] = action;
            }
            else
            {
                _dict2IsAdCallBack.Add(key, action);
            }
        }
    }


    /// <summary>
    /// Only code 1001 has an effect, running failedAction once. Code 1003 is only logged, and every
    /// other code is ignored.
    /// </summary>
    public void OnFaild(int errCode, string msg)
    {
        Debug.Log("----->OnFaild");
        switch (errCode)
        {
            case 1001:
                if (failedAction != null)
                {
                    failedAction();
                    // Cleared after running so a later 1001 does not repeat the same handler.
                    failedAction = null;
                }
                break;

            case 1003:
                Debug.Log("----->useRedeptionCode failed....");
                break;
            default:
                break;
        }
    }

    public void OnSuccess(int resultCode, string msg)
    {
        // Work is not done inline: it is queued on the callback module with 0.2f as its first
        // argument, and the lambda captures resultCode and msg for that later run.
        V.CallBackModule().AddCallBack(0.2f, new RegisterEvent((args) =>
         {
             MArchiveModule archiveModel = V.ArchiveModule<MArchiveModule>();
             // -1 means no coin grant. Only msg "1" to "5" set a positive count, so "6" and
             // unknown values skip the grant block below.
             int coinCount = -1;
            switch (resultCode)
            {
                // Codes 3 and 5 both fire the action stored under "video".
                case 3:
                case 5:
                    Debug.Log("----->AdConstants.RESULT_CODE_VIDEO");
                    OnAdCallback("video");
                    break;
                case 1000:
                    Debug.Log("----->useRedeptionCode success.. msg : " + msg);
                    // msg selects the redemption reward. For example, "3" sets coinCount to 4140,
                    // which is then added to GameCoin and shown in the gift tip panel.
                    switch (msg)
                    {
                        case "1":
                            coinCount = 600;
                            break;
                        case "2":
                            coinCount = 1320;
                            break;
                        case "3":
                            coinCount = 4140;
                            break;
                        case "4":
                            coinCount = 8160;
                            break;
                        case "5":
                            coinCount = 19200;
                            break;
                        case "6":
                            // "6" grants the gold aim instead of coins and opens its own tip
                            // panel. coinCount stays -1, so no coin panel follows.
                            archiveModel.SetToGoldAimPlayer();
                            V.UIModule().OpenPanel<MSuperAimTipPanel>(false, null, new SuperAimTipPanelArgs(VTools.GetLanguageText(102019), VTools.GetLanguageText(102021)));
                            break;
                    }
                    // Adds the coins to the archive, then shows the same count in the gift tips
                    // panel.
                    if (coinCount > 0)
                    {
                        MShopPanel shopPanel = V.UIModule().GetPanel<MShopPanel>();
                        archiveModel.GameCoin += coinCount;
                        V.UIModule().OpenPanel<MGiftTipsPanel>(true, null, new GiftTipsArgs(EGiftType.Coin, coinCount, VTools.GetLanguageText(110001), VTools.GetLanguageText(110002)));
                    }
                    break;
                // Purchase result, by product key: "1" to "5" go to the "payCoins" action, "6" and
                // "20002" to "superAim", "20001" to "removeAD"; other values are ignored.
                case 2001:
                    switch (msg)
                    {
                        case "1":
                        case "2":
                        case "3":
                        case "4":
                        case "5":
                            OnAdCallback("payCoins");
                            break;
                        case "6":
                        case "20002":
                            OnAdCallback("superAim");
                            break;
                        case "20001":
                            OnAdCallback("removeAD");
                            break;
                    }
                    break;
                case 11:
                    // Code 11 fires the action stored under "rate".
                    OnAdCallback("rate");
                    break;
                default:
                    break;
            }
         }));
    }
    /// <summary>
    /// Runs the action stored for type, then sets its entry to null but keeps the key. The same
    /// type fires again only after another AddAction. Unknown types and cleared entries do nothing.
    /// </summary>
    public void OnAdCallback(string type)
    {
        if (_dict2IsAdCallBack.ContainsKey(type) && _dict2IsAdCallBack[type] != null)
        {
            _dict2IsAdCallBack[type]();
            _dict2IsAdCallBack[type] = null;
        }
    }
    /// <summary>
    /// Messages are only logged and change no state.
    /// </summary>
    public void OnMessage(int code, string msg)
    {
        Debug.Log("----->OnMessage");
    }
}
