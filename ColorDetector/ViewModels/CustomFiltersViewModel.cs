/*
 * A BaseViewModel constructed with a navigation object; it adds no members.
 */
using Xamarin.Forms;

namespace ColorDetector.ViewModels
{
    public class CustomFiltersViewModel : BaseViewModel
    {
        public CustomFiltersViewModel(INavigation navigation)
        {
        }
    }
}
