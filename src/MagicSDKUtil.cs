/*
 * Static helpers that read remote option strings through the MagicSdk singleton and turn them into
 * ad, rate-board and icon decisions, plus thin forwarders to MagicSdk for ads, events, levels and
 * payment stats. Each decision method fetches one option string, the in_app_ad_opts or in_app_opts
 * entry, and pulls single values out of it with ParseUMengOnlineConfig. It first applies a start
 * gate against the caller's play count, then a frequency or mode value. The remaining helpers open
 * the store page or a prefilled feedback mail.
 */
using UnityEngine;

public static class MagicSDKUtil
{
    /// <summary>
    /// Key of the option string that holds the rate-board and home or result icon settings read by
    /// ShowRateBoard, GetInfo2HomeIcon and GetInfo2OverIcon.
    /// </summary>
    public const string IN_APP_OPTS = "in_app_opts";

    public const string RATE_POP = "rate_pop";
    public const string RATE_POP_TYPE = "rate_pop_type";
    public const string GUIDE_ICON_SWT = "guide_icon_swt";
    public const string RESULT_ICON_SWT = "result_icon_swt";
    public const string GUIDE_ICON_TYPE = "guide_icon_type";
	//广告开关字段
	public const string IN_APP_AD_OPTS = "in_app_ad_opts";
	//广告开关字段
	public const string INTERSTITIAL_START = "interstitial_start";
    /// <summary>
    /// Values inside the in_app_ad_opts string. The *_START keys hold the play count from which an
    /// ad may appear, and the AD_* keys hold its frequency or banner mode.
    /// </summary>
    public const string AD_INTERSTITIAL = "ad_interstitial";
    public const string BANNER_START = "banner_start";
    public const string AD_BANNER = "ad_banner";
    public const string AD_NATIVE = "ad_native";
    public const string NATIVE_START = "native_start";


    public static string MagicGetOnlineParam(string str)
    {
        return MagicSingleton<MagicSdk>.Instance.GetOnlineParam(str);
    }

    public static bool MagicHasVideo()
    {
        return MagicSingleton<MagicSdk>.Instance.HasVideo();
    }

    public static void MagicShowVideo()
    {
        MagicSingleton<MagicSdk>.Instance.ShowVideo();
    }

    public static void MagicShowInterstitial()
    {
        MagicSingleton<MagicSdk>.Instance.ShowInterstitial();
    }
    public static void MagicShowNative(int width, int height, int x, int y)
    {
        MagicSingleton<MagicSdk>.Instance.ShowNative(width, height, x, y, "main");

    }
    /// <summary>
    /// Hides the native ad through both the SDKManager and the MagicSdk singletons.
    /// </summary>
    public static void MagicHideNative()
    {
        MagicSingleton<SDKManager>.Instance.HideNative();
        MagicSingleton<MagicSdk>.Instance.HideNative();
    }

    public static void MagicShowInterstitial(int type)
    {
        MagicSingleton<MagicSdk>.Instance.ShowInterstitial(type);
    }
    private static int _lastBannerType = 0;
    /// <summary>
    /// Type 1 shows the top banner; 0 and any other value show the default banner.
    /// </summary>
    public static void MagicShowBanner(int type)
    {
        if(type == 1)
            MagicSingleton<MagicSdk>.Instance.ShowBannerTop();
        else if(type == 0)
            MagicSingleton<MagicSdk>.Instance.ShowBanner();
        else
            MagicSingleton<MagicSdk>.Instance.ShowBanner();
    }
    public static void MagicSetShowHomeAD(bool need2show)
    {
        MagicSingleton<MagicSdk>.Instance.SetHomeShowInterstitial(need2show);
    }

    public static void MagicHideBanner()
    {
        MagicSingleton<MagicSdk>.Instance.HideBanner();
    }

    public static bool HasTaskOffer()
    {
        return MagicSingleton<MagicSdk>.Instance.HasTaskList();
    }

    public static void ShowTaskOffer(string enterType)
    {
        MagicSingleton<MagicSdk>.Instance.ShowTaskOffer(enterType);
    }

    public static void MagicShowExit()
    {
        MagicSingleton<MagicSdk>.Instance.ShowExit();
    }

