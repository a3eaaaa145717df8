/*
 * Lazily created shared holder for app-wide state: the copied color, the current touch-manipulated
 * bitmap, saved-colors management, the billing manager, and an analytics service resolved from
 * DependencyService when the instance is built. Each property is a plain get/set with no change
 * notification.
 */
using System;
using ColorDetector.Firebase;
using ColorDetector.Models.Touch;
using Xamarin.Forms;

namespace ColorDetector.Models
{
	public class Session
	{
		private static Lazy<Session> instance = new Lazy<Session>(() => new Session());
		private NamedColor copiedColor;
		TouchManipulationBitmap touchManipulationBitmap;
		SavedColorsManagement savedColorsManagement = new SavedColorsManagement();
		public IFirebaseAnalyticsService firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
		InAppBillingManager inAppBillingManager = new InAppBillingManager();

		public static Session Instance
		{
			get
			{
				return instance.Value;
			}
		}

		/// <summary>
		/// The constructor is public, so other instances can exist beside Instance, each with its
		/// own fields.
		/// </summary>
		public Session()
		{

		}

		public NamedColor CopiedColor
		{
			get => copiedColor;
			set
			{
				copiedColor = value;
			}

		}

		public SavedColorsManagement SavedColorsManagement
		{
			get => savedColorsManagement;
			set => savedColorsManagement = value;
		}

		public TouchManipulationBitmap TouchManipulationBitmap
		{
			get => touchManipulationBitmap;
			set => touchManipulationBitmap = value;
		}

		public InAppBillingManager InAppBillingManager
		{
			get => inAppBillingManager;
			set => inAppBillingManager = value;
		}
	}
}
