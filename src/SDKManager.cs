/*
 * Singleton facade that forwards ad, video, rating, redemption and pay calls to one ISDK instance,
 * which Start takes from LorrofenSDK.Instance. It also keeps a banner showing: ShowBanner arms a
 * WTimer with 30 and sets isBannerShow, Update shows the banner again when the timer reports
 * expiry while the flag is set, and HideBanner clears the flag. mSDK is assigned only in Start, so
 * forwarding works once Start has run.
 */
using UnityEngine;

public class SDKManager : MagicSingleton<SDKManager>
{
    private ISDK mSDK;

    private bool isBannerShow = false;
    private WTimer wTimer;
    protected SDKManager()
    {
    }

    void Start()
    {
        // Keeps the manager and its banner state across scene loads.
        GameObject.DontDestroyOnLoad(gameObject);
        
        // Built with -1 here. ShowBanner resets it to 30 before isBannerShow can be true, which is
        // the only time Update acts on it.
        wTimer = new WTimer(-1);
        mSDK = LorrofenSDK.Instance;
    }

    public void Update()
    {
        if (wTimer == null)
        {
            wTimer = new WTimer(30);
        }
        // Update calls IsExpired every frame, with isBannerShow as its argument. The banner is
        // shown again with gravity 1 and "main" only while the flag is set, and SetTimer is not
        // called here.
        if (wTimer.IsExpired(isBannerShow) && isBannerShow)
        {
            Debug.Log("----->SDKManager::Update[expired,show banner again]");
            mSDK.ShowBanner(1, "main");
        }
    }

    public void ShowBanner(int gravity, string eventType)
    {
        // Repeated calls while a banner is up are ignored, so the first gravity and eventType stay
        // in effect.
        if (isBannerShow)
        {
            return;
        }
        if (wTimer == null)
        {
            wTimer = new WTimer(30);
        }
        wTimer.SetTimer(30);
        mSDK.ShowBanner(gravity, eventType);
        isBannerShow = true;
    }

    public void HideBanner()
    {
        // The flag is cleared first so Update stops showing the banner again.
        isBannerShow = false;
        mSDK.HideBanner();
    }

    public void ShowVideo(string type)
    {
        mSDK.ShowVideo(type);
    }

    public void HideVideo()
    {
        mSDK.HideVideo();
    }

    public void ShowNative(int width, int height, int x, int y, string page)
    {
        Debug.Log("----->SDKManager::ShowNative,page is " + page);
        mSDK.ShowNative(width, height, x, y, page);
    }

    public void HideNative()
    {
        mSDK.HideNative();
    }

    public void ShowInterstitial(string type)
    {
        mSDK.ShowInterstitial(type);
    }

    public void ShowExit()
    {
        mSDK.ShowExit();
    }

    public void GotoMarket()
    {
        mSDK.GotoMarket();
    }

    public bool CanRate()
    {
        return mSDK.CanRate();
    }

    public void UseRedemptionCode(string redemptionCode)
    {
        mSDK.UseRedemptionCode(redemptionCode);
    }

    public void AddAction(string key, System.Action action)
    {
        mSDK.AddAction(key, action);
    }

    public bool HasRewardAd(string type)
    {
        return mSDK.HasRewardAd(type);
    }

    public void Pay(string productId)
    {
        mSDK.Pay(productId);
    }

    /// <summary>
    /// Level tracking, switches and pay checks reach the SDK only when it is a LorrofenSDK; otherwise
    /// they do nothing or return false.
    /// </summary>
    public void StartLevel(string level)
    {
        if (mSDK is LorrofenSDK)
        {
            LorrofenSDK tmpSdk = (LorrofenSDK)mSDK;
            tmpSdk.startLevel(level);
        }
    }

    public void FailLevel(string level)
    {
        if (mSDK is LorrofenSDK)
        {
            LorrofenSDK tmpSdk = (LorrofenSDK)mSDK;
            tmpSdk.failLevel(level);
        }
    }

    public void FinishLevel(string level)
    {
        if (mSDK is LorrofenSDK)
        {
            LorrofenSDK tmpSdk = (LorrofenSDK)mSDK;
            tmpSdk.finishLevel(level);
        }
    }


    public bool SwitchState(string switchType)
    {
        if (mSDK is LorrofenSDK)
        {
            LorrofenSDK tmpSdk = (LorrofenSDK)mSDK;
            return tmpSdk.SwitchState(switchType);
        }
        return false;
    }

    public bool ShowAdTip()
    {
        if (mSDK is LorrofenSDK)
        {
            LorrofenSDK tmpSdk = (LorrofenSDK)mSDK;
            return tmpSdk.ShowAdTip();
        }
        return false;
    }

    public void CheckPay()
    {
        if (mSDK is LorrofenSDK)
        {
            LorrofenSDK tmpSdk = (LorrofenSDK)mSDK;
            tmpSdk.CheckPay();
        }
    }
}
