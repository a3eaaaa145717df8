/*
 * Sets up the app's root page. It registers MockDataStore with the dependency service, creates a
 * Session, and wraps an AppShell in a navigation page with a fixed bar colour and white text. On
 * iOS the bar is made translucent.
 */
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ColorDetector.Services;
using ColorDetector.Models;

namespace ColorDetector
{
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            InitializeComponent();
            DependencyService.Register<MockDataStore>();

            // The new object is not stored here. Other classes reach shared state through
            // Session.Instance.
            new Session();

            var nav = new Xamarin.Forms.NavigationPage(new AppShell());
            nav.BarBackgroundColor = Color.FromRgb(94, 100, 68);
            nav.BarTextColor = Color.White;

            if (Device.OS == TargetPlatform.iOS)
            {
                nav.On<Xamarin.Forms.PlatformConfiguration.iOS>().EnableTranslucentNavigationBar();
            }
            
            MainPage = nav;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