    public static void MagicOnEvent(string firstStr)
    {
        MagicSingleton<MagicSdk>.Instance.onEvent(firstStr);
    }

    public static void MagicOnEvent(string firstStr, string secondStr)
    {
        MagicSingleton<MagicSdk>.Instance.onEvent(firstStr, secondStr);
    }

    public static void MagicStartLevel(string level)
    {
        MagicSingleton<MagicSdk>.Instance.startLevel(level);
    }

    public static void MagicFinishLevel(string level)
    {
        MagicSingleton<MagicSdk>.Instance.finishLevel(level);
    }

    public static void MagicFailLevel(string level)
    {
        MagicSingleton<MagicSdk>.Instance.failLevel(level);
    }

    //统计友盟支付数据
    public static void MagicUMAnalayzForPaySuccess(double money, string itemID, int number, double gameMoney, int source = 1)
    {
        MagicSingleton<MagicSdk>.Instance
			.UMAnalayzForPaySuccess(money, itemID, number, gameMoney, source);
    }

    public static void MagicUMAnalysisForPay(double cash, double coin)
    {
    }
    public static void MagicUMSetPlayerLevel(int level)
    {
        MagicSingleton<MagicSdk>.Instance
            .UMSetPlayerLevel(level);
    }

    public static void MagicUMUse(string item, int amount, double price)
    {
        MagicSingleton<MagicSdk>.Instance
            .UMUse(item, amount, price);
    }

    //检测aso用户刷包
    public static bool MagicGetCheckCtrl()
    {
        return MagicSingleton<MagicSdk>.Instance.GetCheckCtrl();
    }

    //打开Facebook
    public static void OpenFaceboolURL(string url)
    {
        MagicSingleton<MagicSdk>.Instance.OpenFacebook(url);
    }


    /// <summary>
    /// 是否播放互推
    /// </summary>
    /// <param name="playTrack">第多少次播放</param>
    /// <param name="isShowOrRate">是否显示好评弹板,如果显示就不播放</param>
    public static void ShowInterstialAD(int playTrack, bool isShowOrRate, int type = 0)
    {
        // -1 means no start gate: if interstitial_start is absent, the checks below run for every
        // play count.
        int interstitialStart = -1;

        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_AD_OPTS);

        Debug.Log("onlineParams = " + onlineParams + ",isShowOrRate = " + isShowOrRate + ",playTrack = " + playTrack + ",type = " + type);

