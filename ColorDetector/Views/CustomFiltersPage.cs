/*
 * Binds the page to a view model built from the page's navigation; the page adds no other
 * behaviour.
 */
using ColorDetector.Services;
using ColorDetector.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomFiltersPage : ContentPage
    {
        private readonly CustomFiltersViewModel customFiltersViewModel;

        public CustomFiltersPage()
        {
            InitializeComponent();

            // Setting the context after InitializeComponent lets the XAML bindings apply to this
            // view model.
            BindingContext = customFiltersViewModel = new CustomFiltersViewModel(Navigation);
        }
    }
}
