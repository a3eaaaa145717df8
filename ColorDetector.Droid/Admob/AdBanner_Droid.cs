/*
 * Renders the shared AdBanner view as a native AdMob banner on Android. When the renderer first
 * gets an element, it builds one AdView that is sized as an anchored adaptive banner across the
 * full screen width. It picks the ad unit from the element's Id, starts loading an ad and installs
 * the view as the native control. It then copies the banner height back to the element so the
 * Forms layout reserves room for it.
 */
using Android.Content;

using ColorDetector.Admob;

using Xamarin.Forms.Platform.Android;

namespace ColorDetector.Droid.Admob
{
    public class AdBanner_Droid : ViewRenderer
    {
        Android.Gms.Ads.AdView adView;
        Context context;
        public AdBanner_Droid(Context context) : base(context)
        {
            this.context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            // The banner is built only on first attach and only while no ad view exists, so later
            // element changes never create a second banner.
            if (e.OldElement == null && adView == null)
            {

                adView = new Android.Gms.Ads.AdView(Context);
                //set size for adView
                adView.AdSize = getAdSize();

                //change admob id for banner
                switch ((Element as AdBanner).Id)
                {
                    case "0":
                        adView.AdUnitId = "ca-app-pub-0000000000000000/0000000001";
                        break;
                    case "2":
                        adView.AdUnitId = "ca-app-pub-0000000000000000/0000000002";
                        break;
                    case "3":
                        adView.AdUnitId = "ca-app-pub-0000000000000000/0000000003";
                        break;
                    case "4":
                        adView.AdUnitId = "ca-app-pub-0000000000000000/0000000004";
                        break;
                    case "5":
                        adView.AdUnitId = "ca-app-pub-0000000000000000/0000000005";
                        break;
                    case "6":
                        adView.AdUnitId = "ca-app-pub-0000000000000000/0000000006";
                        break;
                    default:
                        adView.AdUnitId = "ca-app-pub-0000000000000000/0000000001";
                        break;

                }

                var requestbuilder = new Android.Gms.Ads.AdRequest.Builder();

                adView.LoadAd(requestbuilder.Build());

                SetNativeControl(adView);

                (Element as AdBanner).HeightRequest = adView.AdSize.Height;
            }
        }

        /// <summary>
        /// Converts the screen width from pixels to density-independent units and truncates it:
        /// 1080 px at density 2.75 gives 392.7, which becomes 392. The adaptive size for that width
        /// and the current orientation sets the banner height.
        /// </summary>
        protected Android.Gms.Ads.AdSize getAdSize()
        {
            var window = context.GetActivity().WindowManager;
            var display = window.DefaultDisplay;
            var outMetrics = new Android.Util.DisplayMetrics();
            display.GetMetrics(outMetrics);

            float widthPixels = outMetrics.WidthPixels;
            float density = outMetrics.Density;
            int adWidth = (int)(widthPixels / density);

            return Android.Gms.Ads.AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(context, adWidth);
        }
    }
}
