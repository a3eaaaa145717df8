/*
 * Binds the page to a view model built from its navigation and re-runs CheckIfPremium on it
 * whenever the page appears.
 */
using ColorDetector.Services;
using ColorDetector.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomFilterPage : ContentPage
    {
        private readonly CustomFilterViewModel customFilterViewModel;

        public CustomFilterPage()
        {
            InitializeComponent();
            BindingContext = customFilterViewModel = new CustomFilterViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            // This runs on every appearance, so returning from a pushed page repeats the check.
            customFilterViewModel.CheckIfPremium();
            base.OnAppearing();
        }
    }
}
