/*
 * Holds the game's shared constants and enums: integer IDs for sounds, effects, level types, block
 * and prop kinds and physics layers; strings for sprite names, asset paths, event names and HTTP
 * query keys; and enum types for stored preferences, loading, panels, audio and state phases. No
 * logic runs here. Other code compares against or concatenates these values, so their meaning lies
 * in how callers use them. C# copies public const values into each calling assembly at compile
 * time, so changing one here means rebuilding every assembly that reads it.
 */
using UnityEngine;
using Dalmevia;

/// <summary>
/// Values are plain ints and strings rather than enums, so nothing at compile time stops a block
/// type from being passed where an audio ID is expected. Keep each group's numbers distinct within
/// that group only.
/// </summary>
public static class MyDefine
{
    //音效
    public const int EMPTY_SCENE_ID = 10000;
    /// <summary>
    /// Audio IDs share the 10000 range with the effect IDs below, and some values repeat across the
    /// two groups (BUTTON_AUDIO and FIREWORKS_EFFECT are both 10003). An ID therefore only means
    /// something inside the table it is looked up in.
    /// </summary>
    public const int BUTTON_AUDIO = 10003;
    public const int DELINE_AUDIO = 10004;
    public const int GAMEOVER_AUDIO = 10006;
    public const int NEWRECORD_AUDIO = 10007;
    public const int BGM_AUDIO = 10008;
    public const int RAYCAST_AUDIO = 10010;
    public const int BOOMBLOCK_AUDIO = 10011;
    public const int DIAMOND_AUDIO = 10012;
    public const int STARS_AUDIO = 10013;
    public const int BLOCKDIE_AUDIO = 10015;
    public const int COLLECTED_AUDIO = 10016;
    public const int SKIN_AUDIO = 10017;

    //关卡类型
    public const int CLASSIC_TYPE = 1;
    /// <summary>
    /// The level types run 1 to 4 with no zero member, so a default int of 0 matches none of them.
    /// </summary>
    public const int PROP_TYPE = 2;
    public const int LEVEL_TYPE_STEP = 3;
    public const int LEVEL_TYPE_DOWN = 4;

    //特效//动画
    public const int BLOCK_EFFECT = 10001;
    /// <summary>
    /// The effect IDs are not contiguous (10002 and 10004 have no constant). Code that loops over a
    /// numeric range instead of using these names would hit IDs that have no effect.
    /// </summary>
    public const int FIREWORKS_EFFECT = 10003;
    public const int THUNDER_EFFECT = 10005;
    public const int ADDBALL_EFFECT = 10006;
    public const int ROUNDBOOM_EFFECT = 10007;
    public const int COLUMNBOOM_EFFECT = 10008;
    public const int ROWBOOM_EFFECT = 10009;
    public const int ADDBALLPROP_EFFECT = 10010;
    public const int CHANGEBLOCKPROP_EFFECT = 10011;

    //小球
    public const string StartPathName = "bundle_resources/assets/vmodels/balls/ball_";
    /// <summary>
    /// A ball prefab path is built as StartPathName + id + EndPathName; for example, id 3 gives
    /// bundle_resources/assets/vmodels/balls/ball_3.prefab. Keep the lowercase folder spelling.
    /// </summary>
    public const string EndPathName = ".prefab";

    //开关图片
    public const string SOUND_ON = "btn_sound_medium";
    public const string SOUND_OFF = "btn_sound_off_medium";
    public const string MUSIC_ON = "btn_music_medium";
    public const string MUSIC_OFF = "btn_music_off_medium";
    public const string SOUND_HOME_ON = "btn_sound_on";
    public const string SOUND_HOME_OFF = "btn_sound_off";
    public const string MUSIC_HOME_ON = "btn_music_on";
    public const string MUSIC_HOME_OFF = "btn_music_off";
    public const string SETTING_ON = "img_on";
    public const string SETTING_OFF = "img_off";

