/*
 * Android entry activity that hosts the Forms app. OnCreate records the activity as the shared
 * context and initialises Essentials, the current-activity plugin and Forms. It then registers the
 * app's platform services, loads App and starts Branch with that same instance. Window focus
 * changes are passed to App through a static action, and a reused activity turns a PinNumber extra
 * into a notification redirect message.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using BeldaRo.Data.Notification;
using BeldaRo.DependencyServices;
using BeldaRo.Droid.DependencyServices;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BeldaRo.Droid
{
	/// <summary>
	/// SingleTop means a launch while this activity is on top reuses it and arrives through
	/// OnNewIntent, not through a new OnCreate.
	/// </summary>
	[Activity(MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		/// <summary>
		/// The running activity, for services that need a context.
		/// </summary>
		public static Android.Content.Context FormsContext { get; private set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			FormsContext = this;
			global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);
			global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
			// These services carry no [assembly: Dependency].
			DependencyService.Register<IGpsDependencyService, GpsDependencyService>();
			DependencyService.Register<ISQLiteDependencyService, SQLiteDependencyServiceAndroid>();
			DependencyService.Register<BeldaRo.Platform.IDeviceStatusBarService, Platform.DeviceStatusBarService>();
			DependencyService.Register<BeldaRo.Abstractions.IKeyboardService, KeyboardService>();
			DependencyService.Register<BeldaRo.Abstractions.IDeviceInstallationService, DeviceInstallationService>();
			DependencyService.Register<BeldaRo.Biometrics.IBiometricAuthenticateService, BiometricAuthenticateService>();
			DependencyService.Register<BeldaRo.Biometrics.IBiometricPieAuthenticate, BiometricPieAuthenticate>();
			// App is built only after Forms.Init and the registrations, so its construction can
			// use Forms and resolve these services.
			var app = new App();
			LoadApplication(app);
			BranchXamarinSDK.BranchAndroid.Init(this, Constants.BranchIo_Key, app);
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			App.OnWindowFocusChangedAction?.Invoke();
		}

		/// <summary>
		/// A tapped notification brings its data here as extras; one naming a PIN opens that transfer.
		/// </summary>
		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			var pinNumber = intent.GetStringExtra("PinNumber");
			// Intents without the extra are ignored.
			if (pinNumber != null)
			{
				// Send infers string as the sender type, so subscribers must subscribe with string
				// as the sender type to receive this JSON.
				MessagingCenter.Send(JsonConvert.SerializeObject(new NotificationPush { PinNumber = pinNumber }), "RedirectNotification");
			}
		}
	}
}
