using Android.Content;
using Android.Content.PM;
using AndroidX.Core.Content;
using BeldaRo.DependencyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(BeldaRo.Droid.DependencyServices.OpenAppSettingsHelper))]

namespace BeldaRo.Droid.DependencyServices
{
	/// <summary>
	/// Opens this app's system settings page and tells whether the camera may be used.
	/// </summary>
	public class OpenAppSettingsHelper : IOpenAppSettingsHelper
	{
		public void OpenAppSettings()
		{
			var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
			intent.SetData(Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName));
			// Started from the application context, which needs a new task.
			intent.SetFlags(ActivityFlags.NewTask);
			Android.App.Application.Context.StartActivity(intent);
		}

		/// <summary>
		/// The camera permission, as the iOS authorization status is asked for.
		/// </summary>
		public bool IOSGetCameraAthorizationStatus()
		{
			return IsAthorized();
		}

		public bool IsAthorized()
		{
			return ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.Camera) == Permission.Granted;
		}
	}
}
