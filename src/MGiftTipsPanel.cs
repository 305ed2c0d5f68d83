/*
 * Shows a coin or ball reward tip that closes after a timeout or when either of its two buttons is
 * pressed. Open fills the title and content from a GiftTipsArgs in the first argument.
 * ShowGiftInfo switches between the coin view and the ball view. A VTimer started in Open is
 * polled in DoUpdate and triggers OnClose once it has expired. Close sets the timer to null, which
 * ends that polling.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MGiftTipsPanel : MPanel
{

    private VTimer _closeTimeCounter;
    private GiftTipsArgs _itemGiftArgs;
    private MGiftPanelView MV;

    public MGiftTipsPanel() : base("giftTips_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MGiftPanelView>();
        // Both buttons are wired to the same handler, so the share button only closes the panel
        // here.
        MV.share_button.onClick.AddListener(OnClose);
        MV.close_button.onClick.AddListener(OnClose);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.share_button.onClick.RemoveListener(OnClose);
            MV.close_button.onClick.RemoveListener(OnClose);
        }
        base.DoDestroy();
    }

    public override void Open(bool direct =false, params object[] args)
    {
        base.Open(direct,args);
        // A null argument array gets a 0.1 timer so the panel closes almost at once. A valid
        // GiftTipsArgs gets a timer of 10.0.
        if (args != null)
        {
            _itemGiftArgs = args[0] as GiftTipsArgs;
            if (_itemGiftArgs != null)
            {
                MV.content_text.text = _itemGiftArgs.content_text;
                MV.title_text.text = _itemGiftArgs.title_text;
                ShowGiftInfo(_itemGiftArgs.giftType, _itemGiftArgs.number);
                _closeTimeCounter = new VTimer(10.0f);
            }
        }
        else
        {
            _closeTimeCounter = new VTimer(0.1f);
        }
    }

    public override void UpdateLanguage()
    {
        MV.content_text.text = Dalmevia.VTools.GetLanguageText(113001);
        MV.nopic_text.text = Dalmevia.VTools.GetLanguageText(110003);
    }

    public override void Close(bool direct = false)
    {
        _closeTimeCounter = null;
        base.Close(direct);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (_closeTimeCounter != null)
        {
            // The timer is not cleared here; Close sets it to null, and only that stops this check
            // from firing again.
            if (_closeTimeCounter.IsExpired())
            {
                OnClose();
                
            }

        }
    }

    /// <summary>
    /// For Coin, number is the amount shown as "+number", so 50 shows "+50". For Ball, number is a
    /// row key in BallSheetData. Any other gift type leaves both views as they were.
    /// </summary>
    private void ShowGiftInfo(EGiftType type,int number)
    {
        switch (type)
        {
            case EGiftType.Coin:
                Debug.Log("----->MGiftTipsPanel,show add coins pictrue Nums :" + number);
                MV.gift_recttransform.gameObject.SetActive(true);
                MV.ball_recttransform.gameObject.SetActive(false);
                MV.num_text.text = "+" + number;
                break;
            case EGiftType.Ball:
                MV.gift_recttransform.gameObject.SetActive(false);
                MV.ball_recttransform.gameObject.SetActive(true);

                BallRowData ballRowData = V.SheetData<BallSheetData>().GetRowData(number);
                if (ballRowData != null)
                {
                    // The sprite name is the resource path with the fixed folder prefix and the
                    // ".prefab" suffix stripped, so ".../balls/ball_fire.prefab" becomes "fire".
                    string name = ballRowData.resPath.Replace("bundle_resources/assets/vmodels/balls/ball_", string.Empty);
                    name = name.Replace(".prefab",string.Empty);
                    V.Pool<VAtlasPool>().GetSprite(EAtlasType.Ball_Atlas.ToString(), name);

                    Sprite sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Ball_Atlas.ToString(), name);
                    MV.ball_image.sprite = sprite;
                }
                else
                {
                    Debug.LogError("奖励皮肤的key ：" + number +"不存在！");
                }
                break;
        }
    }

    private void OnClose()
    {
        V.UIModule().ClosePanel<MGiftTipsPanel>();
    }
}


public class GiftTipsArgs
{
    public EGiftType giftType;
    public int number;
    public string title_text;
    public string content_text;

    public GiftTipsArgs(EGiftType giftType, int number, string title_text, string content_text)
    {
        this.giftType = giftType;
        this.number = number;
        this.title_text = title_text;
        this.content_text = content_text;
    }

    
}
