/*
 * Shows a page bound to a SavedColorsViewModel it creates itself, and on each appearance logs an
 * analytics event and has the view model recheck premium status and refresh its color lists.
 */
using ColorDetector.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedColorsPage : ContentPage
    {
        private readonly SavedColorsViewModel viewModel;

        public SavedColorsPage()
        {
            InitializeComponent();
            // The field and BindingContext share one instance, so the refresh and premium calls
            // update what the page displays.
            this.BindingContext = viewModel = new SavedColorsViewModel();
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            viewModel.RefreshColorLists();
        }

        protected override void OnAppearing()
        {
            // The null-conditional skips logging when no analytics service is set.
            Models.Session.Instance.firebaseAnalyticsService?.LogEvent("SavedColorsPage");
            viewModel.CheckIfPremium();
            base.OnAppearing();
        }
    }
}
