/*
 * A BaseViewModel built from a navigation object and an int index.
 */
using Xamarin.Forms;

namespace ColorDetector.ViewModels
{
    public class CustomFilterEditViewModel : BaseViewModel
    {
        public CustomFilterEditViewModel(INavigation navigation, int index)
        {
        }
    }
}