    //Block类型
    public const int SquareBlock = 1;
    /// <summary>
    /// Block kinds occupy 1 to 10 and prop kinds 18 to 21 plus 24, leaving 11 to 17 and 22 to 23
    /// without names. A new kind should take an unused number so existing level data keeps its
    /// meaning.
    /// </summary>
    public const int DBSquareBlock = 2;
    public const int TriangleBlockBL = 3;
    public const int TriangleBlockBR = 4;
    public const int TriangleBlockTR = 5;
    public const int TriangleBlockTL = 6;
    public const int ColumnBoomBlock = 7;
    public const int DoubleBoomBlock = 8;
    public const int RoundBoomBlock = 9;
    public const int RowBoomBlock = 10;

    public const int RaycastPropR = 18;
    public const int RaycastPropC = 19;
    public const int RaycastPropCR = 20;
    public const int AddBallProp = 21;
    public const int ScatterProp = 24;

    //Layer//Mask
    public const int LayerDefault = 0;
    /// <summary>
    /// These are Unity layer indices (0 to 31); 0 and 5 match Unity's built-in Default and UI
    /// layers, while 8 to 15 are project layers that must match the names set in the project's tag
    /// and layer settings. Physics masks need the bit, not the index: 1 &lt;&lt; LayerBlock is
    /// 2048.
    /// </summary>
    public const int LayerUI = 5;
    public const int LayerWall = 8;
    public const int LayerDownWall = 9;
    public const int LayerFailCheck = 10;
    public const int LayerBlock = 11;
    public const int LayerBall = 12;
    public const int LayerBallPre = 13;
    public const int LayerBallProp = 14;
    public const int LayerBallRebound = 15;
    //Video

    public const string Revive_Video = "revive_video";
    /// <summary>
    /// The string value, not the field name, is what leaves the program as a key. Revive_Video and
    /// Revive_Video_Level differ in spelling, so renaming a field is harmless but editing a value
    /// splits the data.
    /// </summary>
    public const string Revive_Video_Level = "videorevive";
    public const string AddBall_Video = "videoaddball";
    public const string Shop_Buy_Theme = "shop_buy_theme";
    public const string Shop_Video = "shop_video";

    public const string Game_start_challenge = "Game_start_challenge";

    //关卡
    public const string UmengStage = "Stage_";
    public const string ADTips_Video = "ADTips_Video";
    public const string Skip_Level = "Skip_Level";
    public const string Pass_Easy = "Pass_Easy";
    //道具  友盟
    public const string UmengADDBALL = "addball";
    /// <summary>
    /// These values are lowercase while the GA_ constants below are uppercase. Callers that combine
    /// or compare them must keep each value's exact case.
    /// </summary>
    public const string UmengHITBLOCKS = "hitblocks";
    public const string UmengBACKSTEP = "backstep";
    public const string UmengCrashLowest = "crashlowest";
    public const string UmengCancelDown = "canceldown";
    public const string UmengChangeBlocks = "changeblocks";
    public const string UmengPurchasing ="Purchasing";
    public const string Guide_btn_home = "Guide_btn_home";
    public const string Guide_btn_result = "Guide_btn_result";
    public const string Facebook_btn = "Facebook_btn";
    public const string PromDiam400 = "PromDiam400";

