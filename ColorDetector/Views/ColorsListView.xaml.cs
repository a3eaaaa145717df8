/*
 * Code-behind for a content view whose constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorsListView : ContentView
    {
        public ColorsListView()
        {
            InitializeComponent();
        }
    }
}
