// Stand-in for Xamarin.Firebase.Messaging (Firebase.Messaging): the app's messaging service is handed a token at start and the messages sent to the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;

namespace Firebase.Messaging
{
	/// <summary>
	/// Firebase's messaging service; the app's subclass is the service its manifest names for
	/// "com.google.firebase.MESSAGING_EVENT".
	/// </summary>
	public class FirebaseMessagingService : Service
	{
		static FirebaseMessagingService _appService;

		public virtual void OnNewToken(string token)
		{
		}

		public virtual void OnMessageReceived(RemoteMessage message)
		{
		}

		/// <summary>
		/// Firebase's part at the app's start: it starts the app's messaging service and hands it
		/// the device's new token.
		/// </summary>
		public static void Start(Activity activity)
		{
			var type = activity.GetType().Assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(IntentFilterAttribute), false)
				.Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
			_appService = (FirebaseMessagingService)Activator.CreateInstance(type);
			_appService.OnNewToken("fcm-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// A message with that data (a JSON object) sent to the device: the app's service receives
		/// it, then the user opens its notification, which brings the data to the activity as extras.
		/// </summary>
		public static void Deliver(Activity activity, string json)
		{
			var data = JsonDocument.Parse(json).RootElement.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ToString());
			_appService.OnMessageReceived(new RemoteMessage(data));
			var intent = new Intent();
			foreach (var pair in data)
			{
				intent.PutExtra(pair.Key, pair.Value);
			}
			new Instrumentation().CallActivityOnNewIntent(activity, intent);
		}
	}

	public class RemoteMessage
	{
		public RemoteMessage(IDictionary<string, string> data)
		{
			Data = data;
		}

		public IDictionary<string, string> Data { get; }
	}
}
