// Stand-in for Firebase Analytics, which can't be reached here: each event is printed with its
// parameters instead of being sent.
using System;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public void SetUserId(string userId)
        {
            Console.WriteLine("[analytics] user " + userId);
        }

        public void LogEvent(string name, Bundle parameters)
        {
            var text = parameters == null ? "" : " " + string.Join(" ", parameters.KeySet().Select(k => k + "=" + parameters.GetString(k)));
            Console.WriteLine("[analytics] " + name + text);
        }
    }
}
