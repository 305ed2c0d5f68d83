/// <summary>
/// 广告常量
/// </summary>
public class AdConstants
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
    /// 广告视频
    /// </summary>
    public const string KEY_ACTION_VIDEO = "video";

    /// <summary>
    /// 广告插屏
    /// </summary>
    public const string KEY_ACTION_INTERSTITIAL = "interstitial";

    /// <summary>
    /// 评价
    /// </summary>
    public const string KEY_ACTION_RATE = "rate";

    /// <summary>
    /// 消息时处理错误
    /// </summary>
    public const string KEY_ACTION_FAILED = "failed";

    /// <summary>
    /// 支付金币
    /// </summary>
    public const string KEY_ACTION_PAY_COINS = "payCoins";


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
    /// These values must match the ST class and the strings the native SDK sends, because messages
    /// are matched by exact string equality.
    /// </summary>
    public const string PAGE_EXIT = "exit";
    public const string PAGE_LOADING = "loading";
    /// <summary>
    /// The constants from here to PAGE_FREE have no doc comment; their meaning is given by the
    /// names only.
    /// </summary>
    public const string PAGE_OTHER = "other";
    public const string PAGE_PASS = "pass";
    public const string PAGE_SWITCHIN = "switchin";
    public const string PAGE_APPOUT = "appout";
    public const string PAGE_FREE = "free";

    public const string PAGE_RELIVE = "relive";

    /// <summary>
    /// 底部悬浮广告
    /// </summary>
    public const int GRAVITY_BOTTOM = 1;

    /// <summary>
    /// 顶部悬浮广告
    /// </summary>
    public const int GRAVITY_TOP = 2;


    /// <summary>
    /// 视频广告的奖励已发放
    /// </summary>
    public const int RESULT_CODE_VIDEO = 5;

    /// <summary>
    /// 插屏广告
    /// </summary>
    public const int RESULT_CODE_INTERSTITIAL = 3;

    /// <summary>
    /// 跳转到市场评价
    /// </summary>
    public const int RESULT_CODE_GOTOMSRKET = 11;

    /// <summary>
    /// 广告显示失败的错误码
    /// </summary>
    public const int ERROR_CODE_FAILED = 1001;

}
