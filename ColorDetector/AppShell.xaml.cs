/*
 * Shell subclass whose layout comes from its XAML partial.
 */
using ColorDetector.Views;
using Xamarin.Forms;

namespace ColorDetector
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            // Loads the XAML-defined shell content when constructed.
            InitializeComponent();
        }        
    }
}
