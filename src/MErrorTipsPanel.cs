/*
 * Shows an error tip made of a text and an icon, then closes itself after a delay. A caller passes
 * an ErrorTipArgs as the first Open argument. Open copies its text, sprite and size into the view
 * and starts a VTimer. DoUpdate polls that timer each frame and asks the UI module to close the
 * panel once the timer has expired. The fallback icon is fetched once in DoStart and reused on
 * every Open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MErrorTipPanel : MPanel
{
    private MErrorTipPanelView MV;

    /// <summary>
    /// Fallback icon from the game atlas, used whenever the args carry no sprite of their own.
    /// </summary>
    private Sprite _normal_sprite;

    private ErrorTipArgs _errorTipsArgs;

    /// <summary>
    /// Auto-close timer; null means no close is pending, which is also the state before the first
    /// Open.
    /// </summary>
    private VTimer _closeTimeCounter;

    public MErrorTipPanel() : base("error_tips_panel", MPanelType.Middle)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MErrorTipPanelView>();
        _normal_sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_costom_gem");
        MV.close_button.onClick.AddListener(OnClose);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.close_button.onClick.RemoveListener(OnClose);
        }
        base.DoDestroy();
    }

    public override void Open(bool direct=false, params object[] args)
    {
        _errorTipsArgs = args[0] as ErrorTipArgs;
        if (_errorTipsArgs != null)
        {
            MV.content_text.text = _errorTipsArgs.content;
            if (_errorTipsArgs.tipSprite != null)
            {
                MV.icon_image.sprite = _errorTipsArgs.tipSprite;
            }
            else
            {
                MV.icon_image.sprite = _normal_sprite;
            }

            // Vector2.zero is the default value of ErrorTipArgs.size, so here it means that no
            // size was given.
            if (_errorTipsArgs.size != Vector2.zero)
            {
                //定义尺寸​
                MV.icon_image.rectTransform.sizeDelta = _errorTipsArgs.size;
            }
            else
            {
                //恢复原始比例
                MV.icon_image.SetNativeSize();
            }

            // Valid args get a VTimer of 3.0. Missing or wrong args still get one of 0.5, so the
            // panel closes on its own in both cases.
            _closeTimeCounter = new VTimer(3.0f);
        }
        else
        {
            Debug.LogError("打开 ErrorTipPanel 的参数有误，无法获取 ErrorTipArgs!");
            _closeTimeCounter = new VTimer(0.5f);
        }
        base.Open(direct, args);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (_closeTimeCounter!=null)
        {
            if (_closeTimeCounter.IsExpired())
            {
                // The timer is cleared before closing, so the close request is issued only once
                // even if DoUpdate runs again.
                _closeTimeCounter = null;
                OnClose();
            }

        }
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);
    }

    private void OnClose()
    {
        V.UIModule().ClosePanel<MErrorTipPanel>();
    }
}

public class ErrorTipArgs
{
    public readonly string content;

    public readonly Sprite tipSprite;

    /// <summary>
    /// Only the three-argument constructor sets this; otherwise it stays zero and Open uses the
    /// sprite's native size.
    /// </summary>
    public readonly Vector2 size = Vector2.zero;

    public ErrorTipArgs(string content, Sprite tipSprite = null)
    {
        this.content = content;
        this.tipSprite = tipSprite;
    }

    public ErrorTipArgs(string content, Sprite tipSprite, Vector2 size) : this(content, tipSprite)
    {
        this.size = size;
    }
}
