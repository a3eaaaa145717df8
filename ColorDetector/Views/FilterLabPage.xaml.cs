/*
 * Binds the page to a view model built from navigation, two XAML canvases and the caller's
 * callback, calls CheckIfPremium on appearing, and sends the back button to the cancel command.
 */
using System;
using ColorDetector.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterLabPage : ContentPage
    {

        private readonly FilterLabViewModel filterLabViewModel;

        public FilterLabPage(Action<bool> action)
        {
            InitializeComponent();
            BindingContext = filterLabViewModel = new FilterLabViewModel(Navigation, sKCanvasViewOriginal, sKCanvasView, action);
        }

        protected override void OnAppearing()
        {
            filterLabViewModel.CheckIfPremium();
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            filterLabViewModel.CancelCommand.Execute(null);
            // Returning true stops the default pop, so leaving the page is left to the cancel
            // command.
            return true;
        }


    }
}
