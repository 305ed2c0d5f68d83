/*
 * Bridges Unity game code to Java methods on Android for ads, payments, level tracking, analytics
 * events and toasts, as the singleton behind ISDK, IAdSDK and IPaySDK. Awake runs only on Android:
 * it fetches the current activity and the application context, then registers an ICallBack built
 * around the LorrofenCallbackManager singleton, the same manager that AddAction fills. Most
 * methods forward by name to methods on that activity through SafeActivityCall. The rest call
 * static methods on the Java class fields through matching wrappers that skip the call when the
 * field is null. Off Android every call does nothing and queries return fixed defaults.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;

public class LorrofenSDK : MagicSingleton<LorrofenSDK>, ISDK, IAdSDK, IPaySDK
{
    /// <summary>
    /// Set only in Awake on Android. While it is null, every activity call below is skipped and
    /// typed queries return default, for example false from HasRewardAd or CanRate.
    /// </summary>
    private AndroidJavaObject activity;

    /// <summary>
    /// Java classes whose static methods the SafeCall, UmengSafeCall, UmengEventSafeCall,
    /// AdjustEvent and FacebookLikeSafeCall paths use; each path skips its call while its own field
    /// is null.
    /// </summary>
    private AndroidJavaClass sdkClass;
    private AndroidJavaClass umengClass;
    private AndroidJavaClass umengEventClass;
    private AndroidJavaClass adjustClass;
    private AndroidJavaClass facebookLikeClass;

    private Action videoAction;
    private Action rateAction;
    private Action failedAction;
    private Action giftAction;

    private int _nativeWidth;
    private int _nativeHeight;
    private int _nativeX;
    private int _nativeY;
    /// <summary>
    /// Carries the toast text from ShowAndroidToast to _showToast, because the runnable posted to
    /// the UI thread takes no arguments. A second call made before the first runnable runs replaces
    /// the text that both toasts show.
    /// </summary>
    private string _toastData;
    /// <summary>
    /// Application context taken in Awake and used to build toasts in _showToast.
    /// </summary>
    private AndroidJavaObject _context;

    void Awake()
    {
        // The activity must be fetched before SetAdCallBack, which goes through SafeActivityCall
        // and would be skipped while activity is still null.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            _context = activity.Call<AndroidJavaObject>("getApplicationContext");
            SetAdCallBack(new ICallBack(MagicSingleton<LorrofenCallbackManager>.Instance));

        }
    }

    /// <summary>
    /// Calls without extra arguments still arrive with an empty args array. args is null only when
    /// a caller passes (object[])null explicitly, as _HideNative does, and that selects the bare
    /// call.
    /// </summary>
    public void SafeActivityCall(string method, params object[] args)
    {
        if (activity != null)
        {
            if (args != null)
            {
                activity.Call(method, args);
            }
            else
            {
                activity.Call(method);
            }
        }
    }

    /// <summary>
    /// Returns the Java result converted to T, or default(T) when there is no activity, so a bool
    /// query yields false and a string query yields null.
    /// </summary>
    public T SafeActivityCall<T>(string method, params object[] args)
    {
        if (activity != null)
        {
            if (args != null)
            {
                return activity.Call<T>(method, args);
            }
            else
            {
                return activity.Call<T>(method);
            }
        }
        return default(T);
    }

    /// <summary>
    /// Hands r to the activity's runOnUiThread, so it runs later on the Android UI thread rather
    /// than on Unity's thread; Exit relies on this.
    /// </summary>
    public void RunOnUIThread(AndroidJavaRunnable r)
    {
        SafeActivityCall("runOnUiThread", r);
    }

    /// <summary>
    /// Static calls on sdkClass; the typed form below returns default(T) while sdkClass is null.
    /// </summary>
    void SafeCall(string method, params object[] args)
    {
        if (sdkClass != null)
        {
            sdkClass.CallStatic(method, args);
        }
    }

    T SafeCall<T>(string method, params object[] args)
    {
        if (sdkClass != null)
        {
            return sdkClass.CallStatic<T>(method, args);
        }
        return default(T);
    }

    public void ShowNative(int width, int height, int x, int y, string page)
    {
        Debug.Log("----->LorrofenSDK::showNative");
        SafeActivityCall("showNative", new object[]{width,height,x,y,page});
    }

    public void HideNative()
    {
        SafeActivityCall("hideNative");

    }
    
    /// <summary>
    /// Passing (object[])null takes the no-argument branch of SafeActivityCall, which makes the
    /// same hideNative call that HideNative makes.
    /// </summary>
    void _HideNative()
    {
        SafeActivityCall("hideNative", (object[])null);
    }

    /// <summary>
    /// Needs both the activity and sdkClass, and reports false if either is missing. The query
    /// always asks about the "main" placement.
    /// </summary>
    public bool HasVideo()
    {
        bool result = false;
        if (activity != null)
        {        
            result = SafeCall<bool>("hasVideo", "main");
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Returns an empty string when there is no activity, but null when the activity exists and
    /// sdkClass does not, because SafeCall then returns default(string).
    /// </summary>
    public string GetOnlineParam(string key)
    {
        if (activity != null)
        {
            return SafeCall<string>("getOnlineParam", key);
        }
        return string.Empty;
    }

    public bool HasTaskList()
    {
        if (activity != null)
        {
            return SafeCall<bool>("hasOffer", 0, true, null);
        }
        else
        {
            return false;
        }
    }
    public void ShowTaskOffer(string enterType)
    {
        if (activity != null)
        {
            Debug.Log("调用JAVA端API--ShowTaskOffer--enterType=" + enterType);
            SafeCall("showOffer", 0, enterType);
        }
    }
    public void StatisticalWindowEvent(string type)
    {
        if (activity != null)
        {
            Debug.Log("调用JAVA端API--statisticalWindowEvent--type=" + type);
            SafeCall("statisticalWindowEvent", type);
        }
    }

    /// <summary>
    /// Defaults to true when there is no activity, so off the device the check reads as on. The
    /// result is logged in red.
    /// </summary>
    public bool GetCheckCtrl()
    {
        bool result = true;
        if (activity != null)
        {
            result = SafeCall<bool>("getCheckCtrl");
        }
        
        Debug.Log("<color=red>getCheckCtrl = " + result + "</color>");
        return result;
    }

    /// <summary>
    /// Posts _Exit to the UI thread, where the activity is handed to the static exit method on
    /// sdkClass.
    /// </summary>
    public void Exit()
    {
        RunOnUIThread(_Exit);
    }
    
    void _Exit()
    {
        SafeCall("exit", activity);
    }
    // 统计事件
    public void AdjustEvent(string eventName)
    {
        // Wraps eventName in a new Adjust event object and tracks it. The success log only means
        // the call returned.
        if (adjustClass != null)
        {
            AndroidJavaObject jo = new AndroidJavaObject("com.adjust.sdk.AdjustEvent", eventName);
            //跟踪Adjust事件  
            adjustClass.CallStatic("trackEvent", jo);
            Debug.Log("Adjust统计事件ID ： " + eventName + " , 发送成功！");
        }
    }

    //友盟统计相关
    void UmengSafeCall(string method, params object[] args)
    {
        if (umengClass != null)
        {
            umengClass.CallStatic(method, args);
        }

    }

    T UmengSafeCall<T>(string method, params object[] args)
    {
        if (umengClass != null)
        {
            return umengClass.CallStatic<T>(method, args);
        }
        return default(T);
    }

    /// <summary>
    /// Logs, then calls the same Java startLevel method as StartLevel. finishLevel and failLevel
    /// pair with FinishLevel and FailLevel in the same way.
    /// </summary>
    public void startLevel(string EventId)
    {
        Debug.Log("<color=yellow>startLevel" + EventId + "</color>");
        SafeActivityCall("startLevel", EventId);
    }

    public void finishLevel(string EventId)
    {

        Debug.Log("<color=yellow>finishLevel" + EventId + "</color>");
        SafeActivityCall("finishLevel", EventId);
    }

    public void failLevel(string EventId)
    {
        Debug.Log("<color=yellow>failLevel" + EventId + " </color>");
        SafeActivityCall("failLevel", EventId);
    }



    //友盟统计支付数据
    public void UMAnalayzForPaySuccess(double money, string itemID, int number, double gameMoney, int source = 1)
    {
        // Passes the values in this order to the static pay method on umengClass; source defaults
        // to 1.
        Debug.Log("<color=yellow>money =" + money + ",itemID = " + itemID + ",number = " + number + ",gameMoney = " + gameMoney + ",source = " + source + " </color>");
        UmengSafeCall("pay", money, itemID, number, gameMoney, source);
    }

    //友盟事件统计
    void UmengEventSafeCall(string method, params object[] args)
    {
        if (umengEventClass != null)
        {
            umengEventClass.CallStatic(method, args);
        }

    }

    T UmengEventSafeCall<T>(string method, params object[] args)
    {
        if (umengEventClass != null)
        {
            return umengEventClass.CallStatic<T>(method, args);
        }
        return default(T);
    }
    /// <summary>
    /// Both onEvent overloads pass the activity as the first argument and are skipped without it or
    /// without umengEventClass.
    /// </summary>
    public void onEvent(string eventId, string param)
    {
        Debug.Log("<color=yellow>onEvent : " + eventId + "  |  " + param + "</color>");
        if (activity != null)
        {
            UmengEventSafeCall("onEvent", activity, eventId, param);
        }
    }

    public void onEvent(string eventId)
    {
        Debug.Log("<color=yellow>onEvent : " + eventId + "</color>");
        if (activity != null)
        {
            UmengEventSafeCall("onEvent", activity, eventId);
        }
    }




    //接入facebook
    void FacebookLikeSafeCall(string method, params object[] args)
    {
        if (facebookLikeClass != null)
        {
            facebookLikeClass.CallStatic(method, args);
        }
    }

    public void OpenFacebook(string url)
    {
        if (activity != null)
        {
            FacebookLikeSafeCall("openFacebook", activity, url);
        }
    }



//Android toast提示语
    public void ShowAndroidToast(string data)
    {
        // Needs both the activity and the context. Null or empty text becomes "error", so a toast
        // always has content. The text is stored before _showToast is posted to the UI thread.
        if (activity != null && _context != null)
        {
            if (string.IsNullOrEmpty(data))
            {
                _toastData = "error";
            }
            else
            {
                _toastData = data;
            }
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_showToast));
        }
    }

    /// <summary>
    /// Runs on the UI thread. The text is wrapped in a java.lang.String to match the CharSequence
    /// parameter of makeText, and the duration is read from Toast.LENGTH_SHORT.
    /// </summary>
    void _showToast()
    {
        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");  
        AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String",_toastData);
        AndroidJavaObject toast = Toast.CallStatic<AndroidJavaObject>("makeText", _context,javaString,Toast.GetStatic<int>("LENGTH_SHORT"));  
        toast.Call("show");  
    }

    public void ShowInterstitial(string type)
    {
        SafeActivityCall("showInterstitial", type);
    }

    public void ShowVideo(string type)
    {
        SafeActivityCall("showVideo", type);
    }

    public void HideVideo()
    {
        SafeActivityCall("hideVideo");
    }

    public void ShowBanner(int gravity, string eventType)
    {
        Debug.Log("----->lorrofen sdk showbanner Gravity : " + gravity);
        SafeActivityCall("showBanner", gravity, eventType);
    }

    public void HideBanner()
    {
        SafeActivityCall("hideBanner");
    }

    public void ShowExit()
    {
        SafeActivityCall("showExit");
    }

    public void GotoMarket()
    {
        SafeActivityCall("gotoMarket");
    }

    /// <summary>
    /// Awake calls this once with an ICallBack around the LorrofenCallbackManager singleton; on
    /// other platforms the registration is skipped.
    /// </summary>
    public void SetAdCallBack(ICallBack callback)
    {
        SafeActivityCall("setAdCallBack", callback);
    }

    public bool CanRate()
    {
        return SafeActivityCall<bool>("canRate");        

    }

    /// <summary>
    /// Stores action under key in the LorrofenCallbackManager singleton, the same instance Awake
    /// wrapped in the ad callback.
    /// </summary>
    public void AddAction(string key, Action action)
    {
        MagicSingleton<LorrofenCallbackManager>.Instance.AddAction(key,action);
    }

    public void StartLevel(string level)
    {
        SafeActivityCall("startLevel", level);
    }

    public void FailLevel(string level)
    {
        SafeActivityCall("failLevel", level);
    }

    public void FinishLevel(string level)
    {
        SafeActivityCall("finishLevel", level);
    }

    public void CheckPay()
    {
        Debug.Log("----->LorrofenSDK::checkPay()");
        SafeActivityCall("checkPay");
    }
        

    /// <summary>
    /// False when there is no activity, so callers off the device see no rewarded ad.
    /// </summary>
    public bool HasRewardAd(string type)
    {
        return SafeActivityCall<bool>("hasRewardAd", type);
    }

    public void Pay(string productId)
    {
        Debug.Log("----->LorrofenSDK::Pay,productId = " + productId);
        SafeActivityCall("pay", productId);
    }

    public void UseRedemptionCode(string redemptionCode)
    {
        SafeActivityCall("useRedemptionCode", redemptionCode);
    }

    /// <summary>
    /// False when there is no activity, so every switch reads as off.
    /// </summary>
    public bool SwitchState(string switchType)
    {
        return SafeActivityCall<bool>("switchState", switchType);
    }

    public bool ShowAdTip()
    {
        return SafeActivityCall<bool>("showAdTip");
    }
}
