/*
 * Bridges Unity to the Java MSDK ad SDK on Android. Awake looks up the current activity, its
 * application context and the MSDK class. Each public action checks the activity, then posts a
 * private underscore method to the Java UI thread with runOnUiThread, and that method calls a
 * static MSDK method through SafeCall. Queries such as HasVideo call MSDK directly on the calling
 * thread. Off Android the activity stays null, so actions do nothing and queries return false, an
 * empty string, or true for GetCheckCtrl. Arguments the UI-thread code needs, such as the native
 * ad rectangle and the toast text, are first stored in fields, because the runnables take no
 * parameters.
 */
using System;
using UnityEngine;

public class MagicSdk : MagicSingleton<MagicSdk>
{

    /// <summary>
    /// sdkClass is set in Awake on Android; the other class handles are never set, so their SafeCall
    /// variants stay no-ops.
    /// </summary>
    private AndroidJavaObject activity;
    private AndroidJavaClass sdkClass;
    private AndroidJavaClass umengClass;
    private AndroidJavaClass umengEventClass;
    private AndroidJavaClass facebookLikeClass;

    /// <summary>
    /// Written by ShowNative and read later by _ShowNative on the UI thread. A second ShowNative
    /// before the first runnable executes overwrites these values.
    /// </summary>
    private int _nativeWidth;
    private int _nativeHeight;
    private int _nativeX;
    private int _nativeY;

    /// <summary>
    /// Holds the toast text between ShowAndroidToast and _showToast, in the same way as the native
    /// fields.
    /// </summary>
    private string _toastData;
    private AndroidJavaObject _context;
    void Awake()
    {
        // On any other platform activity, _context and sdkClass stay null, which turns every
        // public method into a no-op or a default result.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            //获取 Context 
            activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // The application context, not the activity, is kept for Toast.makeText.
            _context = activity.Call<AndroidJavaObject>("getApplicationContext");
            sdkClass = new AndroidJavaClass("magic.android.sdk.MSDK");
        }
    }

    /// <summary>
    /// Calls a static MSDK method only when the class was loaded; otherwise it does nothing. The
    /// variadic args become the Java call's arguments in order.
    /// </summary>
    private void SafeCall(string method, params object[] args)
    {
        if (sdkClass != null)
        {
            sdkClass.CallStatic(method, args);
        }
    }

    /// <summary>
    /// Returns default(T) when the class is missing: false for bool and null for string.
    /// </summary>
    private T SafeCall<T>(string method, params object[] args)
    {
        if (sdkClass != null)
        {
            return sdkClass.CallStatic<T>(method, args);
        }
        return default(T);
    }

    public void InitSDKOnCreate()
    {
        if (activity != null)
        {
            // Android UI and ad views must be touched on the main thread, so the work is wrapped
            // in an AndroidJavaRunnable and posted there.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_InitSDKOnCreate));
        }
    }

    private void _InitSDKOnCreate()
    {
        SafeCall("onCreate", activity);
    }

    public void ShowExit()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowExit));
        }
    }

    private void _ShowExit()
    {
        // A new MSDKExitListener Java object is created on each call.
        SafeCall("showExit", activity, new AndroidJavaObject("magic.android.sdk.MSDKExitListener"));
    }

    public void ShowInterstitial()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitial));
        }
    }

    private void _ShowInterstitial()
    {
        SafeCall("showInterstitial", "main");
    }

    /// <summary>
    /// Type 1 and type 2 choose the variants that pass true and an index. Any other value falls
    /// back to the plain "main" interstitial.
    /// </summary>
    public void ShowInterstitial(int type)
    {
        if (activity != null)
        {
            if (type == 1)
            {
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitialFirst));
            }
            else if (type == 2)
            {
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitialSecond));
            }
            else
            {
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitial));
            }
        }
    }

    private void _ShowInterstitialFirst()
    {
        SafeCall("showInterstitial", true, 1, "main");
    }

    private void _ShowInterstitialSecond()
    {
        SafeCall("showInterstitial", true, 2, "main");
    }

    public void BeginShowInterstitial()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_BeginShowInterstitial));
        }
    }

    private void _BeginShowInterstitial()
    {
        // Uses the "home" placement, where the other interstitial calls use "main".
        SafeCall("showInterstitial", "home");
    }


    public void SetHomeShowInterstitial(bool type)
    {
        if (activity != null)
        {
            if (type)
            {
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_SetHomeShowInterstitialOn));
            }
            else
            {
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_SetHomeShowInterstitialOff));
            }
        }
    }

    private void _SetHomeShowInterstitialOn()
    {
        SafeCall("setHomeShowInterstitial", true);
    }

    private void _SetHomeShowInterstitialOff()
    {
        SafeCall("setHomeShowInterstitial", false);
    }


    /// <summary>
    /// The rectangle is stored for the UI-thread call. The page argument is not stored, so
    /// _ShowNative always sends "main".
    /// </summary>
    public void ShowNative(int width, int height, int x, int y, string page)
    {
        _nativeWidth = width;
        _nativeHeight = height;
        _nativeX = x;
        _nativeY = y;

        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowNative));
        }
    }

    private void _ShowNative()
    {
        SafeCall("showNative", activity, _nativeWidth, _nativeHeight, _nativeX, _nativeY, "main");
    }

    public void HideNative()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_HideNative));
        }
    }

    private void _HideNative()
    {
        SafeCall("hideNative", activity);
    }

    public void ShowBanner()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowBanner));
        }
    }

    private void _ShowBanner()
    {
        SafeCall("showBanner", activity);
    }

    public void ShowBannerTop()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowBannerTop));
        }
    }

    private void _ShowBannerTop()
    {
        // Same call as _ShowBanner with an extra integer argument, 48.
        SafeCall("showBanner", activity, 48);
    }


    public void HideBanner()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_HideBanner));
        }
    }

    private void _HideBanner()
    {
        SafeCall("hideBanner", activity);
    }

    public void ShowVideo()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowVideo));
        }
    }

    private void _ShowVideo()
    {
        SafeCall("showVideo", "main");
    }

    /// <summary>
    /// Runs synchronously on the calling thread, not through runOnUiThread. The else branch only
    /// restates the false default.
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
    /// Returns string.Empty off Android. On Android the Java result is returned as it is and may be
    /// null.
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
            // The null ends up as a Java null third argument in the params array.
            return SafeCall<bool>("hasOffer", 0, true, null);
        }

        return false;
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
    /// Unlike the other queries, the default here is true, so off Android this reports true. The
    /// result is logged in red rich text.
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

    public void Exit()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_Exit));
        }
    }

    private void _Exit()
    {
        SafeCall("exit", activity);
    }

