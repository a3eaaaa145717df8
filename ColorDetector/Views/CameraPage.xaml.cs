/*
 * Builds the view model from navigation and three XAML canvas elements, binds to it, and calls
 * CheckIfPremium whenever the page appears.
 */
using ColorDetector.Services;
using ColorDetector.ViewModels;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPage : ContentPage
    {
        private readonly CameraViewModel cameraViewModel;

        public CameraPage()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the named canvases passed here.
            BindingContext = cameraViewModel = new CameraViewModel(Navigation, SKCanvasViewOriginal, SKCanvasView, SKCanvasColorDetails);
        }

        protected override void OnAppearing()
        {
            cameraViewModel.CheckIfPremium();
            base.OnAppearing();
        }
    }
}
