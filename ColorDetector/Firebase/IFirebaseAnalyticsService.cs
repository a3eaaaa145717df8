/*
 * Contract for logging analytics events with zero, one or several string parameters, setting a
 * user id and logging button presses.
 */
using System.Collections.Generic;

namespace ColorDetector.Firebase
{
	public interface IFirebaseAnalyticsService
	{
		void LogEvent(string eventId);
		void LogEvent(string eventId, string paramName, string value);
		void LogEvent(string eventId, IDictionary<string, string> parameters);
		void SetUserId(string userId);
		void LogEventButton(string buttonName);

	}
}
