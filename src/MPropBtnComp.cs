/*
 * Drives one in-game prop button built from a PropbtnRowData row. The constructor places the
 * button, sets its icon and price, shows either the owned count or the price, and binds one click
 * handler chosen by the row's key. Every handler first looks up the current GamingScene. It uses
 * an owned prop if the archive count is above zero, otherwise tries to pay the price in coins, and
 * otherwise opens the shop. A successful use tells the scene through OnUseProp (indices 0 to 5 in
 * key order), sends usage events, disables the button and advances the use-prop task when one
 * exists. Coin payments also add an MCostCoinsComponent to the game panel's list, and coin-paid
 * actions that report failure are refunded.
 */
using Dalmevia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具按钮
/// </summary>
public class MPropBtnComp : VPoolUIComponent
{
    #region 成员变量
    /// <summary>
    /// Refreshed on every read of the gamingScene property. Handlers read the property once in
    /// their null check and then use this field directly.
    /// </summary>
    private GamingScene _gamingScene = null;
    /// <summary>
    /// Supplies the key, price, icon name, anchored position and the property value that handlers
    /// pass to scene actions.
    /// </summary>
    private PropbtnRowData _data;

    //组件界面
    private MBtnPropCompView MV;
    /// <summary>
    /// 格式:复合类型，先类型后，索引，前端没有这个 响应。
    /// </summary>
    public MPropBtnComp(PropbtnRowData data, RectTransform parent)
        : base("btn_prop_comp", parent)
    {
        MV = GetView<MBtnPropCompView>();
        this._data = data;
        recttransform.anchoredPosition = this._data.anrposition;
        //图片
        Sprite sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), this._data.picname);
        MV.use_button.GetComponent<Image>().sprite = sprite;
        // The price text is set only here; later updates change only which of price and count is
        // visible.
        MV.price_text.text = this._data.price.ToString();
        // RefleshText runs before any click, so the count or price is right from the start.
        // ChooseAnOnClickEven binds exactly one handler, or none for an unknown key.
        RefleshText();
        ChooseAnOnClickEven();
    }

    protected GamingScene gamingScene
    {
        get
        {
            // Re-reads currentScene on each access, so a scene change is picked up. The result is
            // null when the current scene is not a GamingScene, which makes every handler do
            // nothing.
            _gamingScene = V.SceneMudule().currentScene as GamingScene;
            return _gamingScene;
        }
    }
    #endregion
    /// <summary>
    /// 销毁
    /// </summary>
    public override void DoDestroy()
    {
        base.DoDestroy();
        // Removes the handler bound in ChooseAnOnClickEven.
        MV.use_button.onClick.RemoveAllListeners();
    }
    //设置 按钮交互
    public void SetInteractable(bool result)
    {
        // Handlers in this class disable the button after a use; callers turn it back on through
        // this method.
        MV.use_button.interactable = result;
    }

    public void RefleshText()
    {
        // The count is unsigned, so the <= 0 test matches only zero. In that case the price panel
        // (price_text's parent) is shown instead of the count. With 3 owned, the label reads "X
        // 3".
        uint countNum = V.ArchiveModule<MArchiveModule>().GetPropBtnCount(_data.key);
        if (countNum <= 0)
        {
            MV.count_text.gameObject.SetActive(false);
            MV.price_text.transform.parent.gameObject.SetActive(true);
            return;
        }
        MV.price_text.transform.parent.gameObject.SetActive(false);
        MV.count_text.gameObject.SetActive(true);
        MV.count_text.text = "X " + countNum;
    }

    private void ChooseAnOnClickEven()
    {
        // Keys are the MPropBtnUtil constants. A key matching none of them binds nothing, leaving
        // the button without a click action.
        switch (_data.key)
        {
            case MPropBtnUtil.KEYOnChangeBlocks: //将底部出来的方块修改为异常方块
                MV.use_button.onClick.AddListener(OnChangeBlocks);
                break;
            case MPropBtnUtil.KEYOnCrashLowest: //清除底部方块
                MV.use_button.onClick.AddListener(OnCrashLowest);
                break;
            case MPropBtnUtil.KEYOnCancelDown: //取消接下来底投按钮
                MV.use_button.onClick.AddListener(OnCancelDown);
                break;
            case MPropBtnUtil.KEYOnClickHitBlocks: //：减非底部一行，所有方块血量
                MV.use_button.onClick.AddListener(OnClickHitBlocks);
                break;
            case MPropBtnUtil.KEYOnClickAddTempBalls: //增加临时小球数量（3个）
                MV.use_button.onClick.AddListener(OnClickAddTempBalls);
                break;
            case MPropBtnUtil.KEYOnClickBackStep: //撤销一步
                MV.use_button.onClick.AddListener(OnClickBackStep);
                break;
            default:
                break;

        }
    }

    //将底部出来的方块修改为异常方块
    private void OnChangeBlocks()
    {
        // The owned path consumes a prop only if Deal2ChangeBlocksToBoomBlock returns true; when
        // it returns false, nothing is spent and the button stays enabled.
        if (gamingScene != null)
        {
            uint countNum = V.ArchiveModule<MArchiveModule>().GetPropBtnCount(_data.key);
            if (countNum > 0)
            {
                if (_gamingScene.Deal2ChangeBlocksToBoomBlock())
                {
                    _gamingScene.OnUseProp(0);
                    V.ArchiveModule<MArchiveModule>().ReducePropBtnCount(1, _data.key);
                    RefleshText();
                    MagicSDKUtil.MagicOnEvent("changeblocks");
                    // MagicUMUse gets 0 as its last argument for an owned prop and the price when
                    // paid in coins.
                    MagicSDKUtil.MagicUMUse("changeblocks", 1, 0);
                    GAAnlyticsNewDesignEvent("GA_CHANGEBLOCKS_PROP");
                    MV.use_button.interactable = false;

                    MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                    if (pUsePropTask != null)
                    {
                        pUsePropTask.AddTaskProcess(1);
                    }
                }
            }
            else if (V.ArchiveModule<MArchiveModule>().CostCoins(_data.price))
            {
                // Coins are taken by CostCoins before the action is tried. When the change is
                // refused, the else branch adds the price back to GameCoin.
                if (_gamingScene.Deal2ChangeBlocksToBoomBlock())
                {
                    _gamingScene.OnUseProp(0);
                    // Only paid uses register an MCostCoinsComponent, built from the price and
                    // this button's rect, on the game panel.
                    V.UIModule().GetPanel<MGamePanel>()._costCompList.Add(new MCostCoinsComponent(_data.price, recttransform));
                    MagicSDKUtil.MagicOnEvent("changeblocks");
                    MagicSDKUtil.MagicUMUse("changeblocks", 1, _data.price);
                    GAAnlyticsNewDesignEvent("GA_CHANGEBLOCKS_PROP");
                    MV.use_button.interactable = false;

                    MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                    if (pUsePropTask != null)
                    {
                        pUsePropTask.AddTaskProcess(1);
                    }
                }
                else
                {
                    V.ArchiveModule<MArchiveModule>().GameCoin += _data.price;
                }
            }
            else
            {
                ShowMoneyNoEnoughTips(_data.price);
            }
        }
    }

    //清除底部方块
    private void OnCrashLowest()
    {
        if (gamingScene != null)
        {
            uint countNum = V.ArchiveModule<MArchiveModule>().GetPropBtnCount(_data.key);
            if (countNum > 0)
            {
                // This action returns nothing, so the prop is consumed and the button disabled
                // without a success check.
                _gamingScene.OnUseProp(1);
                _gamingScene.Deal2CrashLowestRowBlock(_data.property);
                V.ArchiveModule<MArchiveModule>().ReducePropBtnCount(1, _data.key);
                RefleshText();

                MagicSDKUtil.MagicOnEvent("crashlowest");
                MagicSDKUtil.MagicUMUse("crashlowest", 1, 0);
                GAAnlyticsNewDesignEvent("GA_CRASHLOWEST_PROP");
                MV.use_button.interactable = false;

                MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                if (pUsePropTask != null)
                {
                    pUsePropTask.AddTaskProcess(1);
                }
            }
            else if (V.ArchiveModule<MArchiveModule>().CostCoins(_data.price))
            {
                V.UIModule().GetPanel<MGamePanel>()._costCompList.Add(new MCostCoinsComponent(_data.price, recttransform));
                _gamingScene.OnUseProp(1);
                _gamingScene.Deal2CrashLowestRowBlock(_data.property);
                MagicSDKUtil.MagicOnEvent("crashlowest");
                MagicSDKUtil.MagicUMUse("crashlowest", 1, _data.price);
                GAAnlyticsNewDesignEvent("GA_CRASHLOWEST_PROP");
                MV.use_button.interactable = false;

                MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                if (pUsePropTask != null)
                {
                    pUsePropTask.AddTaskProcess(1);
                }
            }
            else
            {
                ShowMoneyNoEnoughTips(_data.price);
            }
        }
    }

    //取消接下来底投按钮
    private void OnCancelDown()
    {
        if (gamingScene != null)
        {
            uint countNum = V.ArchiveModule<MArchiveModule>().GetPropBtnCount(_data.key);
            if (countNum > 0)
            {
                // Same flow as OnCrashLowest, with scene index 2 and Deal2CancelDownAction.
                _gamingScene.OnUseProp(2);
                _gamingScene.Deal2CancelDownAction(_data.property);
                V.ArchiveModule<MArchiveModule>().ReducePropBtnCount(1, _data.key);
                RefleshText();
                MagicSDKUtil.MagicOnEvent("canceldown");
                MagicSDKUtil.MagicUMUse("canceldown", 1, 0);
                GAAnlyticsNewDesignEvent("GA_CANCELDOWN_PROP");
                MV.use_button.interactable = false;

                MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                if (pUsePropTask != null)
                {
                    pUsePropTask.AddTaskProcess(1);
                }
            }
            else if (V.ArchiveModule<MArchiveModule>().CostCoins(_data.price))
            {
                V.UIModule().GetPanel<MGamePanel>()._costCompList.Add(new MCostCoinsComponent(_data.price, recttransform));
                _gamingScene.OnUseProp(2);
                _gamingScene.Deal2CancelDownAction(_data.property);
                MagicSDKUtil.MagicOnEvent("canceldown");
                MagicSDKUtil.MagicUMUse("canceldown", 1, _data.price);
                GAAnlyticsNewDesignEvent("GA_CANCELDOWN_PROP");
                MV.use_button.interactable = false;

                MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                if (pUsePropTask != null)
                {
                    pUsePropTask.AddTaskProcess(1);
                }
            }
            else
            {
                ShowMoneyNoEnoughTips(_data.price);
            }
        }
    }

    //：减非底部一行，所有方块血量
    private void OnClickHitBlocks()
    {
        if (gamingScene != null)
        {
            uint countNum = V.ArchiveModule<MArchiveModule>().GetPropBtnCount(_data.key);
            if (countNum > 0)
            {
                _gamingScene.OnUseProp(3);
                _gamingScene.Deal2HitAllBlock(_data.property);
                V.ArchiveModule<MArchiveModule>().ReducePropBtnCount(1, _data.key);
                RefleshText();
                MagicSDKUtil.MagicOnEvent("hitblocks");
                MagicSDKUtil.MagicUMUse("hitblocks", 1, 0);
                GAAnlyticsNewDesignEvent("GA_HITBLOCKS_PROP");
                MV.use_button.interactable = false;
                // The button comes back after 0.3 s here and 0.5 s on the coin path.
                // SetUpdate(true) makes the DOTween delay ignore Time.timeScale, so it still fires
                // with the time scale at 0.
                DOVirtual.DelayedCall(0.3f, () =>
                 {
                     MV.use_button.interactable = true;
                 }).SetUpdate(true);

                MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                if (pUsePropTask != null)
                {
                    pUsePropTask.AddTaskProcess(1);
                }
            }
            else if (V.ArchiveModule<MArchiveModule>().CostCoins(_data.price))
            {
                V.UIModule().GetPanel<MGamePanel>()._costCompList.Add(new MCostCoinsComponent(_data.price, recttransform));
                _gamingScene.OnUseProp(3);
                _gamingScene.Deal2HitAllBlock(_data.property);
                MagicSDKUtil.MagicOnEvent("hitblocks");
                MagicSDKUtil.MagicUMUse("hitblocks", 1, _data.price);
                GAAnlyticsNewDesignEvent("GA_HITBLOCKS_PROP");
                MV.use_button.interactable = false;

                DOVirtual.DelayedCall(0.5f, () =>
                {
                    MV.use_button.interactable = true;
                }).SetUpdate(true);

                MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                if (pUsePropTask != null)
                {
                    pUsePropTask.AddTaskProcess(1);
                }
            }
            else
            {
                ShowMoneyNoEnoughTips(_data.price);
            }
        }
    }

    //增加临时小球数量（3个）
    private void OnClickAddTempBalls()
    {
        if (gamingScene != null)
        {
            uint countNum = V.ArchiveModule<MArchiveModule>().GetPropBtnCount(_data.key);
            if (countNum > 0)
            {

                // Deal2AddTempBalls gets the row's property and 1. A prop is consumed only when it
                // returns true, but the button is disabled either way.
                if (_gamingScene.Deal2AddTempBalls(_data.property, 1))
                {
                    _gamingScene.OnUseProp(4);
                    V.ArchiveModule<MArchiveModule>().ReducePropBtnCount(1, _data.key);
                    RefleshText();
                    MagicSDKUtil.MagicOnEvent("addball");
                    MagicSDKUtil.MagicUMUse("addball", 1, 0);
                    GAAnlyticsNewDesignEvent("GA_ADDBALLS_PROP");

                    MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                    if (pUsePropTask != null)
                    {
                        pUsePropTask.AddTaskProcess(1);
                    }
                }
                MV.use_button.interactable = false;
            }
            else if (V.ArchiveModule<MArchiveModule>().CostCoins(_data.price))
            {
                if (_gamingScene.Deal2AddTempBalls(_data.property, 1))
                {
                    V.UIModule().GetPanel<MGamePanel>()._costCompList.Add(new MCostCoinsComponent(_data.price, recttransform));
                    _gamingScene.OnUseProp(4);
                    MagicSDKUtil.MagicOnEvent("addball");
                    MagicSDKUtil.MagicUMUse("addball", 1, _data.price);
                    GAAnlyticsNewDesignEvent("GA_ADDBALLS_PROP");

                    MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                    if (pUsePropTask != null)
                    {
                        pUsePropTask.AddTaskProcess(1);
                    }
                }
                else
                {
                    // A refused coin-paid add refunds the price, as in OnChangeBlocks, and the
                    // button is still disabled below.
                    V.ArchiveModule<MArchiveModule>().GameCoin += _data.price;
                }
                MV.use_button.interactable = false;
            }
            else
            {
                ShowMoneyNoEnoughTips(_data.price);
            }
        }
    }

    //撤销一步
    private void OnClickBackStep()
    {
        if (gamingScene != null)
        {
            uint countNum = V.ArchiveModule<MArchiveModule>().GetPropBtnCount(_data.key);
            if (countNum > 0)
            {
                // The owned path steps back before calling OnUseProp(5); the coin path calls
                // OnUseProp(5) first.
                _gamingScene.Deal2Back2LastStep();
                V.ArchiveModule<MArchiveModule>().ReducePropBtnCount(1, _data.key);
                _gamingScene.OnUseProp(5);
                RefleshText();
                MagicSDKUtil.MagicOnEvent("backstep");
                MagicSDKUtil.MagicUMUse("backstep", 1, 0);
                GAAnlyticsNewDesignEvent("GA_BACKSTEP_PROP");
                MV.use_button.interactable = false;

                MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                if (pUsePropTask != null)
                {
                    pUsePropTask.AddTaskProcess(1);
                }
            }
            else if (V.ArchiveModule<MArchiveModule>().CostCoins(_data.price))
            {
                V.UIModule().GetPanel<MGamePanel>()._costCompList.Add(new MCostCoinsComponent(_data.price, recttransform));
                _gamingScene.OnUseProp(5);
                _gamingScene.Deal2Back2LastStep();
                MagicSDKUtil.MagicOnEvent("backstep");
                MagicSDKUtil.MagicUMUse("backstep", 1, _data.price);
                GAAnlyticsNewDesignEvent("GA_BACKSTEP_PROP");
                MV.use_button.interactable = false;

                MTask pUsePropTask = MM.MTaskModule().GetUsePropTask();
                if (pUsePropTask != null)
                {
                    pUsePropTask.AddTaskProcess(1);
                }
            }
            else
            {
                ShowMoneyNoEnoughTips(_data.price);
            }
        }
    }

    private void ShowMoneyNoEnoughTips(int cost)
    {
        // Opens the shop with direct set to true and a single true flag as its load argument.
        V.UIModule().OpenPanel<MShopPanel>(direct: true, loadArgs: new bool[] { true });
        int eventIntro = 1;
        if (_gamingScene != null && _gamingScene.blockMgr != null && _gamingScene.blockMgr.IsBlocksWarningTips())
        {
            eventIntro = 3;
        }
    }

    //新埋点GA
    private void GAAnlyticsNewDesignEvent(string eventStr)
    {
        if (_gamingScene != null)
        {
            BaseStageBlockMgr baseBlockPanel = _gamingScene.blockMgr as BaseStageBlockMgr;
            if (baseBlockPanel != null)
            {
            }
        }
    }
}