    //GA道具事件
    public const string GA_SKINS_LOCKED = "GA_SKINS_LOCKED";
    public const string GA_ADDBALLS_PROP = "GA_ADDBALLS_PROP";
    public const string GA_HITBLOCKS_PROP = "GA_HITBLOCKS_PROP";
    public const string GA_BACKSTEP_PROP = "GA_BACKSTEP_PROP";
    public const string GA_CRASHLOWEST_PROP = "GA_CRASHLOWEST_PROP";
    public const string GA_CANCELDOWN_PROP = "GA_CANCELDOWN_PROP";
    public const string GA_CHANGEBLOCKS_PROP = "GA_CHANGEBLOCKS_PROP";
    public const string GA_FBLOGIN = "GA_FBLOGIN";
    public const string GA_REMOVEAD = "RemoveAD";
    public const string GA_VIDEOAD = "Video";
    public const string GA_START = "Start";
    public const string GA_BALLCTRL = "control"; //小球控制方式预留变量
    //解锁
    public const string GA_PUZZLEGAME = "GA_PUZZLEGAME";//解谜模式
    public const string GA_REVIVE = "GA_REVIVE";//复活
    public const string GA_NOREVIVE = "GA_NOREVIVE";//不看广告，直接复活
    public const string GA_RC_DIAMOND = "diamond";
    public const string GA_RIT_IAP = "iap";//支付
    public const string GA_RIT_STAR3REWARD = "star3reward";//三星奖励
    public const string GA_RIT_LOGINREWARD = "loginreward";//登入奖励
    public const string GA_RIT_WATCHAD = "watchad";//看广告
    public const string GA_RIT_BUYITEM = "buyitem";//购买道具
    public const string GA_RIT_BUYSKIN = "buyskin";//购买皮肤
    public const string GA_RIT_SKIPLEVEL = "skiplevel";//跳关
    public const string GA_RIT_TASK = "task";//任务
    public const string GA_RIT_FIRST = "first";//首次赠送
    //点击
    public const int COINREWARD = 100;//看视频奖励金币
    public const float TwoStarsRate = 0.7f;
    public const int UnLockStageCost = 100;//解谜模式关卡花费钻石数
    public const int WATCH_AD_COIN = 20;//看完广告获得奖励金币
    public const int THREE_START_DIAMOND = 5;//三星以上奖励金币
    public const string FaceBookURL = "https://www.facebook.com/example-game-page/"; //facebook地址
    //流水
    public const string SendHTTPMsg = "http://203.0.113.10:9993/?";
    /// <summary>
    /// Every query key below ends with '=' so a value can be appended directly; for example, iScore
    /// + 120 yields i_param3=120.
    /// </summary>
    public const string AppName = "Balls Bounce Puzzle";
    public const int SendTypeID = 2;
    public const string Game_name = "game_name=";
    public const string Stcs_type = "stcs_type=";
    public const string iMissionID = "i_param1=";
    public const string iRangeID = "i_param2=";
    public const string iScore = "i_param3=";
    public const string iWinLose = "i_param4=";
    public const string strVersion = "str_param7=";
    public const string strLevelVer = "str_param8=";
    public const string iStageID = "i_param9=";
    public const string strUseProp = "str_param10=";
    public const string iRetry = "i_param11=";
    public const string iRevive = "i_param12=";
}


public enum PlayerPrefsKey
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order. If a key is ever stored or
    /// compared by number, inserting a member mid-list shifts every later value; if it is stored by
    /// name, renaming one orphans the saved data.
    /// </summary>
    BallzBouncePuzzle,
    PresentBallKey,
    UnLockedBallsList,
    StageBallsMessage,
    StageBlocksMessage,
    StageScoreAndStars,
    TransformDataSuccessToJson,
    RemoveAD,
    CoinsNumber,
    ScoreRecord,
    ReliveNum,
    IsShowRateBoard,
    IsRateFinish,
    IsClickIcon,
    ClickIconTrack,
    ClickIconVerson,
    ShowIconTrack,
    IsClickFacebook,
    PlayCommonTrack,
    PlayPropTrack,
    PlayChallengeTrack,
    WatchADTimeUTC,
    WatchADTimesDaily,
    DayPlayTime,
    LastLoginTime,
    ContiniousDay,
    IsAdaptADjust,
    AdjustEventRecord,
    IsUnlockProp,//记录是否是解锁状态的道具
    IsUnlockStage,//记录是否是解锁韵关卡
    UnlockStageCount,//解锁关卡次数
    DailyLoginDate,//登陆打点事件
    DailyLoginTrack,//赠送道具统计打点事件
    RepeatCheckRecord,//重启记录
    FacebookEventURL,
    PropBtnCount,//判断道具按钮使用
    IsShowPropTipsPanel,//是否已经显示道具提示
}


