/*
 * Places a promotion icon inside a panel's rect. The constructor loads the icon sprite, sets its
 * two effect objects to the owning canvas's sorting layer and wires the click handler.
 * ShowOtherGameIcon picks a display style and moves the icon into view. HideIcon moves it 1000
 * units to the left instead of deactivating it. A click opens a URL chosen by the icon type, may
 * grant 100 coins, and then hides the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Video;
using Dalmevia;

public class MItemIconComponent : VPoolUIComponent
{
    private GameObject _quan_effect;
    private GameObject _guang_effect;

    private VideoPlayer _videoPlayer;

    private Animator _icon_animator;

    private MIconType _icon_type;

    MIconCompView MV;
    public MItemIconComponent(VPanel vPanel, RectTransform rectTf, MIconType iconType) : base("item_icon_component", rectTf)
    {
        MV = GetView<MIconCompView>();

        _icon_type = iconType;

        Sprite icon = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_othergame");
        MV.icon_image.sprite = icon;
        MV.reward_image.gameObject.SetActive(false);
        _videoPlayer = MV.video_recttransform.GetComponent<VideoPlayer>();
        _guang_effect = MV.guang_recttransform.gameObject;
        // The effects render through SortingGroup, so their sorting layer is set to the owning
        // panel's canvas layer to draw alongside it.
        SortingGroup sg = _guang_effect.GetComponent<SortingGroup>();
        sg.sortingLayerName = vPanel.canvas.sortingLayerName;
        _quan_effect = MV.quan_recttransform.gameObject;
        SortingGroup tsg = _quan_effect.GetComponent<SortingGroup>();
        tsg.sortingLayerName = vPanel.canvas.sortingLayerName;

        _icon_animator = MV.icon_button.GetComponent<Animator>();



        MV.icon_button.onClick.AddListener(OnClickIcon);




        Deal2Icon();
    }

    public override void DoDestroy()
    {
        MV.icon_button.onClick.RemoveListener(OnClickIcon);

        base.DoDestroy();
    }

    private void Prepared(VideoPlayer player)
    {
        player.Play();
    }

    //获取游戏链接字符串，去跳转，屏幕跳转和收集礼品盒
    private void OnClickIcon()
    {
        string rebackUrl = string.Empty, eventType = string.Empty;

        // The URL is parsed from the in_game_url online parameter with a different key for each
        // icon type. Any other type leaves the URL empty, so nothing opens and no event or reward
        // fires, though the icon still hides.
        string paramValue = MagicSDKUtil.MagicGetOnlineParam("in_game_url");

        switch (_icon_type)
        {
            case MIconType.homeIcon:
                rebackUrl = MagicSDKUtil.ParseUMengOnlineConfig(paramValue, "guide_icon_url_home");
                eventType = "Guide_btn_home";
                break;
            case MIconType.overIcon:
                rebackUrl = MagicSDKUtil.ParseUMengOnlineConfig(paramValue, "guide_icon_url_result");
                eventType = "Guide_btn_result";
                break;
        }

        Debug.Log("url = " + rebackUrl);

        if (!string.IsNullOrEmpty(rebackUrl))
        {
            Application.OpenURL(rebackUrl);
            MagicSDKUtil.MagicOnEvent(eventType);

            // The 100 coins are granted whenever IsNeed2GetIconReward is true at click time.
            // ClickIconTrack counts only clicks with a non-empty URL.
            if (MM.MObvevanModule().IsNeed2GetIconReward())
            {
                V.ArchiveModule<MArchiveModule>().GameCoin += 100;

                V.UIModule().OpenPanel<MGiftTipsPanel>(true, null, new GiftTipsArgs(EGiftType.Coin, 100, VTools.GetLanguageText(110001), VTools.GetLanguageText(110002)));
            }

            V.ArchiveModule<MArchiveModule>().ClickIconTrack++;
        }

        HideIcon();
    }

    /// <summary>
    /// 显示游戏小按钮，里面显示的图标是码堆开关本地端默认的样子
    /// </summary>
    public void ShowOtherGameIcon(int type)
    {
        _guang_effect.SetActive(false);
        _quan_effect.SetActive(false);
        if (MM.MObvevanModule().IsNeed2GetIconReward())
        {
            MV.reward_image.gameObject.SetActive(true);
        }
        else
        {
            MV.reward_image.gameObject.SetActive(false);
        }

        // Styles 1 and 2 set animator state 2 and 1. Styles 3 and 4 set state 0 and turn on the
        // guang or the quan effect respectively. Any other value leaves both effects off and the
        // video and image objects as they were, but the icon is still shown.
        switch (type)
        {
            case 1:
                _videoPlayer.gameObject.SetActive(false);
                MV.icon_image.gameObject.SetActive(true);
                if (_icon_animator != null)
                    _icon_animator.SetInteger("aState", 2);
                break;
            case 2://动画式
                _videoPlayer.gameObject.SetActive(false);
                MV.icon_image.gameObject.SetActive(true);
                if (_icon_animator != null)
                    _icon_animator.SetInteger("aState", 1);
                break;
            case 3:
                _videoPlayer.gameObject.SetActive(false);
                MV.icon_image.gameObject.SetActive(true);
                _guang_effect.SetActive(true);
                if (_icon_animator != null)
                    _icon_animator.SetInteger("aState", 0);
                break;
            case 4:
                _videoPlayer.gameObject.SetActive(false);
                MV.icon_image.gameObject.SetActive(true);
                _quan_effect.SetActive(true);
                if (_icon_animator != null)
                    _icon_animator.SetInteger("aState", 0);
                break;
            default:
                break;
        }

        ShowIcon();
    }

    /// <summary>
    /// 隐藏小窗
    /// </summary>
    public void HideIcon()
    {
        // Hides the button by moving it off to the left rather than deactivating it, so ShowIcon
        // only needs to reset its position.
        MV.icon_button.gameObject.transform.localPosition = Vector3.left * 1000;
    }

    /// <summary>
    /// 显示小窗
    /// </summary>
    public void ShowIcon()
    {
        if (MM.MObvevanModule().IsNeed2GetIconReward())
        {
            MV.reward_image.gameObject.SetActive(true);
        }
        else
        {
            MV.reward_image.gameObject.SetActive(false);
        }

        MV.icon_button.gameObject.transform.localPosition = Vector3.zero;
    }

    private void Deal2Icon()
    {
        _quan_effect.layer = 5;
        _guang_effect.layer = 5;
    }
}
