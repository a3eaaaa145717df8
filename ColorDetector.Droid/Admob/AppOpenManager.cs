/*
 * Loads and shows one app-open ad at a time for a single activity. fetchAd requests an ad only
 * when none is cached and passes this object as the load callback, so OnAppOpenAdLoaded later
 * stores the result. ShowAdIfAvailable shows the cached ad unless one is already on screen, and
 * otherwise starts a fetch. A CustomFullScreenContentCallback follows the ad while it is on
 * screen: dismissal or a failure to show drops the used ad and fetches the next one.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.AppOpen;
using Xamarin.Forms.Platform.Android;

namespace ColorDetector.Droid.Admob
{
    public class AppOpenManager : AppOpenAd.AppOpenAdLoadCallback
    {

        /// <summary>
        /// This is static, so every manager shares it. It is set when an ad appears and cleared on
        /// dismissal.
        /// </summary>
        private static bool isShowingAd = false;

        private static string AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000007";
        private AppOpenAd appOpenAd = null;
        FormsAppCompatActivity activity;

        public class CustomFullScreenContentCallback : FullScreenContentCallback
        {
            AppOpenManager appOpenManager;
            public CustomFullScreenContentCallback(AppOpenManager appOpenManager)
            {
                this.appOpenManager = appOpenManager;
            }
            public override void OnAdDismissedFullScreenContent()
            {
                appOpenManager.appOpenAd = null;
                isShowingAd = false;
                appOpenManager.fetchAd();
            }

            /// <summary>
            /// isShowingAd is left alone here because it only turns true once an ad has actually
            /// shown.
            /// </summary>
            public override void OnAdFailedToShowFullScreenContent(AdError adError)
            {
                appOpenManager.appOpenAd = null;
                appOpenManager.fetchAd();
            }

            public override void OnAdShowedFullScreenContent()
            {
                isShowingAd = true;
            }
        }

        public AppOpenManager(FormsAppCompatActivity activity)
        {
            this.activity = activity;

        }

        public void fetchAd()
        {
            // Have unused ad, no need to fetch another.
            if (isAdAvailable())
            {
                return;
            }

            AdRequest request = getAdRequest();
            // Loads in portrait only. The result arrives later in OnAppOpenAdLoaded, so
            // isAdAvailable stays false until then.
            AppOpenAd.Load(activity, AD_UNIT_ID, request, AppOpenAd.AppOpenAdOrientationPortrait, this);
        }

        private AdRequest getAdRequest()
        {
            return new AdRequest.Builder().Build();
        }

        /**
         * Returns true if ad is available.
         *
         * @param None
         * @return isAdAvailable true if ad is available.
         */
        public bool isAdAvailable()
        {
            return appOpenAd != null;
        }
        public void ShowAdIfAvailable()
        {
            if (!isShowingAd && isAdAvailable())
            {

                FullScreenContentCallback fullScreenContentCallback = new CustomFullScreenContentCallback(this);

                appOpenAd.Show(activity, fullScreenContentCallback);
            }
            else
            {
                // Reached while an ad is on screen or when none is cached, and fetchAd returns at
                // once if one is cached.
                fetchAd();
            }
  
        }

        public override void OnAppOpenAdLoaded(AppOpenAd appOpenAd)
        {
            this.appOpenAd = appOpenAd;
        }
    }
}