namespace Dalmevia
{
    /// <summary>
    /// UnKnow is spelled as it stands; using ToString() or Enum.Parse on these names depends on
    /// that exact spelling.
    /// </summary>
    public enum DeviceType
    {
        None,
        Apple_X,
        UnKnow,
    }

    public enum EProject
    {
        /// <summary>
        /// Min and Max bracket the real members, so a valid project value lies strictly between
        /// them; adding a member before Max keeps that range check working.
        /// </summary>
        Min = 0,
        Resources,
        Max,
    }

    public enum EStateLevel
    {
        Trunk,
        Branch,
    }

    public enum EStatePhase
    {
        Empty,//不可以调用
        Doing,//可以调用自身函数，进入下一态的函数
        Break,//禁止进入下一态，并完成当前态
        Complete,//态自动完成
    }

    //根据业务逻辑自行扩展(m_asset_path，都是依handle_type迭加形成的)
    public enum EUIAsset
    {
        Panel,
        UIFont,
        Component,
        Atlas,
        UIEffect,
        Texture,
    }

    public enum EWMultBatchLoaderState
    {
        Waiting,
        Loading,
        Complete,
    }

    public enum EBundleLoaderPhase
    {
        READY,
        LOADING,
        LOAD_BUNDLE,
        LOAD_ASSET,
        LOAD_COMPLETED,
    }

    public enum EUpdateMode
    {
        Request,//非自动，监听网络类型来决定是否更新
        Auto,//仅4/3G时自动更新，wifi是下载完成
        Wifi,//仅wifi时自动更新，其它类型更新前请求
        Off,//仅不检查更新，
        Force_Update,
    }

    /// <summary>
    /// Arguments arrive as an untyped object array, so sender and handler must agree on count,
    /// order and types. A call with no arguments passes an empty array, and a wrong cast fails only
    /// at run time.
    /// </summary>
    public delegate void RegisterCallBack(params object[] args);

    public delegate void RegisterEvent(params object[] args);

    public enum Side
    {
        Top,
        Right,
        Bottom,
        Left,
    }

    /// <summary>
    /// The four states form an open and close cycle (Closed, Opening, Opened, Closing);
    /// VDefine.Opened and its siblings hold the same words in lowercase.
    /// </summary>
    public enum EPanelState
    {
        Closed,
        Opening,
        Opened,
        Closing,
    }


    /// <summary>
    /// Sleeping and InsideSleeping are separate members, so code that checks for a sleeping state
    /// has to test both if it means either.
    /// </summary>
    public enum EAudioState
    {
        Loading,//加载中
        Ready,//准备好
        Playing,
        Pausing,
        Stoping,
        InsideSleeping,
        Sleeping,
    }
    public enum EAssetLoaderState
    {
        Adding,
        Loading,
        Initing,
        Completed,
    }

    public enum EConfig
    {
        /// <summary>
        /// NONE is pinned to 0, so a zero or unset config value maps to no setting, and CDN starts
        /// at 1.
        /// </summary>
        NONE=0,
        CDN,
        UPDATE_MODE,
        ///<summary>
        ///wwwSync下载数目//部分ios设备上能同时多下载
        ///</summary>
        WWW_SYNC_NUM,
        SHOW_LOG,
        SHOW_GUI,
        TIME_SCALE,
        CLEAN_CACHE,
        CLEAN_ARCHIVE,
        FORCE_LANGUAGE,
        REQUEST_MIN_ASSET_VERSION_INFO
    }

    public enum EPlayerPrefs
    {
        Global_volume,
        Music_volume,
        Effect_volume,
        Pre_manifest_version_code,
        Valid_full_manifest_version_code,
        Valid_full_asset_from_remote,
        Pre_language,
        Archive_bind_platform,
        Archive_bind_id,
    }

    public enum ERenderingMode
    {
        /// <summary>
        /// The order matches the Standard shader's rendering modes, so casting a member to int
        /// gives the matching mode number (Opaque 0, Transparent 3).
        /// </summary>
        Opaque,
        Cutout,
        Fade,
        Transparent,
    }

