/*
 * Sends analytics events and the user id to Firebase Analytics on Android. The two shorter
 * LogEvent overloads funnel into the dictionary overload, which copies each parameter into an
 * Android Bundle as a string. The Firebase instance is looked up from the application context on
 * every call.
 */
using Android.OS;
using Firebase.Analytics;
using BeldaRo.Abstractions;
using System.Collections.Generic;
using Xamarin.Forms;
using Plugin.CurrentActivity;

[assembly: Dependency(typeof(BeldaRo.Droid.DependencyServices.FirebaseAnalyticsService))]

namespace BeldaRo.Droid.DependencyServices
{
	public class FirebaseAnalyticsService : IFirebaseAnalyticsService
	{
		public void LogEvent(string eventId)
		{
			LogEvent(eventId, null);
		}

		public void LogEvent(string eventId, string paramName, string value)
		{
			LogEvent(eventId, new Dictionary<string, string>
            {
                {paramName, value}
            });
		}

		public void SetUserId(string userId)
		{
			FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.AppContext).SetUserId(userId);
		}

		/// <summary>
		/// A null dictionary logs the event with no parameters, while an empty one logs it with an
		/// empty Bundle.
		/// </summary>
		public void LogEvent(string eventId, IDictionary<string, string> parameters)
		{
			var analytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.AppContext);

			if (parameters == null)
			{
				analytics.LogEvent(eventId, null);
				return;
			}

			var bundle = new Bundle();
			foreach (var pair in parameters)
			{
				bundle.PutString(pair.Key, pair.Value);
			}

			analytics.LogEvent(eventId, bundle);
		}
	}
}
