/*
 * Shows the red, green and blue values of a BitmapStats in three graphs on a modal page, which
 * closes when its button is clicked.
 */
using ColorDetector.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ColorDetector.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]   
    public partial class StatsPage : ContentPage
    {
        public StatsPage(BitmapStats bitmapStats)
        {
            // The named graphs exist only after this call, so they are filled afterwards.
            InitializeComponent();
            RedGraph.SetValues(bitmapStats.r);
            GreenGraph.SetValues(bitmapStats.g);
            BlueGraph.SetValues(bitmapStats.b);
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
