// Stand-in for Google's mobile ads (Android.Gms.Ads), which can't be had here. Every ad is blank:
// a load succeeds at once and is reported through the real callbacks, and showing an app-open ad
// prints it, reports it shown and then dismissed, as a user closing it would.
using System;
using Android.Content;

namespace Android.Gms.Ads
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdError
    {
        public AdError(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }
        public string Message { get; }
    }

    public class AdSize
    {
        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>An anchored adaptive banner: the given width, and a height of 15% of it kept between 50 and 90 dp.</summary>
        public static AdSize GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context context, int width)
        {
            return new AdSize(width, Math.Min(90, Math.Max(50, width * 15 / 100)));
        }
    }

    public class AdView : Android.Views.View
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine($"[ad] banner {AdUnitId} loaded ({AdSize.Width}x{AdSize.Height} dp)");
        }
    }

    public abstract class FullScreenContentCallback
    {
        public virtual void OnAdDismissedFullScreenContent()
        {
        }

        public virtual void OnAdFailedToShowFullScreenContent(AdError adError)
        {
        }

        public virtual void OnAdShowedFullScreenContent()
        {
        }
    }
}

namespace Android.Gms.Ads.AppOpen
{
    public class AppOpenAd
    {
        public const int AppOpenAdOrientationPortrait = 1;

        readonly string adUnitId;

        AppOpenAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public abstract class AppOpenAdLoadCallback
        {
            public virtual void OnAppOpenAdLoaded(AppOpenAd appOpenAd)
            {
            }

            public virtual void OnAppOpenAdFailedToLoad(AdError error)
            {
            }
        }

        public static void Load(Context context, string adUnitId, AdRequest request, int orientation, AppOpenAdLoadCallback loadCallback)
        {
            Console.WriteLine($"[ad] app-open {adUnitId} loaded");
            loadCallback.OnAppOpenAdLoaded(new AppOpenAd(adUnitId));
        }

        public void Show(Android.App.Activity activity, FullScreenContentCallback callback)
        {
            Console.WriteLine($"[ad] app-open {adUnitId} shown");
            callback.OnAdShowedFullScreenContent();
            callback.OnAdDismissedFullScreenContent();
        }
    }
}
