/*
 * Shows a coin or ball reward with a title, a text and a share button whose look is set for each
 * call. A caller passes a RewardPanelArgs as the first Open argument. Open fills the texts,
 * ShowGiftInfo picks the coin or ball view, and ChangeButtonStyle styles the share button from the
 * args' ButtonStyle. The share button runs the caller's share_callback if one is set and then
 * closes the panel. The close and back actions only close it. Close drops the args, so a share
 * click with no new Open has no callback to run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MGotFBRewardPanel : MPanel
{
    private RewardPanelArgs _Args;
    private MRewardPanelView MV;
    /// <summary>
    /// The share button's Image, cached in DoStart so that ChangeButtonStyle can tint it on every
    /// Open.
    /// </summary>
    private Image _img_share;

    public MGotFBRewardPanel() : base("reward_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MRewardPanelView>();
        _img_share = MV.share_button.GetComponent<Image>();
        MV.close_button.onClick.AddListener(OnClickClose);
        MV.share_button.onClick.AddListener(OnShareButton);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.close_button.onClick.RemoveListener(OnClickClose);
            MV.share_button.onClick.RemoveListener(OnShareButton);
        }
        base.DoDestroy();
    }


    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        // Missing or wrong args only log an error; the panel still opens with whatever the view
        // showed before.
        _Args = args[0] as RewardPanelArgs;
        if (_Args != null)
        {
            MV.title_text.text = _Args.title_text;
            MV.content_text.text = _Args.content_text;
            ShowGiftInfo(_Args.giftType, _Args.number);
            ChangeButtonStyle(_Args.buttonStyle);
        }
        else
        {
            UnityEngine.Debug.LogError("Celebration_panel 打开参数不正确");
        }
    }

    public override void Close(bool direct = false)
    {
        _Args = null;
        base.Close(direct);
    }

    public override void OnPressBack()
    {
        base.OnPressBack();
        V.UIModule().ClosePanel<MGotFBRewardPanel>();
    }

    private void OnClickClose()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel<MGotFBRewardPanel>();
    }

    private void OnShareButton()
    {
        // The callback runs before the close request, and a null args or null callback just skips
        // it.
        if (_Args != null && (_Args.share_callback != null))
        {
            _Args.share_callback();
        }
        V.UIModule().ClosePanel<MGotFBRewardPanel>();
    }

    /// <summary>
    /// Uses the same mapping as the gift tips panel. Coin shows "+number". Ball looks up number as
    /// a BallSheetData key, so a path ending in "ball_gold.prefab" gives the ball-atlas sprite
    /// "gold".
    /// </summary>
    private void ShowGiftInfo(EGiftType type, int number)
    {
        switch (type)
        {
            case EGiftType.Coin:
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
                    string name = ballRowData.resPath.Replace("bundle_resources/assets/vmodels/balls/ball_", string.Empty);
                    name = name.Replace(".prefab", string.Empty);

                    Sprite sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Ball_Atlas.ToString(), name);
                    MV.ball_image.sprite = sprite;
                }
                else
                {
                    UnityEngine.Debug.LogError("奖励皮肤的key ：" + number + "不存在！");
                }
                break;
        }
    }

    /// <summary>
    /// The style must be non-null because it is used straight away. With a sprite, the picture
    /// layout shows the icon and the text; without one, only the plain text label is shown. The
    /// share button is tinted with button_color in both cases.
    /// </summary>
    private void ChangeButtonStyle(ButtonStyle style)
    {
        if (style.sprite != null)
        {
            MV.nopic_text.gameObject.SetActive(false);
            MV.pic_recttransform.gameObject.SetActive(true);
            MV.pic_image.sprite = style.sprite;
            MV.pic_text.text = style.button_text;
        }
        else
        {
            MV.nopic_text.gameObject.SetActive(true);
            MV.pic_recttransform.gameObject.SetActive(false);
            MV.nopic_text.text = style.button_text;
        }
        _img_share.color = style.button_color;
    }
}

/// <summary>
/// Holds everything Open needs for one reward display. The six-argument constructor leaves
/// close_callback null.
/// </summary>
internal class RewardPanelArgs
{

    public EGiftType giftType;
    public int number;
    public string title_text;
    public string content_text;
    public ButtonStyle buttonStyle;
    public Action share_callback;
    public Action close_callback;

    public RewardPanelArgs(EGiftType giftType, int number, string title_text, string content_text, ButtonStyle buttonStyle, Action share_callback)
    {
        this.giftType = giftType;
        this.number = number;
        this.title_text = title_text;
        this.content_text = content_text;
        this.buttonStyle = buttonStyle;
        this.share_callback = share_callback;
    }

    public RewardPanelArgs(EGiftType giftType, int number, string title_text, string content_text, ButtonStyle buttonStyle, Action share_callback, Action close_callback)
    {
        this.giftType = giftType;
        this.number = number;
        this.title_text = title_text;
        this.content_text = content_text;
        this.buttonStyle = buttonStyle;
        this.share_callback = share_callback;
        this.close_callback = close_callback;
    }
}

internal class ButtonStyle
{
    public UnityEngine.Color button_color;
    public UnityEngine.Sprite sprite;
    public string button_text;

    public ButtonStyle(string button_text, UnityEngine.Color button_color, UnityEngine.Sprite sprite = null)
    {
        this.button_color = button_color;
        this.button_text = button_text;
        this.sprite = sprite;
    }

    /// <summary>
    /// Without an explicit colour, the tint defaults to the fixed RGBA value below, at full alpha.
    /// </summary>
    public ButtonStyle(string button_text, UnityEngine.Sprite sprite = null)
    {
        this.button_text = button_text;
        this.sprite = sprite;
        this.button_color = new UnityEngine.Color(0.3647059f, 0.75686276f, 0f, 1f);
    }
}
