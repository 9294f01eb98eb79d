using System;
using Android.App;
using BeldaRo.Abstractions;
using BeldaRo.Services;
using Firebase.Messaging;
using Microsoft.AppCenter.Crashes;

namespace BeldaRo.Droid.Services
{
	/// <summary>
	/// Firebase Messaging's service of the app: a new token registers the device with the backend,
	/// and the action a message names goes to the notification action service.
	/// </summary>
	[Service]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	public class PushNotificationFirebaseMessagingService : FirebaseMessagingService
	{
		public override async void OnNewToken(string token)
		{
			try
			{
				await ServiceContainer.Resolve<INotificationRegistrationService>().RefreshRegistrationAsync(token);
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}

		public override void OnMessageReceived(RemoteMessage message)
		{
			if (message.Data.TryGetValue("action", out var action))
			{
				ServiceContainer.Resolve<IPushNotificationActionService>().TriggerAction(action);
			}
		}
	}
}
