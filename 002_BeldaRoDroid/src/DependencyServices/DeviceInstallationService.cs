using BeldaRo.Abstractions;
using BeldaRo.Models;
using Plugin.DeviceInfo;

namespace BeldaRo.Droid.DependencyServices
{
	/// <summary>
	/// The device's identity for push registration: its id and the FCM token.
	/// </summary>
	public class DeviceInstallationService : IDeviceInstallationService
	{
		public string Token { get; set; }

		public bool NotificationsSupported => true;

		public string GetDeviceId()
		{
			return CrossDeviceInfo.Current.Id;
		}

		public DeviceInstallation GetDeviceInstallation(params string[] tags)
		{
			var installation = new DeviceInstallation
			{
				InstallationId = GetDeviceId(),
				Platform = "fcm",
				PushChannel = Token
			};
			installation.Tags.AddRange(tags);
			return installation;
		}
	}
}