/////**********umeng 数据统计*********
        private void UmengSafeCall(string method, params object[] args)
        {
            if (umengClass != null)
            {
                umengClass.CallStatic(method, args);
            }
        }

        private T UmengSafeCall<T>(string method, params object[] args)
        {
            if (umengClass != null)
                return umengClass.CallStatic<T>(method, args);
            return default(T);
        }


        /// <summary>
        /// Level tracking only logs in yellow and forwards through UmengSafeCall, which does
        /// nothing while umengClass is null.
        /// </summary>
        public void startLevel(string EventId)
        {
            Debug.Log("<color=yellow>startLevel" + EventId + "</color>");
            UmengSafeCall("startLevel", EventId);
        } 
        public void finishLevel(string EventId)
        {
            Debug.Log("<color=yellow>finishLevel" + EventId + "</color>");
            UmengSafeCall("finishLevel", EventId);
        }
        public void failLevel(string EventId)
        {
            Debug.Log("<color=yellow>failLevel" + EventId + " </color>");
            UmengSafeCall("failLevel", EventId);
        }


        /// <summary>
        /// source defaults to 1 and is forwarded with the other pay fields to the "pay" method.
        /// </summary>
        public void UMAnalayzForPaySuccess(double money, string itemID, int number, double gameMoney, int source = 1)
        {
            Debug.Log("<color=yellow>money =" + money + ",itemID = " + itemID + ",number = " + number + ",gameMoney = " + gameMoney + ",source = " + source + " </color>");
            UmengSafeCall("pay", money, itemID, number, gameMoney, source);
        }

        public void UMSetPlayerLevel(int level)//当前关卡等级）
        {
            Debug.Log("<color=yellow>setplayerlevel = " + level + " </color>");
            UmengSafeCall("setPlayerLevel", level);
        }

        public void UMUse(string item, int amount, double price)
        {
            UmengSafeCall("use", item, amount, price);
        }


    ///********umengEvent*********
       
        private void UmengEventSafeCall(string method, params object[] args)
        {
            if (umengEventClass != null)
            {
                umengEventClass.CallStatic(method, args);
            }
        }

        private T UmengEventSafeCall<T>(string method, params object[] args)
        {
            if (umengEventClass != null)
                return umengEventClass.CallStatic<T>(method, args);
            return default(T);
        }

        /// <summary>
        /// Both event overloads need the activity and pass it as the first Java argument, ahead of
        /// the event id.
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

    /********** FacebookLike *********/

        private void FacebookLikeSafeCall(string method,params object[] args)
        {
            if(facebookLikeClass !=null)
            {
                facebookLikeClass.CallStatic(method, args);
            }
        }

        /// <summary>
        /// url is forwarded with the activity only when the Facebook class handle is set.
        /// </summary>
        public void OpenFacebook(string url)
        {
            if(activity != null)
            {
                FacebookLikeSafeCall("openFacebook", activity, url);
            }
        }
    /***********************android show toast*/
        public void ShowAndroidToast(string data)
        {
            // Requires both the activity and the context. Null or empty text is replaced by
            // "error" so the toast always has content.
            if (activity != null && _context!=null)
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
        /// Runs on the UI thread. It wraps the text in a java.lang.String, reads LENGTH_SHORT from
        /// the Java Toast class, and shows the toast.
        /// </summary>
        private void _showToast()
        {
            AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
            AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", _toastData);
            AndroidJavaObject toast = Toast.CallStatic<AndroidJavaObject>("makeText", _context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"));
            toast.Call("show");
        }
}
