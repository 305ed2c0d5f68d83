/// <summary>
/// 广告常量
/// </summary>
public class ST
{
    /// <summary>
    /// 插屏广告
    /// </summary>
    public const string TYPE_INTERSTITIAL = "interstitial";

    /// <summary>
    /// 视频广告
    /// </summary>
    public const string TYPE_VIDEO = "video";

    /// <summary>
    /// 广告加载失败的消息回调
    /// </summary>
    public const string MT_onAdError = "onAdError";

    /// <summary>
    /// 广告展示的消息回调
    /// </summary>
    public const string MT_onAdShow = "onAdShow";

    /// <summary>
    /// 点击广告的消息回调
    /// </summary>
    public const string MT_onAdClicked = "onAdClicked";

    /// <summary>
    /// 广告关闭的消息回调
    /// 注意，每种广告并不会同时出现，所以只会有一个
    /// </summary>
    public const string MT_onAdClosed = "onAdClosed";

    /// <summary>
    /// 广告奖励的消息回调
    /// </summary>
    public const string MT_onRewarded = "onRewarded";

    /// <summary>
    /// 福利页面
    /// </summary>
    public const string PAGE_GIFT = "gift";

    /// <summary>
    /// 首页
    /// </summary>
    public const string PAGE_HOME = "home";

    /// <summary>
    /// 关卡主页
    /// </summary>
    public const string PAGE_MAIN = "main";

    /// <summary>
    /// 成功界面
    /// </summary>
    public const string PAGE_SUCCESS = "success";

    /// <summary>
    /// 失败界面
    /// </summary>
    public const string PAGE_FAIL = "failed";

    /// <summary>
    /// 暂停界面
    /// </summary>
    public const string PAGE_PAUSE = "pause";

    /// <summary>
    /// 退出界面
    /// </summary>
    public const string PAGE_EXIT = "exit";

    /// <summary>
    /// 加载界面
    /// </summary>
    public const string PAGE_LOADING = "loading";

    /// <summary>
    /// 其他界面
    /// </summary>
    public const string PAGE_OTHER = "other";

    /// <summary>
    /// 过关界面
    /// </summary>
    public const string PAGE_PASS = "pass";

    /// <summary>
    /// 切换界面
    /// </summary>
    public const string PAGE_SWITCHIN = "switchin";

    /// <summary>
    /// 退出界面
    /// </summary>
    public const string PAGE_APPOUT = "appout";
}
