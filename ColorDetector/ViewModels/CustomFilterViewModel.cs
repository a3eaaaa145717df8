/*
 * A BaseViewModel whose constructor takes a navigation object.
 */
using Xamarin.Forms;

namespace ColorDetector.ViewModels
{
    public class CustomFilterViewModel : BaseViewModel
    {
        public CustomFilterViewModel(INavigation navigation)
        {
        }
    }
}
