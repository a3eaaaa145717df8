/*
 * Android entry activity: OnCreate sets up Essentials and Forms, registers the Firebase analytics
 * and photo-library services, loads App, and creates an AppOpenManager whose ShowAdIfAvailable
 * runs then and on each OnResume. OnResume relies on OnCreate having already set that field, which
 * Android's order of create before resume provides.
 */
using Android.App;
using Android.OS;
using ColorDetector.Droid.Admob;
using ColorDetector.Droid.Firebase;
using ColorDetector.Firebase;
using ColorDetector.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ColorDetector.Admob.AdBanner), typeof(AdBanner_Droid))]

namespace ColorDetector.Droid
{
    [Activity(Label = "ColorDetector", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        AppOpenManager appOpenManager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Registered before LoadApplication, so the App built there can already resolve these
            // services.
            DependencyService.Register<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
            DependencyService.Register<IPhotoLibrary, PhotoLibrary>();

            LoadApplication(new App());

            appOpenManager = new AppOpenManager(this);
            appOpenManager.ShowAdIfAvailable();
        }

        protected override void OnResume()
        {
            base.OnResume();
            appOpenManager.ShowAdIfAvailable();
        }
    }
}