    /// <summary>
    /// Framework-level names and folders, kept apart from the game constants in MyDefine.
    /// </summary>
    public static class VDefine
    {
        /// <summary>
        /// 插件名称
        /// </summary>
        public const string plugins_name = "Dalmevia";

        /// <summary>
        /// The folder constants below hold the Unity project paths that asset tools and bundles are
        /// read from; a folder moved in the project must have its constant changed to match.
        /// </summary>
        public const string config_file = "config.ini";

        public const string SHADER_SUFFIX = ".shader";

        /*假资源*/
        public const string MODEL_RENDER2Texture_ASSET = "我是[特批]的ModelRenderPool允许的假资源地址~";

        /// <summary>
        /// These two strings are sentinel asset addresses rather than real files. Code that checks
        /// for them must compare the exact text, so neither string should be edited.
        /// </summary>
        public const string GAMEOBJECT_POOL_ASSET = "我是[特批]的TransfromPool允许的假资源地址~";
        /*假资源*/

        /*框架渲染级资源*/
        public const string FIRST_LOADING_PANEL = "first_loading_panel";
        /// <summary>
        /// UI_CANVAS_NAME is matched as a GameObject name, so the scene's root canvas must carry
        /// exactly this name.
        /// </summary>
        public const string UI_CANVAS_NAME = "Canvas";
        public const string OTHER_LOADING_PANEL = "other_loading_panel";
        /*框架渲染级资源*/

        //项目资源文件根
        public const string project_resources_bundle_folder_name = "bundle_resources";
        public const string sprite_floder_root = "Assets/VSprites";
        public const string atlas_prefab_root = "Assets/VAtlases";
        public const string two_d_texture_root = "Assets/V2DTextures";
        public const string three_d_texture_root = "Assets/V3DTextures";
        public const string audio_root = "Assets/VAudios";
        public const string model_prefab_root = "Assets/VModels";

        public const string effect_prefab_root = "Assets/VEffects";

        public const string two_d_effect_prefab_root = "Assets/V2DEffects";
        public const string panel_prefab_root = "Assets/VPanels";
        public const string component_prefab_root = "Assets/VComponents";
        public const string scene_root = "Assets/VScenes";

        //excel原倍/编辑时存放路径
        public const string xlsx_asset_folder = "Assets/VXlsxAssets";
        //excel导出生成路径
        public const string xlsx_file_folder = "Assets/VXlsxs";
        //excel工具生成cs对应的路径/存放位置
        public const string view_cs_file_folder = "Assets/Scripts/ViewCs";

        /// <summary>
        /// These repeat Unity's built-in layer numbers 0 to 5; LayerDefault and LayerUI in MyDefine
        /// hold the same 0 and 5.
        /// </summary>
        public const int Layer_Default = 0;//默认层
        public const int Layer_TransparentFX = 1;//透明特效层
        public const int Layer_IgnoreRaycast = 2;//忽略射线检测层
        public const int Layer_Three = 3;//不用
        public const int Layer_Water = 4;//水
        public const int Layer_UI = 5;//UI层
        public const int Layer_Six = 6;//用于渲染Texture2D的Layer
        public const int Layer_Seven = 7;//用于渲染Texture2D的Layer

        /// <summary>
        /// Panel spacing values are plain ints with no enforced relation between them. Changing one
        /// alters panel ordering everywhere it is read.
        /// </summary>
        public const int Panel_Z_Interval = 200;
        public const int Panel_Depth_Start = 50;
        public const int Panel_Depth_Interval = 10;

        /// <summary>
        /// Lowercase names for the panel states, matching EPanelState members apart from case.
        /// </summary>
        public const string Opened = "opened";
        public const string Opening = "opening";

        public const string Closed = "closed";
        public const string Closing = "closing";

        /// <summary>
        /// A scene path relative to the project's scene setup; the scene must exist under this name
        /// in the build for a transition through it to load.
        /// </summary>
        public const string TransitScene = "Dalmevia/Empty";



    }
}
