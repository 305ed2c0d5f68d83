    /// <summary>
    /// 广告进入方式
    /// </summary>
    public class TaskEnterType
    {
        /// <summary>
        /// String values that callers pass as entry types. The exact text is what gets sent, so
        /// changing a value changes the data received on the other side.
        /// </summary>
        public const string UN_KNOW = "un_know";

        public const string OFFER = "offer";

        /// <summary>
        /// MORE and ONE_TASK sit beside OFFER as the general entry types; ONE_TASK marks a single
        /// task.
        /// </summary>
        public const string MORE = "more";
        /// <summary>
        /// 单个任务
        /// </summary>
        public const string ONE_TASK = "oneTask";

        //start--互点接口新增

        /// <summary>
        /// 0530版本新增
        /// </summary>
        public const string SDK_ICON = "skd_icon";
        /// <summary>
        /// Entry points within the game flow (game over, game start, shop) and SDK ad surfaces
        /// (native, banner, interstitial), grouped with SDK_ICON.
        /// </summary>
        public const string GAME_OVER = "gameover";
        public const string GAME_START = "gamestart";
        public const string SHOP = "shop";
        public const string SDK_NATIVE = "sdk_native";
        public const string SDK_BANNER = "sdk_banner";
        public const string SDK_INTERSTITIAL = "sdk_interstitial";

        //end--互点接口新增

        //start--积分墙top去掉
        public const string OFFER_ON_MORE = "offer_on_more";
        /// <summary>
        /// The OFFER_ON_* values join the prefix "offer_on_" to a location, for example
        /// "offer_on_gameover" for GAME_OVER's location "gameover".
        /// </summary>
        public const string OFFER_ON_GAME_OVER = "offer_on_gameover";
        public const string OFFER_ON_GAME_START = "offer_on_gamestart";
        public const string OFFER_ON_SHOP = "offer_on_shop";
        //end
    }

    /// <summary>
    /// 统计 事件类型
    /// </summary>
    public class TaskWindowEventType
    {
        #region 通用事件
        /// <summary>
        /// 未知
        /// </summary>
        public const string UN_KONW = "unKnow";
        /// <summary>
        /// 预加载，显示窗口（三个图标都有，个数&gt;1)
        /// </summary>
        public const string PRE_SHOW_WINDOW = "Pre_ShowWindow";
        /// <summary>
        /// 预加载，点击视频广告
        /// </summary>
        public const string PRE_CLICK_VIDEO = "Pre_ClickVideo";
        /// <summary>
        /// 预加载，点击任务墙
        /// </summary>
        public const string PRE_CLICK_OFFER = "Pre_ClickOffer";
        /// <summary>
        /// 预加载，点击关闭
        /// </summary>
        public const string PRE_CLICK_CLOSE = "Pre_ClickClose";
        /// <summary>
        /// 预加载，显示窗口（任务数 = 0)
        /// </summary>
        public const string PRE_SHOW_WINDOW_NO_TASK = "Pre_ShowWindow_NoTask";
        #endregion
    }
