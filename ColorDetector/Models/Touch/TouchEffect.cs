/*
 * Passes its effect id to RoutingEffect, which Xamarin.Forms resolves at run time; OnTouchAction
 * forwards each report to TouchAction subscribers.
 */
using Xamarin.Forms;

namespace ColorDetector.Models.Touch
{
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() :
                base("XamarinDocs.TouchEffect")
        {
        }
        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
