/*
 * Ties a view model, built from the page's navigation and camera preview, to the page's show and
 * hide events. On appearing it logs an analytics event, restarts the camera in live mode,
 * reapplies the radius and premium state, and asks for an image source when there is nothing to
 * show.
 */
using ColorDetector.CustomViews;
using ColorDetector.Models;
using ColorDetector.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorDetectorPage : ContentPage
    {
        private ColorDetectorViewModel viewModel;

        public ColorDetectorPage()
        {
            InitializeComponent();
            // One instance serves both bindings and the lifecycle handlers below.
            BindingContext = viewModel = new ColorDetectorViewModel(Navigation, CameraPreview);
        }

        protected override void OnAppearing()
        {
            Session.Instance.firebaseAnalyticsService?.LogEvent("DetectorPage");

            if (viewModel.CameraPreview != null && viewModel.IsLiveDetectionModeOn)
            {
                viewModel.CameraPreview?.CameraRun.Execute(null);
            }
            if (viewModel.TouchBitmap != null)
            {
                // Copies the current radius onto the bitmap each time the page shows.
                viewModel.TouchBitmap.detectionRadius = viewModel.DetectionRadius;
            }

            viewModel.CheckIfPremium();

            base.OnAppearing();

            viewModel.RefreshCanExecute();

            // With live mode off and no loaded bitmap, the page would show nothing, so the user is
            // prompted for an image.
            if(!viewModel.IsLiveDetectionModeOn&&viewModel.TouchBitmap==null)
                viewModel.OpenImageSourceSelector();
        }

        protected override void OnDisappearing()
        {
            // The camera stops whenever the page hides; OnAppearing restarts it only in live mode.
            viewModel.CameraPreview?.CameraStop.Execute(null);

            base.OnDisappearing();
        }
    }
}
