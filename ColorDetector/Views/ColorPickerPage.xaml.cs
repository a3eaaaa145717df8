/*
 * Binds the page to a view model built from an optional starting color, logs an analytics event
 * and rechecks premium status on each appearance, and pops itself off the modal stack from a
 * button.
 */
using System;
using ColorDetector.Models;
using ColorDetector.ViewModels;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPickerPage : ContentPage
    {
        ColorPickerViewModel viewModel;

        public ColorPickerPage() : this(selectedColor: null) {

        }

        public ColorPickerPage(NamedColor selectedColor)
        {
            InitializeComponent();
            // The field keeps the view model so OnAppearing can reach it.
            BindingContext = viewModel = new ColorPickerViewModel(selectedColor);
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            // When the analytics service is null, the event is skipped.
            Session.Instance.firebaseAnalyticsService?.LogEvent("ColorPickerPage");

            viewModel.CheckIfPremium();

            base.OnAppearing();
        }
    }
}
