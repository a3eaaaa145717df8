/*
 * Backs a reusable Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorCell : ContentView
    {
        public ColorCell()
        {
            // Builds the elements declared in the paired XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
