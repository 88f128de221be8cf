// Stand-ins for the SDKs the app calls (Facebook's Audience Network, Adjust, Xamarin.Essentials): only what the
// app calls. Ads and Adjust are not rebuilt: they record what they are asked, so the device can show it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Facebook.Ads
{
    public interface IAd { }

    public class AdError { }

    public interface IInterstitialAdListener
    {
        void OnAdLoaded(IAd p0);
    }

    public static class AudienceNetworkAds
    {
        public static void Initialize(Context context) { }
    }

    public class AdSize
    {
        public static readonly AdSize BannerHeight50 = new AdSize();
    }

    public class AdView : Android.Views.View
    {
        public bool Loaded;

        public AdView(Context context, string placementId, AdSize adSize) { }

        public void LoadAd() => Loaded = true;

        public void Destroy() => Loaded = false;
    }

    /// <summary>Loads a moment later on another thread, then tells the listener set by then, on the main thread.</summary>
    public class InterstitialAd : IAd
    {
        public static int Shown;
        IInterstitialAdListener listener;

        public InterstitialAd(Context context, string placementId) { }

        public void SetAdListener(IInterstitialAdListener adListener) => listener = adListener;

        public void LoadAd() => Task.Delay(200).ContinueWith(_ => Android.App.Host.Run(() => listener?.OnAdLoaded(this)));

        public void Show() => Shown++;

        /// <summary>A destroyed ad tells its listener nothing more.</summary>
        public void Destroy() => listener = null;
    }
}

namespace Com.Adjust.Sdk
{
    public enum LogLevel { Verbose }

    public class AdjustAttribution { }
    public class AdjustSessionFailure { }
    public class AdjustSessionSuccess { }
    public class AdjustEventFailure { }
    public class AdjustEventSuccess { }

    public interface IOnAttributionChangedListener { }
    public interface IOnSessionTrackingFailedListener { }
    public interface IOnSessionTrackingSucceededListener { }
    public interface IOnEventTrackingFailedListener { }
    public interface IOnEventTrackingSucceededListener { }

    public interface IOnDeeplinkResponseListener
    {
        bool LaunchReceivedDeeplink(Android.Net.Uri deeplink);
    }

    public class AdjustConfig
    {
        public IOnDeeplinkResponseListener DeeplinkListener;

        public AdjustConfig(Context context, string appToken, string environment) { }

        public void SetLogLevel(LogLevel logLevel) { }

        public void SetSendInBackground(bool sendInBackground) { }

        public void SetOnDeeplinkResponseListener(IOnDeeplinkResponseListener onDeeplinkResponseListener) => DeeplinkListener = onDeeplinkResponseListener;
    }

    public static class Adjust
    {
        static AdjustConfig config;
        public static string Adid;
        public static int Resumes, Pauses;

        public static void OnCreate(AdjustConfig adjustConfig)
        {
            config = adjustConfig;
            Adid ??= Guid.NewGuid().ToString("N");
        }

        public static void OnResume() => Resumes++;

        public static void OnPause() => Pauses++;

        /// <summary>The device's side: a deferred deep link arrives and goes to the config's listener.</summary>
        public static bool ReceiveDeferredDeeplink(string url) => config.DeeplinkListener.LaunchReceivedDeeplink(Android.Net.Uri.Parse(url));
    }
}

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName { get; internal set; }
    }

    /// <summary>Kept as key=value lines in a file beside the app, so they outlast a launch.</summary>
    public static class Preferences
    {
        public static readonly string File = Path.Combine(AppContext.BaseDirectory, "preferences");

        static Dictionary<string, string> Read() => System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static string Get(string key, string defaultValue) => Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, string value)
        {
            var all = Read();
            if (value == null)
                all.Remove(key);
            else
                all[key] = value;
            System.IO.File.WriteAllLines(File, all.Select(p => p.Key + "=" + p.Value));
        }
    }
}
