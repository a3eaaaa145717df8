/*
 * Binds the page to a view model built with its navigation, then, each time the page appears, logs
 * an analytics event and has the view model recheck premium status.
 */
using ColorDetector.Models;
using ColorDetector.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WallpapersPage : ContentPage
    {
        WallpapersViewModel viewModel;
        public WallpapersPage()
        {
            InitializeComponent();
            // The same instance is kept in the field so OnAppearing can reach it.
            BindingContext = viewModel = new WallpapersViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            // The null-conditional call skips logging when no analytics service is set.
            Session.Instance.firebaseAnalyticsService?.LogEvent("WallpapersPage");
            viewModel.CheckIfPremium();
            base.OnAppearing();

        }
    }
}
