// Stand-in for the Android device and its SDK (activity, ads, payment, redemption, rating, switches, online parameters, toast, exit),
// reached through the bridge in Android.cs. It answers through the callback proxy the game registers (setAdCallBack), a frame later.
// Settings (canRate, checkCtrl, showAdTip, switches, onlineParams): JSON file from STANDIN_DEVICE_SETTINGS, else stubs/device.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        class Settings
        {
            public bool canRate, checkCtrl, showAdTip;
            public Dictionary<string, bool> switches = new Dictionary<string, bool>();
            public Dictionary<string, string> onlineParams = new Dictionary<string, string>();
        }

        const int VideoRewarded = 5, PayDone = 2001, GotoMarketDone = 11, PayFailed = 1001, CodeRefused = 1003;
        static readonly AndroidJavaObject Activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        static readonly AndroidJavaObject Context = new AndroidJavaObject("android.app.Application");
        static readonly string[] RecordedOnly = { "onCreate", "setHomeShowInterstitial", "startLevel", "finishLevel", "failLevel", "onEvent",
            "setPlayerLevel", "use", "trackEvent", "statisticalWindowEvent", "showOffer", "checkPay", "hideVideo" };

        /// <summary>What the game asked of the SDK, for tests: every call, then the requests by kind.</summary>
        public static readonly List<string> Calls = new List<string>(), Videos = new List<string>(), Interstitials = new List<string>(),
            Natives = new List<string>(), Payments = new List<string>(), RedemptionCodes = new List<string>(),
            Toasts = new List<string>();
        public static bool BannerShown { get; private set; }

        static bool _pays;
        static AndroidJavaProxy _callback;
        static readonly List<Action> _answers = new List<Action>();
        static Settings _settings;
        static string _settingsPath;
        static DateTime _settingsTime;

        static AndroidDevice() { Engine.OnUpdate += Deliver; }

        /// <summary>Only a test's own call lets the next payments succeed; no setting, variable or start reaches it.</summary>
        public static void PayNextPayments(bool pay) { _pays = pay; }

        static readonly string DefaultSettings = Application.FindUp("stubs/device.json");

        static Settings Current
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("STANDIN_DEVICE_SETTINGS");
                if (string.IsNullOrEmpty(path)) path = DefaultSettings;
                DateTime time = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (_settings == null || path != _settingsPath || time != _settingsTime)
                {
                    _settings = (time == DateTime.MinValue ? null : JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path))) ?? new Settings();
                    _settingsPath = path;
                    _settingsTime = time;
                }
                return _settings;
            }
        }

        static void Deliver()
        {
            List<Action> now = _answers.ToList();
            _answers.Clear();
            foreach (Action a in now)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Answer(string method, int code, string msg)
        {
            AndroidJavaProxy cb = _callback;
            if (cb != null) _answers.Add(() => cb.Invoke(method, new object[] { code, msg }));
        }

        static string Text(object o)
        {
            AndroidJavaObject j = o as AndroidJavaObject;
            return o == null ? "null" : j == null ? o.ToString() : j.className == "java.lang.String" ? (string)j.ctorArgs[0] : j.className;
        }

        static string Request(object[] args) { return string.Join(",", args.Where(a => !(a is AndroidJavaObject)).Select(Text)); }

        internal static object GetStatic(string cls, string field)
        {
            if (cls == "com.unity3d.player.UnityPlayer" && field == "currentActivity") return Activity;
            if (cls == "android.widget.Toast" && (field == "LENGTH_SHORT" || field == "LENGTH_LONG")) return field == "LENGTH_SHORT" ? 0 : 1;
            // An unknown static field throws MissingFieldException here, whereas Unity reports a
            // failed Java field lookup as an AndroidJavaException.
            throw new MissingFieldException("java.lang.NoSuchFieldError: " + cls + "." + field);
        }

        internal static object CallStatic(string cls, string method, object[] args)
        {
            // Only the text is kept: the context and the duration given to Android's
            // Toast.makeText are dropped, so a long toast and a short one are recorded alike.
            if (cls == "android.widget.Toast" && method == "makeText") return new AndroidJavaObject("android.widget.Toast", Text(args[1]));
            return Sdk(method, args);
        }

        internal static object Call(AndroidJavaObject obj, string method, object[] args)
        {
            if (obj.className == "android.widget.Toast" && method == "show")
            {
                Toasts.Add((string)obj.ctorArgs[0]);
                Console.WriteLine("[Toast] " + obj.ctorArgs[0]);
                return null;
            }
            // Any method on an object other than the activity or a toast throws, even one the
            // named Java class has, because no Java object stands behind it.
            if (obj != Activity) throw new MissingMethodException("java.lang.NoSuchMethodError: " + obj.className + "." + method);
            if (method == "getApplicationContext") return Context;
            // The runnable runs at once on the calling thread, whereas Android's runOnUiThread
            // posts it to the UI thread when the caller is another thread, as Unity's game thread
            // is.
            if (method == "runOnUiThread") { ((AndroidJavaRunnable)args[0])(); return null; }
            return Sdk(method, args);
        }

        static object Sdk(string method, object[] args)
        {
            Calls.Add(method + "(" + string.Join(", ", args.Select(Text)) + ")");
            string request = Request(args);
            switch (method)
            {
                case "setAdCallBack": _callback = (AndroidJavaProxy)args[0]; return null;
                case "hasRewardAd": case "hasVideo": return true;
                case "showVideo":
                    Videos.Add(request);
                    Console.WriteLine("[Device] rewarded video shown and watched: " + request);
                    Answer("onSuccess", VideoRewarded, request);
                    return null;
                case "showInterstitial": Interstitials.Add(request); Console.WriteLine("[Device] interstitial: " + request); return null;
                case "showBanner": BannerShown = true; return null;
                case "hideBanner": BannerShown = false; return null;
                case "showNative": Natives.Add(request); return null;
                case "hideNative": return null;
                case "pay":
                    if (args.Length != 1) return null;
                    Payments.Add(request);
                    Console.WriteLine("[Device] payment " + request + (_pays ? ": paid" : ": not paid"));
                    if (_pays) Answer("onSuccess", PayDone, request); else Answer("onFailed", PayFailed, "payment not completed");
                    return null;
                case "useRedemptionCode":
                    RedemptionCodes.Add(request);
                    Console.WriteLine("[Device] redemption code refused: " + request);
                    Answer("onFailed", CodeRefused, "invalid code");
                    return null;
                case "gotoMarket":
                    Application.OpenURL("market://details?id=" + Application.identifier);
                    Answer("onSuccess", GotoMarketDone, "");
                    return null;
                case "openFacebook": Application.OpenURL(Text(args[1])); return null;
                case "showExit":
                    Console.WriteLine("[Device] exit dialog: exit chosen");
                    AndroidJavaProxy listener = args.OfType<AndroidJavaProxy>().FirstOrDefault();
                    if (listener != null) listener.Invoke("onExit", new object[0]); else Exit();
                    return null;
                case "exit": Exit(); return null;
                case "canRate": return Current.canRate;
                case "getCheckCtrl": return Current.checkCtrl;
                case "showAdTip": return Current.showAdTip;
                case "switchState": bool on; return Current.switches.TryGetValue(Text(args[0]), out on) && on;
                case "getOnlineParam": string value; return Current.onlineParams.TryGetValue(Text(args[0]), out value) ? value : "";
                case "hasOffer": return false;
            }
            if (RecordedOnly.Contains(method)) return null;
            throw new MissingMethodException("java.lang.NoSuchMethodError: " + method);
        }

        static void Exit()
        {
            Console.WriteLine("[Device] exit");
            Application.Quit();
        }
    }
}
