/*
 * A BaseViewModel that takes a navigation object and three SkiaSharp canvas views; it declares
 * nothing else.
 */
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ColorDetector.ViewModels
{
    public class CameraViewModel : BaseViewModel
    {
        public CameraViewModel(INavigation navigation, SKCanvasView sKCanvasViewOriginal, SKCanvasView sKCanvasView, SKCanvasView sKCanvasColorDetails)
        {
        }
    }
}
