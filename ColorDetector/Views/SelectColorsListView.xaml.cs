/*
 * Code-behind for a compiled XAML content view whose constructor only builds its markup-defined
 * content.
 */
using ColorDetector.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectColorsListView : ContentView
    {
        public SelectColorsListView()
        {
            // Builds the compiled XAML tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
