/// <summary>
/// Callback and ad contracts; IAdSDK extends IPaySDK, so an implementer must also provide Pay and
/// UseRedemptionCode. Each callback method takes an integer code and a message.
/// </summary>
public interface IAdCallback
{
    void OnFaild(int errCode, string msg);

    void OnSuccess(int resultCode, string msg);

    void OnMessage(int code, string msg);
}

public interface IAdSDK : IPaySDK
{
    void ShowBanner(int gravity, string eventType);
    void HideBanner();
    void ShowVideo(string type);
    void HideVideo();

    void ShowNative(int width, int height, int x, int y, string page);
    void HideNative();
    void ShowInterstitial(string type);
    void ShowExit();
    void GotoMarket();
    /// <summary>
    /// Takes ICallBack, a different type from IAdCallback above.
    /// </summary>
    void SetAdCallBack(ICallBack callback);
    bool CanRate();
    void AddAction(string key, System.Action action);
    bool HasRewardAd(string type);
}
