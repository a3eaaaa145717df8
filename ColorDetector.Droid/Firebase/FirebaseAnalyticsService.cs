/*
 * Sends app analytics events to Firebase Analytics on Android. Every LogEvent overload ends in the
 * dictionary one, which copies the string pairs into a Bundle. The Firebase instance is looked up
 * from the current activity on each call rather than kept.
 */
using Android.OS;
using ColorDetector.Firebase;

using Firebase.Analytics;

using System.Collections.Generic;
namespace ColorDetector.Droid.Firebase
{
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        public void LogEvent(string eventId)
        {
            // A null dictionary means the event is logged without parameters.
            LogEvent(eventId, (IDictionary<string, string>)null);
        }

        public void LogEvent(string eventId, string paramName, string value)
        {
            LogEvent(eventId, new Dictionary<string, string>() {
                { paramName, value }
            });
        }

        public void SetUserId(string userId)
        {
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(Xamarin.Essentials.Platform.CurrentActivity);

            firebaseAnalytics.SetUserId(userId);
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(Xamarin.Essentials.Platform.CurrentActivity);

            // Null parameters log the event with no bundle, while an empty dictionary still sends
            // an empty Bundle.
            if (parameters is null)
            {
                firebaseAnalytics.LogEvent(eventId, null);
            }
            else
            {
                Bundle bundle = new Bundle();

                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    // Every value is stored as a string, so numeric parameters reach Firebase as
                    // text.
                    bundle.PutString(parameter.Key, parameter.Value);
                }

                firebaseAnalytics.LogEvent(eventId, bundle);
            }
        }

        public void LogEventButton(string buttonName)
        {
            // All button taps share one event name and differ only by item_id.
            LogEvent("select_content", new Dictionary<string, string>() {
                    {"content_type" , "button" },
                    {"item_id" , buttonName },
                });
        }
    }
}
