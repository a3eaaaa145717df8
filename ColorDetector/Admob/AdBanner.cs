/*
 * A Xamarin.Forms view with a transparent background and a settable Id string.
 */
using Xamarin.Forms;

namespace ColorDetector.Admob
{
	public class AdBanner : View
	{
		public string Id { get; set; }

		public AdBanner()
		{
			BackgroundColor = Color.Transparent;
		}
	}
}
