/*
 * Page that builds its view model from its own navigation, rechecks premium status and command
 * availability each time it appears, and sends the hardware back button to the view model.
 */
using ColorDetector.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormulaPage : ContentPage
    {
        FormulaViewModel viewModel;

        public FormulaPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new FormulaViewModel(this.Navigation);
        }

        protected override void OnAppearing()
        {
            viewModel.CheckIfPremium();
            base.OnAppearing();
            viewModel.RefreshCanExecute();
        }

        protected override bool OnBackButtonPressed()
        {
            viewModel.BackCommand.Execute(null);
            // Returning true suppresses the default back navigation, leaving it to BackCommand.
            return true;
        }
    }
}
