/*
 * Binds the page to an edit view model built from its navigation and the index passed in by the
 * caller.
 */
using ColorDetector.Services;
using ColorDetector.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomFilterEditPage : ContentPage
    {
        private readonly CustomFilterEditViewModel customFilterEditViewModel;

        public CustomFilterEditPage(int index)
        {
            InitializeComponent();
            // The field keeps the same instance that is set as the binding context.
            BindingContext = customFilterEditViewModel = new CustomFilterEditViewModel(Navigation, index);
        }
    }
}
