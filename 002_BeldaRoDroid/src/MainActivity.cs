using Android.App;
using Android.OS;
using BeldaRo.DependencyServices;
using BeldaRo.Droid.DependencyServices;
using Xamarin.Forms;

namespace BeldaRo.Droid
{
	[Activity(MainLauncher = true)]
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
			DependencyService.Register<ISqlLiteDependecyService, SqlLiteDependecyServiceAndroid>();
			DependencyService.Register<BeldaRo.Platform.IDeviceStatusBarService, Platform.DeviceStatusBarService>();
			DependencyService.Register<BeldaRo.Abstractions.IKeyboardService, KeyboardService>();
			DependencyService.Register<BeldaRo.Abstractions.IDeviceInstallationService, DeviceInstallationService>();
			DependencyService.Register<BeldaRo.Biometrics.IBiometricAuthenticateService, BiometricAuthenticateService>();
			DependencyService.Register<BeldaRo.Biometrics.IBiometricPieAuthenticate, BiometricPieAuthenticate>();
			var app = new App();
			LoadApplication(app);
			BranchXamarinSDK.BranchAndroid.Init(this, Constants.BranchIo_Key, app);
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			App.OnWindowFocusChangedAction?.Invoke();
		}
	}
}