		string interstitialStartSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.INTERSTITIAL_START);
        if (!string.IsNullOrEmpty(interstitialStartSTR))
        {
            // int.Parse throws FormatException on a non-integer value, so the remote value must be
            // a plain integer.
            interstitialStart = int.Parse(interstitialStartSTR);
            Debug.Log("interstitial_start = " + interstitialStart);

            // Gate example: with interstitial_start=3, plays 1 and 2 return here and play 3 goes
            // on. With 0, the ad is blocked unless isShowOrRate is true.
            if ((interstitialStart == 0 && isShowOrRate == false) || interstitialStart > playTrack)
            {
                return;
            }
        }

        string adInterstitial = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.AD_INTERSTITIAL);
        Debug.Log("AD_INTERSTITIAL = " + adInterstitial);

        // No ad_interstitial value means no interstitial at all.
        if (string.IsNullOrEmpty(adInterstitial))
            return;

        //Interstitial
        double adInterstitialNumber = 0;

        //double类型转换
        adInterstitialNumber = System.Convert.ToDouble(adInterstitial, System.Globalization.CultureInfo.InvariantCulture);

        // The parse above uses the invariant culture, so 0.5 reads as one half even on devices
        // whose locale uses a comma as the decimal mark.
        Debug.Log("AD_INTERSTITIAL number = " + adInterstitialNumber);


        // 0 disables the ad. A value below 1 is a chance per call, and a value of 1 or more is a
        // period in plays.
        if (adInterstitialNumber != 0)
        {
            //检查比例，小于1同样检查播放次数
            if (adInterstitialNumber < 1)
            {
                // Example: 0.3 shows the ad on about 30% of calls, since Random.Range(0f, 1f)
                // draws a float between 0 and 1.
                if (Random.Range(0f, 1f) <= adInterstitialNumber)
                {
                    MagicSDKUtil.MagicShowInterstitial(type);
                }
            }
            else if (playTrack % Mathf.CeilToInt((float)adInterstitialNumber) == 0)
            {

                // Reached when playTrack is a multiple of the value rounded up. 2.5 becomes 3, so
                // plays 3, 6 and 9 show the ad; a value of 1 shows it on every play.
                MagicSDKUtil.MagicShowInterstitial(type);
            }
        }

    }

    /// <summary>
    /// 是否播放互推
    /// </summary>
    /// <param name="playTrack">第多少次播放</param>
    /// <param name="isShowOrRate">是否显示好评弹板,如果显示就不播放</param>
    public static void ShowInterstialAD(string paramsKey, int playTrack, bool isShowOrRate, int type = 0)
    {
        // Same flow as the overload above, except the frequency value is read from paramsKey; the
        // start gate still uses interstitial_start.
        int interstitialStart = -1;

        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_AD_OPTS);

        Debug.Log("onlineParams = " + onlineParams + ",isShowOrRate = " + isShowOrRate + ",playTrack = " + playTrack + ",type = " + type);

        string interstitialStartSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.INTERSTITIAL_START);
        if (!string.IsNullOrEmpty(interstitialStartSTR))
        {
            interstitialStart = int.Parse(interstitialStartSTR);
            Debug.Log("interstitial_start = " + interstitialStart);

            if ((interstitialStart == 0 && isShowOrRate == false) || interstitialStart > playTrack)
            {
                return;
            }
        }

        string adInterstitial = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, paramsKey);
        Debug.Log(paramsKey + " = " + adInterstitial);

        if (string.IsNullOrEmpty(adInterstitial))
            return;

        //Interstitial
        double adInterstitialNumber = 0;

        //double类型转换
        adInterstitialNumber = System.Convert.ToDouble(adInterstitial, System.Globalization.CultureInfo.InvariantCulture);

        Debug.Log(paramsKey + " number = " + adInterstitialNumber);


        if (adInterstitialNumber != 0)
        {
            //检查比例，小于1同样检查播放次数
            if (adInterstitialNumber < 1)
            {
                if (Random.Range(0f, 1f) <= adInterstitialNumber)
                {
                    MagicSDKUtil.MagicShowInterstitial(type);
                }
            }
            else if (playTrack % Mathf.CeilToInt((float)adInterstitialNumber) == 0)
            {

                MagicSDKUtil.MagicShowInterstitial(type);
            }
        }

    }

    /// <summary>
    /// 是否播放popup
    /// </summary>
    /// <param name="playTrack">第多少次播放</param>
    /// <param name="isShowOrRate">是否显示好评弹板,如果显示就不播放</param>
    public static bool ShowBannerAD(int playTrack, bool isShowOrRate, int bannerType = 0)
    {
        // Tracks whether a banner show was requested, which is what the method returns.
        bool bShow = false;
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_AD_OPTS);
        Debug.Log("isShowOrRate = " + isShowOrRate);
        Debug.Log("onlineParams = " + onlineParams);

        //Banner
        int bannerStart = -1;

        string bannerStartSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.BANNER_START);
        if (!string.IsNullOrEmpty(bannerStartSTR))
        {
            bannerStart = int.Parse(bannerStartSTR);
            Debug.Log("bannerStart = " + bannerStart);

            // Same start gate as the interstitial, using banner_start: 0 blocks unless
            // isShowOrRate is true, and a start above playTrack blocks.
            if ((bannerStart == 0 && isShowOrRate == false) || bannerStart > playTrack)
            {
                return false;
            }
        }

        string adBanner = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.AD_BANNER);
        Debug.Log("AD_BANNER =" + adBanner);

        if (string.IsNullOrEmpty(adBanner))
            return false;

        //number值为0,1,2,3
        bannerStart = System.Convert.ToInt32(adBanner);
        // From here on bannerStart holds the ad_banner mode, not the start threshold.
        Debug.Log("AD_BANNER number =" + bannerStart);

        //0关闭，1开，2评分播，3开
        switch (bannerStart)
        {
            // Mode 0 hides the banner. Modes 1, 3 and any unlisted value show it. Mode 2 shows it
            // only when isShowOrRate is true, so mode 2 with isShowOrRate false returns false and
            // leaves the banner as it was.
            case 0:
                MagicHideBanner();
                break;
            case 1:
                MagicSDKUtil.MagicShowBanner(bannerType);
                bShow = true;
                break;
            case 2:
                if (isShowOrRate == true)
                {
                    MagicSDKUtil.MagicShowBanner(bannerType);
                    bShow = true;
                }
                break;
            case 3:
                MagicSDKUtil.MagicShowBanner(bannerType); ;
                bShow = true;
                break;
            default:
                MagicSDKUtil.MagicShowBanner(bannerType);
                bShow = true;
                break;
        }

        // True only when MagicShowBanner was called. A hide, a skipped mode 2 and both early
        // returns give false.
        return bShow;

    }

    /// <summary>
    /// 是否播放popup
    /// </summary>
    /// <param name="playTrack">第多少次播放</param>
    /// <param name="isShowOrRate">是否显示好评弹板,如果显示就不播放</param>
    public static void ShowBannerAD(string paramsKey, int playTrack, bool isShowOrRate, int bannerType = 0)
    {
        // Same decision as the bool overload, but the mode comes from paramsKey and nothing is
        // returned; the start gate still reads banner_start.
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_AD_OPTS);
        Debug.Log("DataRecord.IsShowRateBoard = " + isShowOrRate);
        Debug.Log("onlineParams = " + onlineParams);

        //Banner
        int bannerStart = -1;

        string bannerStartSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.BANNER_START);
        if (!string.IsNullOrEmpty(bannerStartSTR))
        {
            bannerStart = int.Parse(bannerStartSTR);
            Debug.Log("bannerStart = " + bannerStart);

            if ((bannerStart == 0 && isShowOrRate == false) || bannerStart > playTrack)
            {
                return;
            }
        }

        string adBanner = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, paramsKey);
        Debug.Log("AD_BANNER =" + adBanner);

        if (string.IsNullOrEmpty(adBanner))
            return;

        //number值为0,1,2,3
        bannerStart = System.Convert.ToInt32(adBanner);
        Debug.Log("AD_BANNER number =" + bannerStart);

        //0关闭，1开，2评分播，3开
        switch (bannerStart)
        {
            case 0:
                MagicHideBanner();
                break;
            case 1:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;
            case 2:
                if (isShowOrRate == true)
                {
                    MagicSDKUtil.MagicShowBanner(bannerType);
                }
                break;
            case 3:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;

            default:
                MagicSDKUtil.MagicShowBanner(bannerType);
                break;
        }

    }


    /// <summary>
    /// 是否播放native
    /// </summary>
    /// <param name="playTrack">第多少次播放</param>
    /// <param name="isShowOrRate">是否显示好评弹板,如果显示就不播放</param>
    public static void ShowNativeAD(int playTrack, bool isShowOrRate, int width, int height, int x, int y)
    {
        // Same gate and frequency logic as the interstitial, using native_start and ad_native. It
        // shows the native ad at the given size and position on the "main" page.
        int nativesStart = -1;

        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_AD_OPTS);

        Debug.Log("onlineParams = " + onlineParams + ",isShowOrRate = " + isShowOrRate + ",playTrack = " + playTrack);


        string nativesStartSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.NATIVE_START);
        if (!string.IsNullOrEmpty(nativesStartSTR))
        {
            nativesStart = int.Parse(nativesStartSTR);
            if ((nativesStart== 0 && isShowOrRate == false) || nativesStart > playTrack)
            {
                return;
            }
        }

        string adInterstitial = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.AD_NATIVE);
        if (string.IsNullOrEmpty(adInterstitial))
            return;

        //Interstitial
        double adInterstitialNumber = 0;

        //double类型转换
        adInterstitialNumber = System.Convert.ToDouble(adInterstitial, System.Globalization.CultureInfo.InvariantCulture);

        // 0 disables. A value below 1 is a chance per call, and a value of 1 or more shows the ad
        // on plays that are multiples of the value rounded up.
        if (adInterstitialNumber != 0)
        {
            //检查比例，小于1同样检查播放次数
            if (adInterstitialNumber < 1)
            {
                if (Random.Range(0f, 1f) <= adInterstitialNumber)
                {
                    MagicSDKUtil.MagicShowNative(width,height,x,y);
                }
            }
            else if (playTrack % Mathf.CeilToInt((float)adInterstitialNumber) == 0)
            {

                MagicSDKUtil.MagicShowNative(width, height, x, y);
            }
        }
    }

    //弹一星好评点击次数达到后再次进入，弹五星面板
    public static bool ShowRateBoard(int playTrack, bool isShowOrRate, out bool isShow5StarPanel)
    {
        // The out flag is cleared first, so it is false on every false return.
        isShow5StarPanel = false;
        // A true isShowOrRate skips the board without reading any config.
        if (isShowOrRate == true)
        {
            return false;
        }
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_OPTS);
        Debug.Log("IN_APP_OPTS = " + onlineParams);

        string ratePopSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.RATE_POP);
        if (string.IsNullOrEmpty(ratePopSTR))
            return false;

        // Convert.ToInt32 throws on a non-integer. Example: rate_pop=5 returns true from play 5
        // onward, and rate_pop=0 never returns true.
        int rateTrack = System.Convert.ToInt32(ratePopSTR);
        if (rateTrack != 0 && playTrack >= rateTrack)
        {
            string ratePopTypeSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.RATE_POP_TYPE);

            int rateTrackInfo = System.Convert.ToInt32(ratePopTypeSTR);

            // The five-star panel is flagged only when rate_pop_type is 1 and MagicGetCheckCtrl
            // reports false; the method still returns true in both cases.
            if (rateTrackInfo == 1 && MagicSDKUtil.MagicGetCheckCtrl()==false)
            {
                isShow5StarPanel = true;
            }
            else
            {
                isShow5StarPanel = false;
            }

            return true;
        }
        return false;
    }

    //从线上配置根据游戏进度获取填充到首页头部图标的数量 (-1:不开启,0:全部显示 ，>0:显示此数量)
    public static int GetInfo2HomeIcon()
    {
        // Returns -1 when guide_icon_swt is missing or below 1, or when guide_icon_type is
        // missing. Otherwise it returns the guide_icon_type integer as the icon count.
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_OPTS);

        string isShowStr = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.GUIDE_ICON_SWT);
        if (string.IsNullOrEmpty(isShowStr))
            return -1;

        int isShow = System.Convert.ToInt32(isShowStr);
        if (isShow >= 1)
        {
            string showSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.GUIDE_ICON_TYPE);
            if (string.IsNullOrEmpty(showSTR))
                return -1;

            int showCount = System.Convert.ToInt32(showSTR);
            return showCount;
        }
        return -1;
    }

    //从线上配置根据游戏进度获取结算界面显示的图标的数量（-1:不开启,0:全部显示 ，>0:显示此数量）
    public static int GetInfo2OverIcon()
    {
        // Gated by result_icon_swt, but the count comes from the same guide_icon_type key the home
        // icons use, so both screens get the same number. Example: result_icon_swt=1 with
        // guide_icon_type=5 returns 5, and result_icon_swt=0 returns -1.
        string onlineParams = MagicSDKUtil.MagicGetOnlineParam(MagicSDKUtil.IN_APP_OPTS);

        string isShowStr = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.RESULT_ICON_SWT);
        if (string.IsNullOrEmpty(isShowStr))
            return -1;

        int isShow = System.Convert.ToInt32(isShowStr);
        if (isShow >= 1)
        {
            string showSTR = MagicSDKUtil.ParseUMengOnlineConfig(onlineParams, MagicSDKUtil.GUIDE_ICON_TYPE);
            if (string.IsNullOrEmpty(showSTR))
                return -1;

            int showCount = System.Convert.ToInt32(showSTR);
            return showCount;
        }
        return -1;
    }

    public static void OpenAppStoreURL()
    {
        // Builds the store page address from Application.identifier, the app's package name.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    /// <summary>
    /// Opens a mailto link with a fixed body. The subject is the product name followed by the
    /// version, device model and OS from MyPhoneInfo.
    /// </summary>
    public static void SendEmailToUS()
    {

        string email = "support@feedback.example";
        string subject = MyEscapeURL(Application.productName + "(" + MyPhoneInfo() + ")");
        string body = MyEscapeURL("Please write down your idea\nThanks! ");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    /// <summary>
    /// Same mail, with content as the body.
    /// </summary>
    public static void SendEmailToUS(string content)
    {
        string email = "support@feedback.example";
        string subject = MyEscapeURL(Application.productName + "(" + MyPhoneInfo() + ")");
        string body = MyEscapeURL(content);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    static string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// Joins the app version, device model and operating system, each separated by a space and a
    /// comma.
    /// </summary>
    static string MyPhoneInfo()
    {

        string operatingSystem = SystemInfo.operatingSystem;

        string appVersion = Application.version;

        string deviceModel = SystemInfo.deviceModel;

        return appVersion + " ," + deviceModel + " ," + operatingSystem;
    }

    /// <summary>
    ///  获取唯一的umeng key对应的value   ex: in_app_opts={//付费次数  end付费功能开关 rate_pop=5// 好评弹板播放次数,rate_pop_type=1//评分面板样式,  //开关名称对应的值  guide_icon_swt= //首页开关值,guide_icon_type=5  //首页开关控制显示个数  result_icon_swt=//结算页开关值,+"gift_type=0}
    /// </summary>
    public static string ParseUMengOnlineConfig(string str, string keyStr)
    {
        //in_app_opts={//付费次数  end付费功能开关 rate_pop=5// 好评弹板播放次数,rate_pop_type=1//评分面板样式,  //开关名称对应的值  guide_icon_swt= //首页开关值,guide_icon_type=5  //首页开关控制显示个数  result_icon_swt=//结算页开关值,gift_type=0}
        if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(keyStr))
        {
            // Scans the string once, character by character. '{' opens a pair. Non-blank
            // characters then build the key until '=', and after that non-blank characters,
            // including any later '=' or ',', build the value until '}'. At '}' the key is
            // compared with keyStr and the value is returned on a match. Example:
            // "{rate_pop=5}{rate_pop_type=1}" with key rate_pop_type returns "1". Spaces, tabs and
            // newlines are dropped, text outside braces is ignored, and the first matching pair
            // wins.
            int len = str.Length;
            string tmpkey = string.Empty;
            string tmpvalue = string.Empty;
            bool bKey = false;
            bool bOpt = false;
            for (int i = 0; i < len; i++)
            {
                //判断key有效
                bool isKeyValueGood = (str[i] != ' ' && str[i] != '\n' && str[i] != '\t');

                //获取有效的数据
                if (str[i] == '{')
                {
                    bOpt = true;
                }
                //这里表示结束的时候判断key的值，符合就返回
                else if (str[i] == '}')
                {
                    bOpt = false;
                    bKey = false;
                    // string.Compare is case-sensitive, so Rate_Pop does not match rate_pop.
                    if (string.Compare(keyStr, tmpkey) == 0)
                    {
                        //已经找到,返回
                        return tmpvalue;
                    }
                    else
                    {
                        // Clearing here lets the next pair start fresh. A pair left without '}' is
                        // never compared, so its key is not found.
                        tmpkey = string.Empty;
                        tmpvalue = string.Empty;
                    }
                }
                else if (str[i] == '=' && bOpt && bKey == false)
                {
                    // Only the first '=' in a pair switches to the value; later ones fall to the
                    // value branch and are kept.
                    bKey = true;
                }
                else if (isKeyValueGood && bKey == false && bOpt)
                {
                    // Key characters are gathered only inside braces and before the '='.
                    tmpkey += str[i];
                }
                else if (bKey && isKeyValueGood)
                {
                    tmpvalue += str[i];
                }
            }
        }
        else
        {
            UnityEngine.Debug.Log("ObvevanOnlineConfigSTR is unable !");
        }

        // Reached on null or empty input, an unmatched key or an unclosed last pair; the callers
        // above treat the empty result as not configured.
        UnityEngine.Debug.Log("Can't Get " + keyStr + " OnlineSTR");
        return string.Empty;
    }
}
