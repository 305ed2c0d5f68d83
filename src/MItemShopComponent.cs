/*
 * Shows one ball in the shop grid and handles its selection and unlocking. The state comes from
 * MArchiveModule each time RefleshMessageSelf runs. ChangeItemState then shows the lock, price and
 * ball image for that state. On a click, a locked ball is bought with coins if enough are held; an
 * unlocked one becomes the current ball, and the shop panel is asked to highlight it. The shop
 * panel is fetched once in the constructor, so it must already be open when rows are built.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MItemShopComponent : VPoolUIComponent, IEndlessScrollComp<BallRowData>
{
    private MShopItemCompView MV;
    public MShopState itemShopState;
    private BallRowData _ballRowData;
    private MShopPanel _shopPanel;
    /// <summary>
    /// Copied from _ballRowData, and updated again on each redraw.
    /// </summary>
    private int _key;
    private int _price;

    public MItemShopComponent(BallRowData brd, RectTransform rectTf_parent) : base("item_shop_component", rectTf_parent)
    {
        MV = GetView<MShopItemCompView>();

        _ballRowData = brd;
        _shopPanel = V.UIModule().GetPanel<MShopPanel>();
        _key = _ballRowData.key;
        _price = _ballRowData.price;

        MV.select_button.onClick.AddListener(OnSelected);
        RefleshCompMessage(_ballRowData);
    }

    private void OnSelected()
    {
        MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();

        // A failed purchase leaves the state locked, so the selection step below is skipped.
        if (itemShopState == MShopState.isLocked)
        {
            UnLockBall();
        }
        else
        {
            V.AudioModule().Play(10017);
        }


        // Redraws the lock overlay after a possible unlock so the new state shows at once.
        ChangeItemState();

        if (itemShopState == MShopState.unLocked)
        {
            _shopPanel.SelectedItem(recttransform);
            // Only unlocked balls become the current ball; the same key also drives the highlight
            // in RefleshMessageSelf.
            archiveModule.PrecentBallKey = _key;
        }

    }

    public override void DoDestroy()
    {
        if (!recttransform.gameObject.activeSelf)
        {
            recttransform.gameObject.SetActive(true);
        }
        // Resets the state and drops the click listener; the constructor adds the listener, so
        // only a new instance gets it back.
        itemShopState = MShopState.isLocked;
        MV.select_button.onClick.RemoveAllListeners();
        base.DoDestroy();
    }

    private void UnLockBall()
    {
        MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();

        // Coins are checked first, then the unlock is attempted, and coins are taken only if the
        // unlock succeeds. A failed unlock with enough coins shows no message.
        if (archiveModule.CheckCoins(_price))
        {
            if (archiveModule.Try2UnlockBall(_key))
            {
                if (_ballRowData != null)
                {
                    V.AudioModule().Play(_ballRowData.buysound);
                }
                itemShopState = MShopState.unLocked;
                archiveModule.GameCoin -= _price;
                V.UIModule().OpenPanel<MGiftTipsPanel>(true, null, new GiftTipsArgs(EGiftType.Ball, _key, VTools.GetLanguageText(110001), VTools.GetLanguageText(110002)));
                MagicSDKUtil.MagicOnEvent("shop_buy_theme", _key.ToString());

                MTask task = MM.MTaskModule().GetUnlockSkinTask();
                if (task != null)
                {
                    task.AddTaskProcess(1);
                }
            }

        }
        else
        {
            V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText(102003)));
            Debug.Log("<color=green> 抱歉，你金币不够！ </color>");
        }
    }

    private void ChangeItemState()
    {
        // These two keys never show the lock or price; the tip image appears while they are locked
        // and the ball image always shows.
        if (_key == 12004 || _key == 12005)
        {
            if (itemShopState == MShopState.isLocked)
            {
                MV.tip_image.gameObject.SetActive(true);
            }
            else
            {
                MV.tip_image.gameObject.SetActive(false);
            }
            MV.lock_recttransform.gameObject.SetActive(false);
            MV.ball_image.gameObject.SetActive(true);

        }
        else
        {
            MV.tip_image.gameObject.SetActive(false);
            if (itemShopState == MShopState.isLocked)
            {
                MV.lock_recttransform.gameObject.SetActive(true);
                MV.num_text.text = _price.ToString();
                MV.ball_image.gameObject.SetActive(false);
            }
            else
            {
                MV.lock_recttransform.gameObject.SetActive(false);
                MV.ball_image.gameObject.SetActive(true);
            }
        }

    }

    public void UpdateItemState()
    {
        RefleshCompMessage(_ballRowData);
    }

    public void HideCompSelf()
    {
        recttransform.gameObject.SetActive(false);
    }

    public void RefleshCompMessage(BallRowData message)
    {
        if (!recttransform.gameObject.activeSelf)
        {
            recttransform.gameObject.SetActive(true);
        }
        this._ballRowData = message;
        RefleshMessageSelf();
    }

    public void RefleshMessageSelf()
    {
        _key = _ballRowData.key;
        _price = _ballRowData.price;
        // The atlas sprite name is the resource path without its folder prefix and extension, so
        // "bundle_resources/assets/vmodels/balls/ball_red.prefab" looks up "red".
        string str = _ballRowData.resPath.Replace("bundle_resources/assets/vmodels/balls/ball_", string.Empty).Replace(".prefab", string.Empty);
        Sprite sp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Ball_Atlas.ToString(), str);
        MV.ball_image.sprite = sp;

        if (V.ArchiveModule<MArchiveModule>().IsUnlockedBall(_key))
        {
            itemShopState = MShopState.unLocked;
        }
        else
        {
            itemShopState = MShopState.isLocked;
        }
        ChangeItemState();

        // Marks the row as the current selection when its key matches the saved ball, so a redraw
        // restores the highlight.
        if(_key == V.ArchiveModule<MArchiveModule>().PrecentBallKey)
        {
            _shopPanel.SelectedItem(recttransform);
        }

    }
}
